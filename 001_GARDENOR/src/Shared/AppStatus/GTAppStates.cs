/*
 * Lists the application states. Each member is tagged by GTAppStatusVoter with a group label and
 * by GTString with a text form. The groups are AppMode, Gui, RunMode, SyncStates, DAppFound and
 * Restart, and the members of AppMode and DAppFound are not declared together. No member has an
 * explicit value, so each value is its position: Admin is 0, Starter 1, and so on. Inserting,
 * removing or moving a member shifts the value of every member after it, which matters wherever
 * these values are stored or compared as numbers.
 */
using Shared.Enums.Attributes;

namespace Shared.AppStatus {
    public enum GTAppStates {

        [GTString("Admin")]
        [GTAppStatusVoter("AppMode")]
        Admin,

        [GTString("Starter")]
        [GTAppStatusVoter("AppMode")]
        Starter,

        /// <summary>
        /// The Gui group holds just this member and NoGui.
        /// </summary>
        [GTAppStatusVoter("Gui")]
        [GTString("Gui")]
        Gui,

        [GTAppStatusVoter("Gui")]
        [GTString("NoGui")]
        NoGui,

        /// <summary>
        /// The RunMode group holds Local, Network, SyncMode and Worker.
        /// </summary>
        [GTAppStatusVoter("RunMode")]
        [GTString("Local")]
        Local,

        [GTAppStatusVoter("RunMode")]
        [GTString("Network")]
        Network,

        [GTAppStatusVoter("RunMode")]
        [GTString("SyncMode")]
        SyncMode,

        [GTAppStatusVoter("RunMode")]
        [GTString("Worker")]
        Worker,

        /// <summary>
        /// SyncStates is the largest group, with seventeen members; its last three,
        /// ModelingSyncRunning to ProjectSyncerOnly, are declared further down.
        /// </summary>
        [GTAppStatusVoter("SyncStates")]
        [GTString("SyncEnabled")]
        SyncEnabled,

        [GTAppStatusVoter("SyncStates")]
        [GTString("SyncDisabled")]
        SyncDisabled,

        [GTAppStatusVoter("SyncStates")]
        [GTString("Syncalert")]
        Syncalert,

        [GTAppStatusVoter("SyncStates")]
        [GTString("SyncAlertServerUpdate")]
        SyncAlertServerUpdate,

        [GTAppStatusVoter("SyncStates")]
        [GTString("SyncRunning")]
        SyncRunning,

        [GTAppStatusVoter("SyncStates")]
        [GTString("NeedsRestart")]
        NeedsRestart,

        [GTAppStatusVoter("SyncStates")]
        [GTString("InitSync")]
        InitSync,

        [GTAppStatusVoter("SyncStates")]
        [GTString("DbIsSyncing")]
        DbIsSyncing,

        [GTAppStatusVoter("SyncStates")]
        [GTString("CreoSyncRunning")]
        CreoSyncRunning,

        [GTAppStatusVoter("SyncStates")]
        [GTString("SystemSyncRunning")]
        SystemSyncRunning,

        [GTAppStatusVoter("SyncStates")]
        [GTString("IgnoreSnycFlags")]
        IgnoreSnycFlags,

        [GTAppStatusVoter("SyncStates")]
        [GTString("UnderConstruction")]
        UnderConstruction,

        [GTAppStatusVoter("SyncStates")]
        [GTString("SyncPaused")]
        SyncPaused,

        [GTAppStatusVoter("SyncStates")]
        [GTString("ManualSync")]
        ManualSync,

        [GTAppStatusVoter("DAppFound")]
        [GTString("XtopFound")]
        XtopFound,

        [GTAppStatusVoter("DAppFound")]
        [GTString("MathcadFound")]
        MathcadFound,

        [GTAppStatusVoter("DAppFound")]
        [GTString("KeyshotFound")]
        KeyshotFound,

        [GTAppStatusVoter("DAppFound")]
        [GTString("KeyVRFound")]
        KeyVRFound,

        [GTAppStatusVoter("DAppFound")]
        [GTString("IllustrateFound")]
        IllustrateFound,

        [GTAppStatusVoter("DAppFound")]
        [GTString("GeomoagicFound")]
        GeomoagicFound,

        [GTAppStatusVoter("DAppFound")]
        [GTString("SchematicsFound")]
        SchematicsFound,

        /// <summary>
        /// The only member of the Restart group. Its GTString text, START_MINIMIZED, differs from
        /// the member name; for every other tagged member the text equals the name.
        /// </summary>
        [GTAppStatusVoter("Restart")]
        [GTString("START_MINIMIZED")]
        StartMinimized,

        /// <summary>
        /// DAppFound continues here, separated from its first seven members by StartMinimized.
        /// </summary>
        [GTAppStatusVoter("DAppFound")]
        [GTString("ModelingFound")]
        ModelingFound,

        [GTAppStatusVoter("DAppFound")]
        [GTString("DraftingFound")]
        DraftingFound,

        [GTAppStatusVoter("SyncStates")]
        [GTString("ModelingSyncRunning")]
        ModelingSyncRunning,

        [GTAppStatusVoter("SyncStates")]
        [GTString("DraftingSyncRunning")]
        DraftingSyncRunning,

        [GTAppStatusVoter("SyncStates")]
        [GTString("ProjectSyncerOnly")]
        ProjectSyncerOnly,

        /// <summary>
        /// AppMode continues here; Admin and Starter at the top are its other members.
        /// </summary>
        [GTAppStatusVoter("AppMode")]
        [GTString("Education")]
        Education,

        [GTAppStatusVoter("AppMode")]
        [GTString("FullVersion")]
        FullVersion,

        [GTAppStatusVoter("AppMode")]
        [GTString("FailSafe")]
        FailSafe,

        [GTAppStatusVoter("AppMode")]
        [GTString("Borrow")]
        Borrow,

        [GTAppStatusVoter("AppMode")]
        [GTString("Debug")]
        Debug,

        [GTAppStatusVoter("AppMode")]
        [GTString("Init")]
        Init,

        [GTAppStatusVoter("AppMode")]
        [GTString("DbMigrationRunning")]
        DbMigrationRunning,

        [GTAppStatusVoter("AppMode")]
        [GTString("UpdateFailed")]
        UpdateFailed,

        /// <summary>
        /// The only member with neither a group label nor a text attribute, yet it still takes a
        /// position value, so LicTimeout and the members after it are numbered one higher.
        /// </summary>
        DoNotSend,

        [GTAppStatusVoter("AppMode")]
        [GTString("LicTimeout")]
        LicTimeout,

        [GTAppStatusVoter("AppMode")]
        [GTString("Hotline")]
        Hotline,

        [GTAppStatusVoter("AppMode")]
        [GTString("CreoDebug")]
        CreoDebug,

        [GTAppStatusVoter("AppMode")]
        [GTString("ChangeUnit")]
        ChangeUnit,

        [GTAppStatusVoter("AppMode")]
        [GTString("Validation")]
        Validation,

        [GTAppStatusVoter("AppMode")]
        [GTString("Disable")]
        Disable,

    }
}
