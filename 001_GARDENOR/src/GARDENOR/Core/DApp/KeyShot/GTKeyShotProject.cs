/*
 * Describes the automatic KeyShot project. The constructor gives it a fresh id and validates it
 * through the app. It then derives its name and release from the app and builds its model and view
 * model. Most getters read straight from the Prj DTO. RefreshCustomGroups reloads the group
 * positions from the database for this id and project type.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.KeyShot.UI;
using GARDENOR.Shared.DApp.Generic.UI.Admin;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Logging;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Enums;
using Shared.i18n;

namespace GARDENOR.Core.DApp.KeyShot;

internal sealed class GTKeyShotProject : GTAbstractProject<GTKeyShotApp, GTCreoProjectDto, GTTblSystemEnvDto,
    GTKeyShotModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
{
    /// <summary>
    /// Created on the UI thread in the constructor, so ConfigArea can still return null until that
    /// dispatched call has run.
    /// </summary>
    private GTGenericAdminControl _adminCui;
    private string _displayName;
    private string _release;

    public override string BorrowEndDate { get; set; }

    public override UIElement ConfigArea => _adminCui;

    public override UIElement CustomizationUi { get; set; }

    public override string DisplayName
    {
        // Until a display name is set, the project shows Name, such as "KeyShot 9".
        get => _displayName ?? Name;
        set => _displayName = value;
    }

    public override int ProjectType => 2; //No stack types

    public override string Release
    {
        get => _release;
        // Routed through SetProperty, unlike DisplayName, which stores its value directly.
        set => SetProperty(ref _release, value);
    }

    public GTKeyShotProject(GTKeyShotApp app, GTCreoProjectDto p, GTTblSystemEnvDto sysEnv,
        GTUnlicensedAutoProjectContext licAutoProjectContext) : base(app, p, sysEnv, licAutoProjectContext)
    {
        // CheckBeginInvokeOnUI runs the lambda at once on the UI thread, otherwise queues it
        // there, because a WPF control must be built on the UI thread.
        DispatcherHelper.CheckBeginInvokeOnUI(() => _adminCui = new GTGenericAdminControl());
        Img = "Resources/keyshot.png";
        // Prj is replaced with a new DTO whose id comes from GTAutoProjectIds, so each automatic
        // project gets its own key.
        Prj = new GTCreoProjectDto
        {
            IntProjectId = GTAutoProjectIds.GetInstance().GetId()
        };

        Id = Prj.IntProjectId;

        // Validate if this is valid, before anything else.
        // If we get an exception through this path, this project will not get added as default.
        try
        {
            // A GTValidationException only clears IsValid. Any other exception leaves the
            // constructor and is caught and logged by the builder, so no project is added.
            app.OnValidate(this);
            IsValid = true;
        }
        catch (GTValidationException)
        {
            IsValid = false;
        }

        // Only the major number is kept, so a release of "9.1" gives "KeyShot 9". A null release
        // gives "KeyShot " because concatenating null adds nothing.
        Name = "KeyShot " + app.GetRelease()?.Split('.')[0];
        Description = GTLangUtil.GetTranslation("AUTO_PROJECT");
        Group = app.GetAutoGroup();
        GTProjectLogger.GetInstance().AddMessage(-1, GTProjectType.AutoProject,
            GTProjectLogger.GenerateHeader("KeyShot " + app.GetRelease()));

        Model = new GTKeyShotModel(sysEnv.UserConfigDir);
        Release = app.GetRelease();

        // Runs last, after Model, Release and Group have been assigned.
        CreateViewModel(app);
    }

    // No user data to save
    public override GTProjectGrouping GetDefaultGrouping()
    {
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
        return new GTKeyShotInformation();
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
        // A new model built from the global system environment's user config directory, not from
        // the sysEnv passed to the constructor.
        return new GTKeyShotModel(GTGlobals.SystemEnv.UserConfigDir);
    }

    // No user data to save
    public override void RefreshCustomGroups()
    {
        GroupPosHolder.Clear();

        // Positions are looked up by this project's id and ProjectType 2, after the holder is
        // emptied, so stale positions do not remain.
        var customGroups = GTDataBase.GetInstance().GetGroupsForGrouping(Id, ProjectType);

        foreach (var custom in customGroups) GroupPosHolder.Add(custom.CpgId, custom.Pos);
    }
}
