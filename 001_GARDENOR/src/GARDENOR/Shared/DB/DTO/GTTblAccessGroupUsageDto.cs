/*
 * Carries one access-group usage row: an optional group and user id, a required IntId, and its
 * GTAccessGroupType.
 */
using Shared.DB.Enums;
using System;

namespace GARDENOR.Shared.DB.DTO
{
    public class GTTblAccessGroupUsageDto
    {
        public Nullable<long> GroupId { get; set; }
        public long IntId { get; set; }
        public GTAccessGroupType UsageType { get; set; }
        public Nullable<long> UserId { get; set; }
    }
}
