/*
 * Plain entity classes whose properties map to database columns through data annotations: [Key]
 * marks the long Id of each class as its primary key, and [StringLength(255)] limits the string
 * columns that carry it. GTProtkDatEntries.AnalysisId is a plain long with no navigation property
 * or foreign-key attribute, so these annotations do not tie it to any analysis row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GalaSoft.MvvmLight;

namespace GARDENOR.Shared.Config.Model
{
  /// <summary>
  /// The table name is set here explicitly, so renaming the class does not rename the table; the
  /// other classes carry no Table attribute.
  /// </summary>
  [Table("TblCreoPrjAnalysis")]
  public class GTCreoPrjAnalysis
  {
    public int CountMapKeys { get; set; }

    public int CountToolKits { get; set; }

    [Key]
    public long Id { get; set; }

    /// <summary>
    /// Length and the string Time column are stored as given; nothing here checks their format or
    /// range.
    /// </summary>
    public long Length { get; set; }

    [StringLength(255)]
    public string Path { get; set; }

    [StringLength(255)]
    public string Time { get; set; }
  }

  public class GTProtkDatEntries
  {
    public long AnalysisId { get; set; }

    [StringLength(255)]
    public string Entry { get; set; }
    [Key]
    public long Id { get; set; }
  }

  public class GTLdapResponses
  {
    public string Dn { get; set; }

    public string GroupName { get; set; }
    [Key]
    public long Id { get; set; }
  }

  public class GTTblLastUnits
  {
    [Key]
    public long Id { get; set; }

    public long Level { get; set; }

    public string Name { get; set; }

    public long UnitId { get; set; }
  }

  public class GTTblProjectStarts
  {
    public long Count { get; set; }
    [Key]
    public long Id { get; set; }

    public long LastStartTime { get; set; }

    public long Pid { get; set; }
  }

  public class GTTblReadMessage
  {
    [Key]
    public long Id { get; set; }

    public string LastChanged { get; set; }

    public long Length { get; set; }

    public string MessagePath { get; set; }

    public string MessengerName { get; set; }

    public string TimeRead { get; set; }
  }
}
