/*
 * Status flags; AutoCheckin takes the implicit value 1.
 */
namespace Shared.DB.Enums {
    public enum GTGardenorStatus {
        AdvancedExt = 0,
        AutoCheckin
    }
}
