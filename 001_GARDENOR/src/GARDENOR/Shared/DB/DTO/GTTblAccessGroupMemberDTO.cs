/*
 * Plain row tying a member id to an access group id with a GTAccessType; both ids may be null.
 */
using Shared.DB.Enums;

// ReSharper disable once CheckNamespace
namespace GARDENOR.Shared.DB.DTO
{
    public class GTTblAccessGroupMemberDto
    {
        public GTAccessType AccessType { get; set; }
        public long? IntGroupId { get; set; }
        public long IntId { get; set; }
        public long? IntMemberId { get; set; }
    }
}
