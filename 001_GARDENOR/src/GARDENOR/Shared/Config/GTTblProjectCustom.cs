/*
 * Entity for TblProjectCustom: per-project customization values, looked up by ProjectId plus Key,
 * with key and value capped at 255 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GARDENOR.Shared.Config {
	[Table("TblProjectCustom")]
	public class GTTblProjectCustom {
		[Key] public long Id { get; set; }

		[StringLength(255)] public string Key { get; set; }

		public long ProjectId { get; set; }

		[StringLength(255)] public string Value { get; set; }
	}
}
