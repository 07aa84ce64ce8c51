/*
 * Plain data holder linking a sync server to a system environment, with a GTYesNo active flag and
 * an optional position.
 */
using Shared.DB.Model;
using Shared.Enums.SUT;

#nullable disable
namespace Shared.DB.DTO
{
  public class GTSyncServerEnvRelationDto
  {
    public GTYesNo Active { get; set; }

    public GTTblSystemEnv Env { get; set; }

    public long IntId { get; set; }

    public int? Position { get; set; }

    public GTSyncServer SyncServer { get; set; }
  }
}
