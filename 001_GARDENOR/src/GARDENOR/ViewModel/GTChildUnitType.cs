/*
 * Child unit kinds, each tagged with a GTDisplayName key.
 */
using Shared.Enums.Attributes;

namespace GARDENOR.ViewModel
{
    public enum GTChildUnitType
    {
        [GTDisplayName("MultiUnit_TypeUnit")]
        Unit,
        [GTDisplayName("MultiUnit_TypeType")]
        Type
    }
}
