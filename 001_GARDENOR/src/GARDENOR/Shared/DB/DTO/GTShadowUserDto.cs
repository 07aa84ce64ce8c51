/*
 * Plain data row for a shadow user: a GTYesNo lock flag, id, ObjectSid, comment and three alias
 * variants, with no behavior.
 */
using Shared.Enums.SUT;

// ReSharper disable once CheckNamespace
namespace GARDENOR.Shared.DB.DTO
{
    public class GTShadowUserDto
    {
        public GTYesNo BlnLocked { get; set; }
        public long IntId { get; set; }
        public string ObjectSid { get; set; }
        public string TxtComment { get; set; }
        public string TxtSutAlias { get; set; }
        public string TxtSutAliasLong { get; set; }
        public string TxtSutAliasShort { get; set; }
    }
}
