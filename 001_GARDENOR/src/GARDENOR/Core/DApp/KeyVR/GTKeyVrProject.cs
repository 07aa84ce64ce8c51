/*
 * Describes the automatic KeyVR project. Construction assigns a fresh id, validates through the
 * app, and derives name, release, model and view model. It shares ProjectType 2 and the KeyShot
 * default grouping with the KeyShot project. Getters mostly read the Prj DTO, and
 * RefreshCustomGroups reloads group positions from the database.
 */
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.UI.Admin;
using GARDENOR.Shared.DApp.KeyVR.UI;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Logging;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Enums;
using Shared.i18n;

namespace GARDENOR.Core.DApp.KeyVR;

internal sealed class GTKeyVrProject : GTAbstractProject<GTKeyVrApp, GTCreoProjectDto, GTTblSystemEnvDto,
    GTKeyVrModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
{
    /// <summary>
    /// Filled on the UI thread by the constructor, so ConfigArea may return null until that queued
    /// call runs.
    /// </summary>
    private GTGenericAdminControl _adminCui;
    private string _displayName;
    private string _release;

    public override string BorrowEndDate { get; set; }

    public override UIElement ConfigArea => _adminCui;

    public override UIElement CustomizationUi { get; set; }

    public override string DisplayName
    {
        // Falls back to Name, for example "KeyVR 11", until a display name is set.
        get => _displayName ?? Name;
        set => _displayName = value;
    }

    /// <summary>
    /// Same value as the KeyShot project, so the group query in RefreshCustomGroups uses type 2 for
    /// both.
    /// </summary>
    public override int ProjectType => 2;

    public override string Release
    {
        get => _release;
        set => SetProperty(ref _release, value);
    }

    public GTKeyVrProject(GTKeyVrApp app, GTCreoProjectDto p, GTTblSystemEnvDto sysEnv,
        GTUnlicensedAutoProjectContext licAutoProjectContext) : base(app, p, sysEnv, licAutoProjectContext)
    {
        // The WPF control must be created on the UI thread; off that thread the call is queued,
        // not run at once.
        DispatcherHelper.CheckBeginInvokeOnUI(() => _adminCui = new GTGenericAdminControl());
        Img = "Resources/keyVR.png";
        // The passed DTO is replaced by a new one carrying a newly issued id, which Id and GetKey
        // then return.
        Prj = new GTCreoProjectDto
        {
            IntProjectId = GTAutoProjectIds.GetInstance().GetId()
        };

        Id = Prj.IntProjectId;

        // Validate if this is valid, before anything else.
        // If we get an exception through this path, this project will not get added as default.
        try
        {
            // Only GTValidationException is turned into IsValid = false; other exceptions abort
            // construction and are logged by the builder.
            app.OnValidate(this);
            IsValid = true;
        }
        catch (GTValidationException)
        {
            IsValid = false;
        }

        // Unlike the KeyShot project, the release is not split, so the whole string is appended.
        Name = "KeyVR " + app.GetRelease();
        Description = GTLangUtil.GetTranslation("AUTO_PROJECT");
        Group = app.GetAutoGroup();
        GTProjectLogger.GetInstance().AddMessage(-1, GTProjectType.AutoProject,
            GTProjectLogger.GenerateHeader("KeyVR " + app.GetRelease()));

        Model = new GTKeyVrModel(sysEnv.UserConfigDir);
        Release = app.GetRelease();
        // Called after Model, Release and Group are set.
        CreateViewModel(app);
    }

    // No user data to save
    public override GTProjectGrouping GetDefaultGrouping()
    {
        // KeyVR projects fall under the KeyShot grouping by default.
        return GTProjectGrouping.KeyShot;
    }

    // No user data to save
    public override string GetDescription()
    {
        return Prj.TxtProjectName;
    }

    // No user data to save
    public override bool GetHidden()
    {
        return Prj.BlnHidden;
    }

    public override UIElement GetInformationUi()
    {
        return new GTKeyVrInformation();
    }

    // No user data to save
    public override long GetKey()
    {
        return Prj.IntProjectId;
    }

    // No user data to save
    public override bool GetLocked()
    {
        return Prj.BlnLocked;
    }

    // No user data to save
    public override string GetName()
    {
        return Prj.TxtApplProiName;
    }


    public override IGTIsSortable GetNewSortableViewModel()
    {
        // Built from the global system environment, not the sysEnv given to the constructor.
        return new GTKeyVrModel(GTGlobals.SystemEnv.UserConfigDir);
    }

    // No user data to save
    public override void RefreshCustomGroups()
    {
        GroupPosHolder.Clear();

        // Positions for this project's id and type 2 replace the ones cleared above.
        var customGroups = GTDataBase.GetInstance().GetGroupsForGrouping(Id, ProjectType);

        foreach (var custom in customGroups) GroupPosHolder.Add(custom.CpgId, custom.Pos);
    }
}
