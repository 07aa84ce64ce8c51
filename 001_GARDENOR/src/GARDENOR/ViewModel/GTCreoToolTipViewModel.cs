/*
 * Holds one GTAdminParameterToolTip per admin setting and fills those tooltips on request. The
 * constructor first creates every tooltip through its property setter. It then registers a
 * GTTranslationObj for each key in the base class ParameterTranslation table, or null for Lang. A
 * caller passes a property name to GenerateTooltip, which finds the tooltip by reflection and
 * clears its title and default value. It then hands the tooltip either to the base class
 * GenerateGlobal with a freshly defaulted GTTblSystemEnvDto, or to the base GenerateGroup with
 * system settings read from the database, while GetToolTip returns a tooltip through the base
 * class lookup.
 */
namespace GARDENOR.ViewModel
{
  using System;
  using GARDENOR.Shared.ViewModel;
  using GARDENOR.Shared.DB;
  using GARDENOR.Shared.DB.DTO;

  /// <summary>
  /// Tooltip view model to provide meaningful tooltips
  /// Replace default strings for property tooltip
  /// </summary>
  public class GTCreoToolTipViewModel : GTAbstractToolTipViewModel
  {
    #region parameters

    /// <summary>
    /// Each field backs the public property of the same name below, and the constructor assigns a
    /// new tooltip to every one of them, so none starts out null.
    /// </summary>
    private GTAdminParameterToolTip _calcLicExtensions;
    private GTAdminParameterToolTip _configFileLocation;
    private GTAdminParameterToolTip _configInHome;
    private GTAdminParameterToolTip _copyConfigPro;
    private GTAdminParameterToolTip _copyConfigSup;
    private GTAdminParameterToolTip _copyConfigUi;
    private GTAdminParameterToolTip _copyConfigVal;
    private GTAdminParameterToolTip _creoAgentHome;
    private GTAdminParameterToolTip _defaultBorrowDuration;
    private GTAdminParameterToolTip _delConfigProInHome;
    private GTAdminParameterToolTip _delConfigProInStart;
    private GTAdminParameterToolTip _delConfigProInText;
    private GTAdminParameterToolTip _delConfigSupInText;
    private GTAdminParameterToolTip _delConfigUiInHome;
    private GTAdminParameterToolTip _delConfigUiInStart;
    private GTAdminParameterToolTip _delConfigUiInText;
    private GTAdminParameterToolTip _delConfigVal;
    private GTAdminParameterToolTip _enableStopBatches;
    private GTAdminParameterToolTip _getLicExtensions;
    private GTAdminParameterToolTip _getUsedBy;
    private GTAdminParameterToolTip _lang;
    private GTAdminParameterToolTip _maxBorrowDuration;
    private GTAdminParameterToolTip _plotConfigDir;
    private GTAdminParameterToolTip _plotFileDir;
    private GTAdminParameterToolTip _proeDir;
    private GTAdminParameterToolTip _proeStdKey;
    private GTAdminParameterToolTip _proeUserDir;
    private GTAdminParameterToolTip _psfAggregationType;
    private GTAdminParameterToolTip _ptcWfCache;
    private GTAdminParameterToolTip _ptcWfRoot;
    private GTAdminParameterToolTip _showLics;
    private GTAdminParameterToolTip _sutdata;
    private GTAdminParameterToolTip _sutDupGroup;
    private GTAdminParameterToolTip _sutOnlyProjectKey;
    private GTAdminParameterToolTip _sutSyncProeKeys;
    private GTAdminParameterToolTip _syncBeforeProjectStart;
    private GTAdminParameterToolTip _timeoutFlexNetServer;
    private GTAdminParameterToolTip _trailDir;
    private GTAdminParameterToolTip _uiFileLocation;
    private GTAdminParameterToolTip _userConfigDir;
    private GTAdminParameterToolTip _userConfigPro;
    private GTAdminParameterToolTip _userConfigUi;

    /// <summary>
    /// Every property in this region follows one pattern: the getter returns the field and the
    /// setter goes through the base class SetProperty instead of writing the field directly, so a
    /// new setting should copy it exactly.
    /// </summary>
    public GTAdminParameterToolTip CalcLicExtensions
    {
      get { return _calcLicExtensions; }
      set { SetProperty(ref _calcLicExtensions, value); }
    }

    public GTAdminParameterToolTip ConfigFileLocation
    {
      get { return _configFileLocation; }
      set { SetProperty(ref _configFileLocation, value); }
    }

    public GTAdminParameterToolTip ConfigInHome
    {
      get { return _configInHome; }
      set { SetProperty(ref _configInHome, value); }
    }

    public GTAdminParameterToolTip CopyConfigPro
    {
      get { return _copyConfigPro; }
      set { SetProperty(ref _copyConfigPro, value); }
    }

    public GTAdminParameterToolTip CopyConfigSup
    {
      get { return _copyConfigSup; }
      set { SetProperty(ref _copyConfigSup, value); }
    }

    public GTAdminParameterToolTip CopyConfigUi
    {
      get { return _copyConfigUi; }
      set { SetProperty(ref _copyConfigUi, value); }
    }

    public GTAdminParameterToolTip CopyConfigVal
    {
      get { return _copyConfigVal; }
      set { SetProperty(ref _copyConfigVal, value); }
    }

    public GTAdminParameterToolTip CreoAgentHome
    {
      get { return _creoAgentHome; }
      set { SetProperty(ref _creoAgentHome, value); }
    }

    public GTAdminParameterToolTip DefaultBorrowDuration
    {
      get { return _defaultBorrowDuration; }
      set { SetProperty(ref _defaultBorrowDuration, value); }
    }

    public GTAdminParameterToolTip DelConfigProInHome
    {
      get { return _delConfigProInHome; }
      set { SetProperty(ref _delConfigProInHome, value); }
    }

    public GTAdminParameterToolTip DelConfigProInStart
    {
      get { return _delConfigProInStart; }
      set { SetProperty(ref _delConfigProInStart, value); }
    }

    public GTAdminParameterToolTip DelConfigProInText
    {
      get { return _delConfigProInText; }
      set { SetProperty(ref _delConfigProInText, value); }
    }

    public GTAdminParameterToolTip DelConfigSupInText
    {
      get { return _delConfigSupInText; }
      set { SetProperty(ref _delConfigSupInText, value); }
    }

    public GTAdminParameterToolTip DelConfigUiInHome
    {
      get { return _delConfigUiInHome; }
      set { SetProperty(ref _delConfigUiInHome, value); }
    }

    public GTAdminParameterToolTip DelConfigUiInStart
    {
      get { return _delConfigUiInStart; }
      set { SetProperty(ref _delConfigUiInStart, value); }
    }

    public GTAdminParameterToolTip DelConfigUiInText
    {
      get { return _delConfigUiInText; }
      set { SetProperty(ref _delConfigUiInText, value); }
    }

    public GTAdminParameterToolTip DelConfigVal
    {
      get { return _delConfigVal; }
      set { SetProperty(ref _delConfigVal, value); }
    }

    public GTAdminParameterToolTip EnableStopBatches
    {
      get { return _enableStopBatches; }
      set { SetProperty(ref _enableStopBatches, value); }
    }

    public GTAdminParameterToolTip GetLicExtensions
    {
      get { return _getLicExtensions; }
      set { SetProperty(ref _getLicExtensions, value); }
    }

    public GTAdminParameterToolTip GetUsedBy
    {
      get { return _getUsedBy; }
      set { SetProperty(ref _getUsedBy, value); }
    }

    public GTAdminParameterToolTip Lang
    {
      get { return _lang; }
      set { SetProperty(ref _lang, value); }
    }

    public GTAdminParameterToolTip MaxBorrowDuration
    {
      get { return _maxBorrowDuration; }
      set { SetProperty(ref _maxBorrowDuration, value); }
    }

    public GTAdminParameterToolTip PlotConfigDir
    {
      get { return _plotConfigDir; }
      set { SetProperty(ref _plotConfigDir, value); }
    }

    public GTAdminParameterToolTip PlotFileDir
    {
      get { return _plotFileDir; }
      set { SetProperty(ref _plotFileDir, value); }
    }

    public GTAdminParameterToolTip ProeDir
    {
      get { return _proeDir; }
      set { SetProperty(ref _proeDir, value); }
    }

    public GTAdminParameterToolTip ProeStdKey
    {
      get { return _proeStdKey; }
      set { SetProperty(ref _proeStdKey, value); }
    }

    public GTAdminParameterToolTip ProeUserDir
    {
      get { return _proeUserDir; }
      set { SetProperty(ref _proeUserDir, value); }
    }

    public GTAdminParameterToolTip PsfAggregationType
    {
      get { return _psfAggregationType; }
      set { SetProperty(ref _psfAggregationType, value); }
    }

    public GTAdminParameterToolTip PtcWfCache
    {
      get { return _ptcWfCache; }
      set { SetProperty(ref _ptcWfCache, value); }
    }

    public GTAdminParameterToolTip PtcWfRoot
    {
      get { return _ptcWfRoot; }
      set { SetProperty(ref _ptcWfRoot, value); }
    }

    public GTAdminParameterToolTip ShowLics
    {
      get { return _showLics; }
      set { SetProperty(ref _showLics, value); }
    }

    public GTAdminParameterToolTip Sutdata
    {
      get { return _sutdata; }
      set { SetProperty(ref _sutdata, value); }
    }

    public GTAdminParameterToolTip SutDupGroup
    {
      get { return _sutDupGroup; }
      set { SetProperty(ref _sutDupGroup, value); }
    }

    public GTAdminParameterToolTip SutOnlyProjectKey
    {
      get { return _sutOnlyProjectKey; }
      set { SetProperty(ref _sutOnlyProjectKey, value); }
    }

    public GTAdminParameterToolTip SutSyncProeKeys
    {
      get { return _sutSyncProeKeys; }
      set { SetProperty(ref _sutSyncProeKeys, value); }
    }

    public GTAdminParameterToolTip SyncBeforeProjectStart
    {
      get { return _syncBeforeProjectStart; }
      set { SetProperty(ref _syncBeforeProjectStart, value); }
    }
    /// <summary>
    /// Like every other property here, this one is looked up by its exact name through reflection
    /// in GenerateTooltip, so renaming it changes which propertyName strings can reach it.
    /// </summary>
    public GTAdminParameterToolTip TimeoutFlexNetServer
    {
      get { return _timeoutFlexNetServer; }
      set { SetProperty(ref _timeoutFlexNetServer, value); }
    }

    public GTAdminParameterToolTip TrailDir
    {
      get { return _trailDir; }
      set { SetProperty(ref _trailDir, value); }
    }

    public GTAdminParameterToolTip UiFileLocation
    {
      get { return _uiFileLocation; }
      set { SetProperty(ref _uiFileLocation, value); }
    }

    public GTAdminParameterToolTip UserConfigDir
    {
      get { return _userConfigDir; }
      set { SetProperty(ref _userConfigDir, value); }
    }

    public GTAdminParameterToolTip UserConfigPro
    {
      get { return _userConfigPro; }
      set { SetProperty(ref _userConfigPro, value); }
    }

    public GTAdminParameterToolTip UserConfigUi
    {
      get { return _userConfigUi; }
      set { SetProperty(ref _userConfigUi, value); }
    }
    #endregion

    /// <summary>
    /// Initializes a new instance of the GTCreoToolTipViewModel class.
    /// </summary>
    public GTCreoToolTipViewModel()
    {
      // Every tooltip must exist before GenerateTooltip runs: a property left null makes the cast
      // there yield null, and the call then returns without filling anything. The creation order
      // here differs from the field order and carries no meaning.
      ConfigInHome = new GTAdminParameterToolTip();
      CopyConfigPro = new GTAdminParameterToolTip();
      CopyConfigSup = new GTAdminParameterToolTip();
      CopyConfigUi = new GTAdminParameterToolTip();
      DelConfigProInHome = new GTAdminParameterToolTip();
      DelConfigProInStart = new GTAdminParameterToolTip();
      DelConfigProInText = new GTAdminParameterToolTip();
      DelConfigSupInText = new GTAdminParameterToolTip();
      DelConfigUiInHome = new GTAdminParameterToolTip();
      DelConfigUiInStart = new GTAdminParameterToolTip();
      DelConfigUiInText = new GTAdminParameterToolTip();
      Lang = new GTAdminParameterToolTip();
      PlotConfigDir = new GTAdminParameterToolTip();
      PlotFileDir = new GTAdminParameterToolTip();
      ProeDir = new GTAdminParameterToolTip();
      ProeStdKey = new GTAdminParameterToolTip();
      ProeUserDir = new GTAdminParameterToolTip();
      PtcWfRoot = new GTAdminParameterToolTip();
      Sutdata = new GTAdminParameterToolTip();
      SutOnlyProjectKey = new GTAdminParameterToolTip();
      SutSyncProeKeys = new GTAdminParameterToolTip();
      TrailDir = new GTAdminParameterToolTip();
      UserConfigDir = new GTAdminParameterToolTip();
      UserConfigPro = new GTAdminParameterToolTip();
      UserConfigUi = new GTAdminParameterToolTip();
      ConfigFileLocation = new GTAdminParameterToolTip();
      UiFileLocation = new GTAdminParameterToolTip();
      CopyConfigVal = new GTAdminParameterToolTip();
      DelConfigVal = new GTAdminParameterToolTip();
      EnableStopBatches = new GTAdminParameterToolTip();
      ShowLics = new GTAdminParameterToolTip();
      SutDupGroup = new GTAdminParameterToolTip();
      GetLicExtensions = new GTAdminParameterToolTip();
      CalcLicExtensions = new GTAdminParameterToolTip();
      GetUsedBy = new GTAdminParameterToolTip();
      TimeoutFlexNetServer = new GTAdminParameterToolTip();
      CreoAgentHome = new GTAdminParameterToolTip();
      PtcWfCache = new GTAdminParameterToolTip();
      MaxBorrowDuration = new GTAdminParameterToolTip();
      DefaultBorrowDuration = new GTAdminParameterToolTip();
      PsfAggregationType = new GTAdminParameterToolTip();
      SyncBeforeProjectStart = new GTAdminParameterToolTip();

      // Each key is the name a caller uses to look up a setting; it is not always the property
      // name. Several keys carry a prefix, such as GardenorPlotConfigDir for PlotConfigDir.
      ParameterTranslation["ConfigInHome"] = new GTTranslationObj("ConfigInHome", nameof(ConfigInHome));
      // The first argument is either the same as the key or an upper-case, underscore-separated
      // name such as PROE_DIR. The second uses nameof where it equals a property name and a
      // literal where it does not, so a property rename updates only the nameof entries.
      ParameterTranslation["CopyConfigPro"] = new GTTranslationObj("CopyConfigPro", nameof(CopyConfigPro));
      ParameterTranslation["CopyConfigSup"] = new GTTranslationObj("CopyConfigSup", nameof(CopyConfigSup));
      // Both strings differ from the key and from the property name CopyConfigUi, and because they
      // are literals, renaming that property leaves this entry as it is.
      ParameterTranslation["CopyConfigUi"] = new GTTranslationObj("CopyConfigWin", "CopyConfigWin");
      ParameterTranslation["DelConfigProInHome"] = new GTTranslationObj("DelConfigProInHome", nameof(DelConfigProInHome));
      ParameterTranslation["DelConfigProInStart"] = new GTTranslationObj("DelConfigProInStart", nameof(DelConfigProInStart));
      ParameterTranslation["DelConfigProInText"] = new GTTranslationObj("DelConfigProInText", nameof(DelConfigProInText));
      ParameterTranslation["DelConfigSupInText"] = new GTTranslationObj("DelConfigSupInText", nameof(DelConfigSupInText));
      // The first argument keeps the key, but the second replaces Ui with Win; the two entries
      // that follow use the same pattern.
      ParameterTranslation["DelConfigUiInHome"] = new GTTranslationObj("DelConfigUiInHome", "DelConfigWinInHome");
      ParameterTranslation["DelConfigUiInStart"] = new GTTranslationObj("DelConfigUiInStart", "DelConfigWinInStart");
      ParameterTranslation["DelConfigUiInText"] = new GTTranslationObj("DelConfigUiInText", "DelConfigWinInText");
      // Lang is the only key entered with no translation object at all, so whatever reads this
      // table gets null for it rather than a GTTranslationObj.
      ParameterTranslation["Lang"] = null;
      // The key carries a Gardenor prefix that the property name PlotConfigDir lacks, so this key
      // and the name passed to GenerateTooltip for the same setting are different strings. The
      // same holds for GardenorPlotFileDir and GardenorTrailDir.
      ParameterTranslation["GardenorPlotConfigDir"] = new GTTranslationObj("GARDENOR_PLOT_CONFIG_DIR", nameof(PlotConfigDir));
      ParameterTranslation["GardenorPlotFileDir"] = new GTTranslationObj("GARDENOR_PLOT_FILE_DIR", nameof(PlotFileDir));
      ParameterTranslation["ProeDir"] = new GTTranslationObj("PROE_DIR", nameof(ProeDir));
      ParameterTranslation["ProeStdKey"] = new GTTranslationObj("PROE_STD_KEY", nameof(ProeStdKey));
      ParameterTranslation["ProeUserDir"] = new GTTranslationObj("PROE_USER_DIR", nameof(ProeUserDir));
      ParameterTranslation["PtcWfRoot"] = new GTTranslationObj("PTC_WF_ROOT", nameof(PtcWfRoot));
      // The second argument SutData differs only in letter case from the property Sutdata, and a
      // string comparison or a default reflection lookup treats those as different names.
      ParameterTranslation["Sutdata"] = new GTTranslationObj("GARDENOR_DATA", "SutData");
      // The second argument ends in Projectkey with a lower-case k, and the next entry ends in
      // Proekeys in the same way, so neither matches its property name exactly.
      ParameterTranslation["SutOnlyProjectKey"] = new GTTranslationObj("SutOnlyProjectKey", "SutOnlyProjectkey");
      ParameterTranslation["SutSyncProeKeys"] = new GTTranslationObj("SutSyncProeKeys", "SutSyncProekeys");
      ParameterTranslation["GardenorTrailDir"] = new GTTranslationObj("GARDENOR_TRAIL_DIR", nameof(TrailDir));
      ParameterTranslation["UserConfigDir"] = new GTTranslationObj("GARDENOR_USER_CONFIG_DIR", nameof(UserConfigDir));
      ParameterTranslation["UserConfigPro"] = new GTTranslationObj("USER_CONFIGPRO", nameof(UserConfigPro));
      ParameterTranslation["UserConfigUi"] = new GTTranslationObj("UserConfigUi", "UserConfigWin");
      ParameterTranslation["ConfigFileLocation"] = new GTTranslationObj("ConfigFileLocation", nameof(ConfigFileLocation));
      ParameterTranslation["UiFileLocation"] = new GTTranslationObj("UiFileLocation", nameof(UiFileLocation));
      // Here and in the next entry the second argument shortens the name (CopyConfVal,
      // DeleteConfVal), so these are literals rather than nameof.
      ParameterTranslation["CopyConfigVal"] = new GTTranslationObj("CopyConfigVal", "CopyConfVal");
      ParameterTranslation["DelConfigVal"] = new GTTranslationObj("DelConfigVal", "DeleteConfVal");
      ParameterTranslation["EnableStopBatches"] = new GTTranslationObj("EnableStopBatches", nameof(EnableStopBatches));
      ParameterTranslation["ShowLics"] = new GTTranslationObj("ShowLics", nameof(ShowLics));
      ParameterTranslation["SutDupGroup"] = new GTTranslationObj("SutDupGroup", nameof(SutDupGroup));
      ParameterTranslation["GetLicExtensions"] = new GTTranslationObj("GetLicExtensions", nameof(GetLicExtensions));
      // The second argument CalLicExtensions is spelled differently from the key and the property,
      // so it is written as a literal.
      ParameterTranslation["CalcLicExtensions"] = new GTTranslationObj("CalcLicExtensions", "CalLicExtensions");
      ParameterTranslation["GetUsedBy"] = new GTTranslationObj("GetUsedBy", nameof(GetUsedBy));
      // The second argument TimeoutFlexserver differs from the key in both wording and case.
      ParameterTranslation["TimeoutFlexNetServer"] = new GTTranslationObj("TimeoutFlexNetServer", "TimeoutFlexserver");
      ParameterTranslation["CreoAgentHome"] = new GTTranslationObj("CREO_AGENT_HOME", nameof(CreoAgentHome));
      ParameterTranslation["PtcWfCache"] = new GTTranslationObj("PTC_WF_CACHE", nameof(PtcWfCache));
      // The two borrow-duration entries insert Lic into the second argument (MaxLicBorrowDuration,
      // DefaultLicBorrowDuration), while the key keeps the property name.
      ParameterTranslation["MaxBorrowDuration"] = new GTTranslationObj("MaxBorrowDuration", "MaxLicBorrowDuration");
      ParameterTranslation["DefaultBorrowDuration"] = new GTTranslationObj("DefaultBorrowDuration", "DefaultLicBorrowDuration");
      ParameterTranslation["PsfAggregationType"] = new GTTranslationObj("PsfAggregationType", nameof(PsfAggregationType));
      ParameterTranslation["SyncBeforeProjectStart"] = new GTTranslationObj("SyncBeforeProjectStart", nameof(SyncBeforeProjectStart));
    }

    /// <summary>
    /// Fills the tooltip named by propertyName for either the global record or a group. For
    /// example, with propertyName "ProeDir" and isGlobal true, it clears the ProeDir tooltip,
    /// builds a default GTTblSystemEnvDto and calls GenerateGlobal(tooltip, "ProeDir",
    /// projectValue, env).
    /// </summary>
    internal override void GenerateTooltip(string propertyName, string projectValue, bool isGlobal)
    {
      // Any exception thrown here or in the generators is caught and discarded, so a failure
      // leaves the tooltip in whatever state it had reached, possibly already cleared, and the
      // caller is never told.
      try
      {
        // Reflection finds only a public property with exactly this name whose value is a
        // GTAdminParameterToolTip. An unknown name gives null and a quiet return. A null name
        // makes GetProperty throw, which the catch below swallows.
        var property = GetType().GetProperty(propertyName)?.GetValue(this, null) as GTAdminParameterToolTip;
        if (property == null)
          return;

        // Title and default value are reset on the same tooltip object each call, so the tooltip
        // starts empty before the generator writes to it.
        property.SetTitle(String.Empty);
        property.SetDefaultValue(String.Empty, String.Empty);

        if (isGlobal)
        {
          // A new DTO set to its defaults is built on every global call, so this branch reads
          // nothing from the database.
          var env = new GTTblSystemEnvDto().SetToDefault();
          GenerateGlobal(property, propertyName, projectValue, env);
        }
        else
          GenerateGroup(property, propertyName, projectValue);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Delegates to the base class overload, passing this instance so the lookup runs against this
    /// class's properties.
    /// </summary>
    internal override GTAdminParameterToolTip GetToolTip(string propertyName)
    {
      var property = GetToolTip(this, propertyName);
      return property;
    }

    /// <summary>
    /// Reads the system settings from the database singleton with GetSystemEnv(1) on every call and
    /// forwards them, with false as the last argument, to the base class GenerateGroup.
    /// </summary>
    private void GenerateGroup(GTAdminParameterToolTip tooltip, string propertyName, string projectValue)
    {
      GenerateGroup(tooltip, propertyName, projectValue, GTDataBase.GetInstance().GetSystemEnv(1), false);
    }
  }
}
