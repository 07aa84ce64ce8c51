/*
 * Base for tooltip view models that build one tooltip per editable parameter. Derived classes fill
 * ParameterTranslation, which maps a view-model property name to a display name and to the name of
 * a property on a source object holding the default value. GenerateGroup then fills a
 * GTAdminParameterToolTip with the display name, the chosen value and that default, and
 * GetToolTip(object, string) finds a tooltip by reflection on a property of the same name.
 */
using System.Collections.Generic;
using GARDENOR.ViewModel;
using Shared.Extensions;
using Shared.i18n;
using Shared.ViewModel;

namespace GARDENOR.Shared.ViewModel
{
  public abstract class GTAbstractToolTipViewModel : GTBindableBaseNoValidation
  {
    protected readonly Dictionary<string, GTTranslationObj> ParameterTranslation;

    protected GTAbstractToolTipViewModel()
    {
      ParameterTranslation = new Dictionary<string, GTTranslationObj>();
    }

    internal abstract void GenerateTooltip(string propertyName, string projectValue, bool isGlobal);

    protected void GenerateGlobal(GTAdminParameterToolTip tooltip, string propertyName, string projectValue, object source)
    {
      GenerateGroup(tooltip, propertyName, projectValue, source, true);
    }

    protected void GenerateGroup(GTAdminParameterToolTip tooltip, string propertyName, string projectValue, object source, bool isGlobal)
    {
      // The indexer throws KeyNotFoundException for a name not in the dictionary; the empty branch
      // runs only for a key stored with a null value.
      GTTranslationObj obj = ParameterTranslation[propertyName];
      if (obj == null)
      {
        tooltip.SetParameter(string.Empty);
        tooltip.SetValue(string.Empty, string.Empty);
        tooltip.SetDefaultValue(string.Empty, string.Empty);
      }
      else
      {
        tooltip.SetParameter(obj.PropertyName);
        if (!projectValue.IsEmpty())
          tooltip.SetValue(GTLangUtil.GetTranslation("Tooltip_Group_Choosed"), projectValue);
        else
          tooltip.SetValue(string.Empty, string.Empty);
        // The default is read by reflection from source through TblPropertyName; a missing
        // property or a null value gives an empty string.
        string defVal =
          source.GetType().GetProperty(obj.TblPropertyName)?.GetValue(source)?.ToString() ?? string.Empty;
        // isGlobal picks the label: "Tooltip_DefaultValue" when true, "Tooltip_Global" when false.
        tooltip.SetDefaultValue(
          isGlobal ? GTLangUtil.GetTranslation("Tooltip_DefaultValue") : GTLangUtil.GetTranslation("Tooltip_Global"),
          defVal);
      }
    }

    internal abstract GTAdminParameterToolTip GetToolTip(string propertyName);

    protected static GTAdminParameterToolTip GetToolTip(object obj, string propertyName)
    {
      try
      {
        // Returns null when the property is missing, is not a GTAdminParameterToolTip, or
        // reflection throws.
        return obj.GetType().GetProperty(propertyName)?.GetValue(obj) as GTAdminParameterToolTip;
      }
      catch
      {
        return null;
      }
    }
  }

  public class GTTranslationObj
  {
    public string PropertyName { get; }
    public string TblPropertyName { get; }

    public GTTranslationObj(string propertyName, string tblPropertyName)
    {
      PropertyName = propertyName;
      TblPropertyName = tblPropertyName;
    }
  }
}
