/*
 * Flat sync server entry for aggregation lists. IsSatellite is the negation of IsMain, and
 * DisplayName falls back to TxtServername when no display name is set or it is empty.
 */
using Shared.Extensions;

#nullable disable
namespace Shared.DB.DTO
{
  public class GTSyncServerAggregationDto
  {
    private string _displayName;

    public bool IsMain { get; set; }

    public bool IsSatellite => !this.IsMain;

    public long IntId { get; set; }

    public string TxtServername { get; set; }

    public string TxtPathDisplay { get; set; }

    public string DisplayName
    {
      get => this._displayName.IsEmpty() ? this.TxtServername : this._displayName;
      set => this._displayName = value;
    }

    public long GroupId { get; set; }

    public int Position { get; set; }
  }
}
