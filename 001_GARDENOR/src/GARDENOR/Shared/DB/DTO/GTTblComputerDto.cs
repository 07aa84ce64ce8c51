// ReSharper disable once CheckNamespace

namespace GARDENOR.Shared.DB.DTO
{
    /// <summary>
    /// Plain computer row: id, name, comment, lock flag and an optional computer group id.
    /// </summary>
    public class GTTblComputerDto
    {
        public bool BlnLocked { get; set; }
        public long? IntComputerGroupId { get; set; }
        public long IntComputerId { get; set; }
        public string TxtComment { get; set; }
        public string TxtComputerName { get; set; }
    }
}
