/*
 * Snapshot of a tree view unit item's settings, copied from its unit in the constructor.
 */
using Shared.DB.DTO;

namespace Shared.Messages
{
    /// <summary>
    /// Message that holds freshly changed settings of a unit
    /// </summary>
    public class GTPersonalSettingsChanged
    {
        public string DisplayName { get; }

        public long Id { get; set; }
        public string Image { get; }

        public int Level { get; }

        public GTUnitDto Unit { get; set; }
        public long UnitId { get; }

        /// <summary>
        /// Both u and u.Unit must be non-null, or the constructor throws.
        /// </summary>
        public GTPersonalSettingsChanged(GTTreeViewUnitItemDto u)
        {
            DisplayName = u.Unit.TxtUnitName;

            UnitId = u.Unit.IntId;
            Level = u.Unit.Level;
            Image = u.Unit.UnitImage;
            // Id is the tree item's own IntId, whereas UnitId is the unit's IntId.
            Id = u.IntId;
            Unit = u.Unit;
        }
    }
}
