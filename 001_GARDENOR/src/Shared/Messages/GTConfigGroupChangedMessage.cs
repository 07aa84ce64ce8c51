using Shared.DB.Enums;
using Shared.ViewModel;

namespace Shared.Messages
{
    /// <summary>
    /// Message is use to inform the views that should be opened or closed to show the given IGTConfigGroup
    /// </summary>
    public struct GTConfigGroupChangedMessage
    {
        /// <summary>
        /// New group to display
        /// </summary>
        public IGTConfigGroup NewGroup { get; }

        /// <summary>
        /// GTAccessGroupType of the group
        /// </summary>
        public GTAccessGroupType Type { get; }

        /// <summary>
        /// A struct, so each receiver gets a copy. A default instance has a null NewGroup.
        /// </summary>
        public GTConfigGroupChangedMessage(IGTConfigGroup newGroup, GTAccessGroupType type)
        {
            Type = type;
            NewGroup = newGroup;
        }
    }
}
