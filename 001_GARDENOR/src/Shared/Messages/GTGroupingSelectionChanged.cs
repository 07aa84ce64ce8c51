namespace Shared.Messages
{
    /// <summary>
    /// Message that sends a change of the selected grouping
    /// </summary>
    public class GTGroupingSelectionChanged
    {
        /// <summary>
        /// Current selected GTAccessGroupType id of group
        /// </summary>
        public long CurrentGroupingId { get; set; }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="currentGroupingId"></param>
        public GTGroupingSelectionChanged(long currentGroupingId)
        {
            // The id stays settable after construction.
            CurrentGroupingId = currentGroupingId;
        }
    }
}
