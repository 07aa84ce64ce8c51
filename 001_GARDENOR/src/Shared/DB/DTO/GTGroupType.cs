/*
 * Kinds of group with explicit values, from None at -1 through ProjectAutoGrouping at 12.
 */
namespace Shared.DB.DTO {
    public enum GTGroupType {

        None = -1,
        AllUsers = 0,
        AllComputer = 1,
        User = 2,
        Computer = 3,
        Ldap = 4,
        Project = 5,
        Unit = 6,
        AuthorizationGroup = 7,
        CreoPsfKey = 8,
        CreoLicServer = 9,
        SyncServer = 10,
        ProjectGrouping = 11,
        ProjectAutoGrouping = 12
    }
}
