// ReSharper disable once CheckNamespace

namespace GARDENOR.Shared.DB.DTO
{
    /// <summary>
    /// Row linking a right id to a right group id, with a text value and its own IntId.
    /// </summary>
    public class GTRightRightGroupAssociationDto
    {
        public long IntId { get; set; }
        public long IntRightGroupId { get; set; }
        public long IntRightId { get; set; }
        public string TxtValue { get; set; }
    }
}
