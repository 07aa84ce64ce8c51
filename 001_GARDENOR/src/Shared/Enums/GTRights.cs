namespace Shared.Enums {
    /// <summary>
    /// Right ids as stored in TblRightRightGroupAssociation.IntRightId; the numbers are the ones
    /// GTUserRights reads.
    /// </summary>
    public enum GTRights {
        AddProjectConfig = 0,
        PauseSynchronize = 1,
        AdministrateGtfc = 2,
        WorkOnServerIW = 3,
        CanBorrowLicences = 4,
        CanDeactivateConfigs = 6,
        CanSeeLicences = 8,
        CanSeeProjectsAutomatic = 9,
        CanSeeAnalyzeTab = 10
    }
}
