/*
 * Entity for TblConfig, a key-value table holding entries such as LastSync and NO_SYNC; both
 * strings are capped at 255 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GARDENOR.Shared.Config {
	[Table("TblConfig")]
	public class GTTblConfig {
		[Key] public long Id { get; set; }

		[StringLength(255)] public string Key { get; set; }

		[StringLength(255)] public string Value { get; set; }
	}
}
