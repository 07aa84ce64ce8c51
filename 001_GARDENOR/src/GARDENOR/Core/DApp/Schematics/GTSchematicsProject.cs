/*
 * Represents the automatic Schematics entry in the project list and is built entirely in its
 * constructor. The admin control is created on the UI thread, and a new DTO with a fresh automatic
 * id replaces the one passed in. The app then validates the project, and the name, group, log
 * header, model and release are set before the view model is created. Getters read from that DTO,
 * and RefreshCustomGroups reloads the custom group positions from the database.
 */
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.UI.Admin;
using GARDENOR.Shared.DApp.Schematics.UI;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Logging;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Enums;
using Shared.i18n;

namespace GARDENOR.Core.DApp.Schematics
{
    internal sealed class GTSchematicsProject : GTAbstractProject<GTSchematicsApp, GTCreoProjectDto, GTTblSystemEnvDto, 
        GTSchematicsModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
    {
        private GTGenericAdminControl _adminCui;
        private string _displayName;
        private string _release;

        public override string BorrowEndDate { get; set; }

        public override UIElement ConfigArea => _adminCui;

        public override UIElement CustomizationUi { get; set; }

        /// <summary>
        /// Falls back to Name until a value is set; assigning null restores the fallback.
        /// </summary>
        public override string DisplayName
        {
            get => _displayName ?? Name;
            set => _displayName = value;
        }

        public override int ProjectType => 2;

        public override string Release
        {
            get => _release;
            set => SetProperty(ref _release, value);
        }

        public GTSchematicsProject(GTSchematicsApp app, GTCreoProjectDto p, GTTblSystemEnvDto sysEnv, GTUnlicensedAutoProjectContext licAutoProjectContext)
            : base(app, p, sysEnv, licAutoProjectContext)
        {
            // If the constructor runs off the UI thread, the creation is only queued, so
            // ConfigArea can be null for a while.
            DispatcherHelper.CheckBeginInvokeOnUI(() => _adminCui = new GTGenericAdminControl());
            Img = "Resources/Schematics.png";
            // The builder passes null for p, and this line gives the project its own DTO.
            Prj = new GTCreoProjectDto { IntProjectId = GTAutoProjectIds.GetInstance().GetId() };
            Id = Prj.IntProjectId;

            try
            {
                // Only GTValidationException sets IsValid to false. Other exceptions escape to
                // GTSchematicsProjectBuilder, which logs them and adds no project.
                app.OnValidate(this);
                IsValid = true;
            }
            catch (GTValidationException)
            {
                IsValid = false;
            }

            Name = "Schematics " + app.GetRelease();
            Description = GTLangUtil.GetTranslation("AUTO_PROJECT");
            Group = app.GetAutoGroup();
            GTProjectLogger
                .GetInstance()
                .AddMessage(-1, GTProjectType.AutoProject, GTProjectLogger.GenerateHeader("Schematics " + app.GetRelease()));
            // Built from the sysEnv argument, whereas GetNewSortableViewModel uses
            // GTGlobals.SystemEnv instead.
            Model = new GTSchematicsModel(sysEnv.UserConfigDir);
            Release = app.GetRelease();
            CreateViewModel(app);
        }
        public override GTProjectGrouping GetDefaultGrouping()
        {
            return GTProjectGrouping.Schematics;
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
            return new GTSchematicsInformation();
        }

        /// <summary>
        /// Returns the same id that was assigned to Id in the constructor.
        /// </summary>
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
            return new GTSchematicsModel(GTGlobals.SystemEnv.UserConfigDir);
        }

        public override void RefreshCustomGroups()
        {
            // Clearing first means each call replaces the positions rather than appending to them.
            GroupPosHolder.Clear();
            var custom = GTDataBase.GetInstance().GetGroupsForGrouping(Id, ProjectType);
            foreach (var tblCustomProjectGroupAssociationDto in custom)
            {
                GroupPosHolder.Add(tblCustomProjectGroupAssociationDto.CpgId, tblCustomProjectGroupAssociationDto.Pos);
            }
        }
    }
}
