/*
 * Tri-state flag; the default value 0 is No, not Inherit.
 */
using Shared.Enums.Attributes;

namespace Shared.Enums.SUT {
    public enum GTYesNo {
        [GTDisplayName("")]
        Inherit=2,

        [GTDisplayName("Global_Yes")]
        Yes=1,

        [GTDisplayName("Global_No")]
        No=0
    }
}
