/*
 * Message kinds, numbered explicitly from None at 0 to RestartLocal at 7.
 */
namespace Shared.Const {
    public enum GTShowMessageConst {
        None = 0,
        ConstMode = 1,
        CreoLicAnalyze = 2,
        Project = 3,
        Sync = 4,
        Upgrade = 5,
        CreateLocalCopy = 6,
        RestartLocal = 7
    }
}
