/*
 * Access group kinds; Standard is -1, and the others run from 0 to 6.
 */
namespace Shared.DB.Enums {
    public enum GTAccessGroupType {
        Standard = -1,
        Computergroup = 0,
        Usergroup = 1,
        UserRights = 2,
        ProjectRights = 3,
        Unit = 4,
        Role = 5,
        Project = 6
    }
}
