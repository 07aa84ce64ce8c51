/*
 * Entity for TblLastSyncServer, which keeps a row describing the last sync server: its path,
 * destination and interval, plus a checksum flag stored as 1 or 0.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GARDENOR.Shared.Config {
	[Table("TblLastSyncServer")]
	public class GTTblLastSyncServer {
		public short CheckSumValid { get; set; }

		[StringLength(255)] public string Destination { get; set; }

		[Key] public long Id { get; set; }

		[StringLength(255)] public string ServerPath { get; set; }

		public string SyncInterval { get; set; }
	}
}
