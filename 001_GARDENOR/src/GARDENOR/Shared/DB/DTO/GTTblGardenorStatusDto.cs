using Shared.DB.Enums;

namespace GARDENOR.Shared.DB.DTO
{
    /// <summary>
    /// Status row pairing a GTGardenorStatus with its stored integer and text values.
    /// </summary>
    public class GTTblGardenorStatusDto
    {
        /// <summary>
        /// Converted to and from the integer code with GTGardenorStatusEnumToIntConverter and
        /// GTIntToGardenorStatusConverter.
        /// </summary>
        public GTGardenorStatus GardenorStatusType { get; set; }
        public long IntId { get; set; }
        public int IntValue { get; set; }
        public string TxtValue { get; set; }
    }
}
