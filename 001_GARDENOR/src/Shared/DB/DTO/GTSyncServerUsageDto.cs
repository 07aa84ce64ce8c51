/*
 * Plain data holder that puts a sync server at a position for a group of a given access group
 * type.
 */
using Shared.DB.Enums;

#nullable disable
namespace Shared.DB.DTO
{
  public class GTSyncServerUsageDto
  {
    public long GroupId { get; set; }

    public GTAccessGroupType GroupType { get; set; }

    public long IntId { get; set; }

    public int Position { get; set; }

    public long SyncServerId { get; set; }
  }
}
