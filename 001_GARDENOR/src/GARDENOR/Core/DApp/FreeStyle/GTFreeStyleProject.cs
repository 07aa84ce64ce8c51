/*
 * Represents one free-style application project in the launcher, built from its stored record, its
 * system environment and its app. The constructor picks the tile image, validates through the app,
 * creates the info view model and loads the project's custom group positions. Most getters read
 * straight from the stored record. The admin configuration area is created anew on each access.
 */
using System.IO;
using System.Windows;
using GARDENOR.Shared.Logging;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.FreeStyle.UI;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DApp.Generic.UI.Admin;
using GARDENOR.ViewModel;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.Enums;
using Shared.Extensions;
using Shared.Starter.License;
using Shared.Util;

namespace GARDENOR.Core.DApp.FreeStyle
{
    public sealed class GTFreeStyleProject :
        GTAbstractProject<GTFreeStyleApp, GTFreeStyleProjectDto, GTTblSystemEnvDto, GTFreeStyleInfoViewModel,
            GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
    {
        private string _displayName;

        public override string BorrowEndDate { get; set; }

        /// <summary>
        /// Each read builds a new admin control for this project id.
        /// </summary>
        public override UIElement ConfigArea => CreateNewAdminUi();

        public override UIElement CustomizationUi { get; set; }

        public override string DisplayName
        {
            // Falls back to Name when no display name was set.
            get => _displayName ?? Name;
            set => _displayName = value;
        }

        public override int ProjectType => (int) GTProjectType.FreeStyle;

        public override string Release { get; set; }

        public GTFreeStyleProject(GTFreeStyleApp app, GTFreeStyleProjectDto p, GTTblSystemEnvDto sysEnv,
            GTUnlicensedAutoProjectContext licAutoProjectContext) : base(app, p, sysEnv, licAutoProjectContext)
        {

            // Uses the custom image from the project image folder only when a name is set and the
            // file exists there; otherwise it uses the built-in FreeStyle image.
            Img = p.CustomImage.IsEmpty() || !File.Exists(Path.Combine(GTAppUtil.GetProjectsImageFolder(), p.CustomImage)) ? "Resources/FreeStyle.png" : Path.Combine(GTAppUtil.GetProjectsImageFolder(), p.CustomImage);
            Prj = p;
            Id = p.IntId;

            try
            {
                // The IsValid value set here is provisional. It is overwritten below from
                // app.HasErrors(), so errors the app records during validation or view model
                // creation decide the final value.
                app.OnValidate(this);
                IsValid = true;
            }
            catch (GTValidationException)
            {
                IsValid = false;
            }

            // Name prefers the stored display name and falls back to the project name. GetName, by
            // contrast, returns the stored display name even when it is null.
            Name = p.DisplayName ?? p.ProjectName;
            Description = p.Comment;
            Group = app.GetAutoGroup();
            GTProjectLogger.GetInstance().AddMessage(p.IntId, GTProjectType.FreeStyle, GTProjectLogger.GenerateHeader(p.DisplayName ?? ""));
            Model = new GTFreeStyleInfoViewModel(this);
            CreateViewModel(app);
            // Read after CreateViewModel, so errors and warnings raised there count.
            IsValid = !app.HasErrors();
            HasWarnings = app.HasWarnings();
            IsLocked = Prj.Locked;
            IsHidden = Prj.Hidden;
            RefreshCustomGroups();
        }

        public override GTProjectGrouping GetDefaultGrouping()
        {
            return GTProjectGrouping.Apps;
        }
        

        public override string GetDescription()
        {
            return Prj.ProjectName;
        }

        public override bool GetHidden()
        {
            return Prj.Hidden;
        }

        public override UIElement GetInformationUi()
        {
            return new GTFreeStyleInformation(this.Model);
        }

        public override long GetKey()
        {
            return Prj.IntId;
        }

        public override bool GetLocked()
        {
            return Prj.Locked;
        }

        public override string GetName()
        {
            return Prj.DisplayName;
        }

        public override IGTIsSortable GetNewSortableViewModel()
        {
            return new GTFreeStyleProjectViewModel();
        }

        /// <summary>
        /// Clears and refills the group positions from the database, so repeated calls do not keep
        /// groups that were removed.
        /// </summary>
        public override void RefreshCustomGroups()
        {
            GroupPosHolder.Clear();
            //Custom Groups
            var grps = GTDataBase.GetInstance().GetGroupsForGrouping(Id, ProjectType);
            foreach (var a in grps)
            {
                GroupPosHolder.Add(a.CpgId, a.Pos);
            }
        }

        /// <summary>
        /// Resolves a setting through the project's app, the same resolution GTFreeStyleProcess
        /// applies to the executable and the working directory.
        /// </summary>
        public static string ResolveSutEnvSetting(string setting, GTFreeStyleProject prj)
        {
            return prj.App.ResolveSetting(setting);
        }

        private GTGenericAdminControl CreateNewAdminUi()
        {
            var main = new GTGenericAdminControl();
            var ui = new GTFreeStyleProjectAdminUi(Id);
            main.AddToContent(ui);
            return main;
        }
    }
}
