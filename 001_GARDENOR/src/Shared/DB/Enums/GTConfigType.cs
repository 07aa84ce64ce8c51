/*
 * Configuration scopes. Values are implicit by position, so Computer is 0 and Unit is 4. Sort
 * positions run 1 to 4 independently of those values.
 */
using Shared.Enums.Attributes;

namespace Shared.DB.Enums {
    public enum GTConfigType {
        [GTDisplayName("Group_Type_Computer")] [GTDefaultSortPos(3)] Computer,

        [GTDisplayName("Group_Type_User")] [GTDefaultSortPos(4)] User,

        [GTDisplayName("Group_Type_Standard")] [GTDefaultSortPos(1)] Global,
        /// <summary>
        /// Create has neither a display name nor a sort position, unlike the other four members.
        /// </summary>
        Create,
        [GTDisplayName("Group_Type_Unit")] [GTDefaultSortPos(2)] Unit
    }
}
