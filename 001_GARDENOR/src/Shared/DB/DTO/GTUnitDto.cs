/*
 * Bindable view model of a unit whose properties raise change notification through SetProperty.
 * Changing TxtUnitName or TxtConfigPath recomputes UnitImage from an image folder under the app
 * root. The two Visibility properties then show either that image or a backup icon. Static helpers
 * ask the database for child units and check rights to decide whether a unit counts as a leaf for
 * the current user.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.Util;
using Shared.ViewModel;

#nullable disable
namespace Shared.DB.DTO
{
  public class GTUnitDto : GTBindableBaseNoValidation
  {
    private GTYesNo _blnLocked;
    private long _intId;
    private long? _intSysEnvId;
    private int _level;
    private string _txtComment;
    private string _txtConfigPath;
    private string _txtUnitName;
    private string _unitImage;
    private string _unitTyp;

    public GTUnitDto()
    {
    }

    /// <summary>
    /// The copy goes through the setters, so TxtUnitName and TxtConfigPath each recompute
    /// UnitImage. The copied UnitImage is assigned last and overwrites that result.
    /// </summary>
    public GTUnitDto(GTUnitDto orign)
    {
      this.BlnLocked = orign.BlnLocked;
      this.IntId = orign.IntId;
      this.IntSysEnvId = orign.IntSysEnvId;
      this.Level = orign.Level;
      this.TxtComment = orign.TxtComment;
      this.TxtConfigPath = orign.TxtConfigPath;
      this.TxtUnitName = orign.TxtUnitName;
      this.UnitImage = orign.UnitImage;
      this.UnitTyp = orign.UnitTyp;
    }

    public string TxtUnitName
    {
      get => this._txtUnitName;
      set
      {
        this.SetProperty(ref this._txtUnitName, value);
        // The image lookup reads only TxtConfigPath, so this call checks the same files again.
        this.UnitImage = this.GetUnitImage();
      }
    }

    public GTYesNo BlnLocked
    {
      get => this._blnLocked;
      set => this.SetProperty(ref this._blnLocked, value);
    }

    public string TxtComment
    {
      get => this._txtComment;
      set => this.SetProperty(ref this._txtComment, value);
    }

    public string TxtConfigPath
    {
      get => this._txtConfigPath;
      set
      {
        this.SetProperty(ref this._txtConfigPath, value);
        this.UnitImage = this.GetUnitImage();
      }
    }

    public string UnitTyp
    {
      get => this._unitTyp;
      set => this.SetProperty(ref this._unitTyp, value);
    }

    public int Level
    {
      get => this._level;
      set => this.SetProperty(ref this._level, value);
    }

    public long IntId
    {
      get => this._intId;
      set => this.SetProperty(ref this._intId, value);
    }

    public long? IntSysEnvId
    {
      get => this._intSysEnvId;
      set => this.SetProperty(ref this._intSysEnvId, value);
    }

    public string UnitImage
    {
      get => this._unitImage;
      set => this.SetProperty(ref this._unitImage, value);
    }

    /// <summary>
    /// For any UnitImage value exactly one of the two visibilities is Visible.
    /// </summary>
    public Visibility VisibilityImage => !this.UnitImage.IsEmpty() ? Visibility.Visible : Visibility.Collapsed;

    public Visibility VisibilityBackupIcon => !this.UnitImage.IsEmpty() ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>
    /// True when any of the user, computer or LDAP checks grants rights on this unit; the checks
    /// stop at the first match.
    /// </summary>
    public bool UserIsInGroup() => GARDENOR.Shared.Util.GTRightUtil.UserHasUnitRights(this.IntId) || GARDENOR.Shared.Util.GTRightUtil.ComputerHasUnitRights(this.IntId) ||
                                   GARDENOR.Shared.Util.GTRightUtil.LdapHasUnitRights(this.IntId);

    public IEnumerable<GTTreeViewUnitItemDto> GetChildren(long ancestorId) => GARDENOR.Shared.DB.GTDataBase.GetInstance().GetChildUnits(ancestorId);

    public static bool IsLeaf(long id)
    {
      try
      {
        // A unit is a leaf when none of its children is both visible to the user and unlocked.
        // Example: two children, one locked and one without rights, give a count of 0 and so true.
        // Any exception, such as a database error, also gives true.
        return GARDENOR.Shared.DB.GTDataBase.GetInstance().GetChildUnits(id).Where(x => x.Unit.UserIsInGroup() && x.Unit.BlnLocked != GTYesNo.Yes).Count() <= 0;
      }
      catch
      {
        return true;
      }
    }

    /// <summary>
    /// An ancestor id of zero or below marks a root.
    /// </summary>
    public static bool IsRootUnit(GTTreeViewUnitItemDto treeViewItem) => treeViewItem.AncestorId <= 0L;

    private string GetUnitImage()
    {
      if (this.TxtConfigPath.IsEmpty())
        return string.Empty;
      // For TxtConfigPath "pump" the candidates are <root>/configuration/units/_Images/pump.png
      // and then pump.jpg. PNG wins when both exist, and an empty string means neither exists.
      string str1 = System.IO.Path.Combine(GTAppUtil.GetRootDir(), "configuration", "units", "_Images", this.TxtConfigPath + ".png");
      string str2 = System.IO.Path.Combine(GTAppUtil.GetRootDir(), "configuration", "units", "_Images", this.TxtConfigPath + ".jpg");
      if (System.IO.File.Exists(str1))
        return str1;
      return System.IO.File.Exists(str2) ? str2 : string.Empty;
    }
  }
}
