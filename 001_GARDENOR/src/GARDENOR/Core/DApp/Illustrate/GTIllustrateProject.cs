/*
 * Represents an installed Illustrate as an automatically created project. The constructor sets
 * things up in a fixed order: it schedules the admin control on the UI thread, swaps in a DTO with
 * a fresh auto-project id and validates through the app. It then takes the name, group, log
 * header, view model and release from the app. The getters read from that DTO, and custom group
 * positions reload from the database on request.
 */
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.UI.Admin;
using GARDENOR.Shared.DApp.Illustrate.UI;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Logging;
using Microsoft.Win32;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.DB.Model;
using Shared.Enums;
using Shared.i18n;
using System.Collections.Generic;
using System.Windows;

namespace GARDENOR.Core.DApp.Illustrate
{
    internal sealed class GTIllustrateProject :
        GTAbstractProject<GTIllustrateApp, GTCreoProjectDto, GTTblSystemEnvDto, GTIllustrateViewModel, GTUnlicensedAutoProjectContext,
            GTAutoProjectActivatorContext>
    {
        private GTGenericAdminControl _adminCui;
        private string _displayName;
        private string _release;
        public override string BorrowEndDate { get; set; }
        /// <summary>
        /// This stays null until the UI-thread callback that creates the admin control has run. Off
        /// the UI thread, that happens asynchronously after construction.
        /// </summary>
        public override UIElement ConfigArea => _adminCui;
        public override UIElement CustomizationUi { get; set; }
        /// <summary>
        /// Falls back to Name while no display name has been set.
        /// </summary>
        public override string DisplayName { get => _displayName ?? Name; set => _displayName = value; }
        public override int ProjectType => (int)GTProjectType.AutoProject;
        public override string Release { get => _release; set => SetProperty(ref _release, value); }

        public GTIllustrateProject(GTIllustrateApp app, GTCreoProjectDto p,
            GTTblSystemEnvDto sysEnv, GTUnlicensedAutoProjectContext licAutoProjectContext) : base(app, p, sysEnv, licAutoProjectContext)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() => _adminCui = new GTGenericAdminControl());
            Img = "Resources/Illustrate.png";
            // The DTO passed in reaches only the base constructor. From here on, Prj is a new DTO
            // whose only field set here is the id, and Id mirrors that id.
            Prj = new GTCreoProjectDto { IntProjectId = GTAutoProjectIds.GetInstance().GetId() };
            Id = Prj.IntProjectId;

            try
            {
                // Validation runs before Name, Model and Release are set. Only a
                // GTValidationException marks the project invalid; any other exception escapes the
                // constructor.
                app.OnValidate(this);
                IsValid = true;
            }
            catch (GTValidationException)
            {
                IsValid = false;
            }

            Name = "Illustrate " + app.GetRelease();
            Description = GTLangUtil.GetTranslation("AUTO_PROJECT");
            Group = app.GetAutoGroup();
            GTProjectLogger.GetInstance().AddMessage(-1, GTProjectType.AutoProject, GTProjectLogger.GenerateHeader("Illustrate " +
                app.GetRelease()));

            Model = new GTIllustrateViewModel(sysEnv.UserConfigDir);
            Release = app.GetRelease();
            // Runs last, after Model and Release have been assigned.
            CreateViewModel(app);
        }

        public override GTProjectGrouping GetDefaultGrouping()
        {
            return GTProjectGrouping.Illustrate;
        }

        public override string GetDescription()
        {
            return Prj.TxtProjectName;
        }

        public override bool GetHidden()
        {
            return Prj.BlnHidden;
        }

        public override UIElement GetInformationUi()
        {
            return new GTIllustrateInformation();
        }

        public override long GetKey()
        {
            return Prj.IntProjectId;
        }

        public override bool GetLocked()
        {
            return Prj.BlnLocked;
        }

        public override string GetName()
        {
            return Prj.TxtApplProiName;
        }

        public override IGTIsSortable GetNewSortableViewModel()
        {
            // Uses the global system environment rather than the one passed to the constructor,
            // and returns a new model on each call.
            return new GTIllustrateViewModel(GTGlobals.SystemEnv.UserConfigDir);
        }

        public override void RefreshCustomGroups()
        {
            // The holder is cleared first so that associations no longer in the database do not
            // linger. Positions are keyed by custom group id for this project's Id and type.
            GroupPosHolder.Clear();
            List<GTTblCustomProjectGroupAssociationDto> groups = GTDataBase.GetInstance().GetGroupsForGrouping(Id, ProjectType);

            foreach (GTTblCustomProjectGroupAssociationDto group in groups)
            {
                GroupPosHolder.Add(group.CpgId, group.Pos);
            }
        }
    }
}
