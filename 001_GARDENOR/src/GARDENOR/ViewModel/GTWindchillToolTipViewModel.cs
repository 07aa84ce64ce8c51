/*
 * Holds one GTAdminParameterToolTip per setting in a second group of admin settings and fills
 * those tooltips on request, the same way as GTCreoToolTipViewModel. The constructor creates each
 * tooltip through its property setter, then registers translation entries in the base class
 * ParameterTranslation table. GenerateTooltip resolves a tooltip by reflection, clears it, and
 * passes it to the base class GenerateGlobal or GenerateGroup, with defaults or database settings
 * as described there. IsGlobal only stores a flag.
 */
namespace GARDENOR.ViewModel
{
  using System;
  using GARDENOR.Shared.DB;
  using GARDENOR.Shared.DB.DTO;
  using GARDENOR.Shared.ViewModel;
  /// <summary>
  /// ToolTipViewModel to provide meaningful tooltips
  /// Replace default strings for property tooltip
  /// </summary>
  public class GTWindchillToolTipViewModel : GTAbstractToolTipViewModel
  {
    #region parameters

    /// <summary>
    /// Automatik Registration
    /// </summary>
    private GTAdminParameterToolTip _autoReg;

    /// <summary>
    /// Creo Agent Home
    /// </summary>
    private GTAdminParameterToolTip _creoAgentHome;
    /// <summary>
    /// These fields, like the two documented above, back the public properties of the same names,
    /// and the constructor assigns every one of them a new tooltip.
    /// </summary>
    private GTAdminParameterToolTip _maxHttpUpload;
    private GTAdminParameterToolTip _optimizeActiveX;
    private GTAdminParameterToolTip _proWtThreads;
    private GTAdminParameterToolTip _ptcWfCache;
    private GTAdminParameterToolTip _ptcWfRoot;

    private GTAdminParameterToolTip _sutAutoRen;

    private GTAdminParameterToolTip _sutWcContext;
    private GTAdminParameterToolTip _sutWcContextType;
    private GTAdminParameterToolTip _sutWcSetOnline;
    private GTAdminParameterToolTip _sutWcSrvName;
    private GTAdminParameterToolTip _sutWcSrvUrl;
    private GTAdminParameterToolTip _sutWcWs;
    private GTAdminParameterToolTip _tbxSearchMode;

    public GTAdminParameterToolTip AutoReg
    {
      get { return _autoReg; }
      set { SetProperty(ref _autoReg, value); }
    }

    public GTAdminParameterToolTip CreoAgentHome
    {
      get { return _creoAgentHome; }
      set { SetProperty(ref _creoAgentHome, value); }
    }

    public GTAdminParameterToolTip MaxHttpUpload
    {
      get { return _maxHttpUpload; }
      set { SetProperty(ref _maxHttpUpload, value); }
    }

    public GTAdminParameterToolTip OptimizeActiveX
    {
      get { return _optimizeActiveX; }
      set { SetProperty(ref _optimizeActiveX, value); }
    }

    public GTAdminParameterToolTip ProWtThreads
    {
      get { return _proWtThreads; }
      set { SetProperty(ref _proWtThreads, value); }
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

    public GTAdminParameterToolTip SutAutoRen
    {
      get { return _sutAutoRen; }
      set { SetProperty(ref _sutAutoRen, value); }
    }

    public GTAdminParameterToolTip SutWcContext
    {
      get { return _sutWcContext; }
      set { SetProperty(ref _sutWcContext, value); }
    }

    public GTAdminParameterToolTip SutWcContextType
    {
      get { return _sutWcContextType; }
      set { SetProperty(ref _sutWcContextType, value); }
    }

    public GTAdminParameterToolTip SutWcSetOnline
    {
      get { return _sutWcSetOnline; }
      set { SetProperty(ref _sutWcSetOnline, value); }
    }

    public GTAdminParameterToolTip SutWcSrvName
    {
      get { return _sutWcSrvName; }
      set { SetProperty(ref _sutWcSrvName, value); }
    }

    public GTAdminParameterToolTip SutWcSrvUrl
    {
      get { return _sutWcSrvUrl; }
      set { SetProperty(ref _sutWcSrvUrl, value); }
    }

    public GTAdminParameterToolTip SutWcWs
    {
      get { return _sutWcWs; }
      set { SetProperty(ref _sutWcWs, value); }
    }

    public GTAdminParameterToolTip TbxSearchMode
    {
      get { return _tbxSearchMode; }
      set { SetProperty(ref _tbxSearchMode, value); }
    }

    #endregion parameters

    private bool _isGlobal;

    /// <summary>
    /// Initializes a new instance of the GTWindchillToolTipViewModel class.
    /// </summary>
    public GTWindchillToolTipViewModel()
    {
      // Fifteen tooltips are created here. Each must be non-null before GenerateTooltip runs,
      // since a null value makes its cast fail and the call return without filling anything.
      AutoReg = new GTAdminParameterToolTip();
      CreoAgentHome = new GTAdminParameterToolTip();
      MaxHttpUpload = new GTAdminParameterToolTip();
      OptimizeActiveX = new GTAdminParameterToolTip();
      ProWtThreads = new GTAdminParameterToolTip();
      PtcWfCache = new GTAdminParameterToolTip();
      PtcWfRoot = new GTAdminParameterToolTip();
      SutAutoRen = new GTAdminParameterToolTip();
      SutWcContext = new GTAdminParameterToolTip();
      SutWcContextType = new GTAdminParameterToolTip();
      SutWcSetOnline = new GTAdminParameterToolTip();
      SutWcSrvName = new GTAdminParameterToolTip();
      SutWcSrvUrl = new GTAdminParameterToolTip();
      SutWcWs = new GTAdminParameterToolTip();
      TbxSearchMode = new GTAdminParameterToolTip();

      // AutoReg is registered under SutAutoReg in both arguments, so neither string matches the
      // property name. ProWtThreads gets a tooltip above but no entry anywhere in this table.
      ParameterTranslation["AutoReg"] =
        new GTTranslationObj("SutAutoReg", "SutAutoReg");
      ParameterTranslation["CreoAgentHome"] =
        new GTTranslationObj("CREO_AGENT_HOME", nameof(CreoAgentHome));
      ParameterTranslation["MaxHttpUpload"] =
        new GTTranslationObj("MaxHttpUpload", nameof(MaxHttpUpload));
      // Both arguments end in a lower-case x (OptimizeActivex), unlike the key and the property
      // name OptimizeActiveX, so they are literals rather than nameof.
      ParameterTranslation["OptimizeActiveX"] =
        new GTTranslationObj("OptimizeActivex", "OptimizeActivex");
      ParameterTranslation["PtcWfCache"] =
        new GTTranslationObj("PTC_WF_CACHE", nameof(PtcWfCache));
      ParameterTranslation["PtcWfRoot"] =
        new GTTranslationObj("PTC_WF_ROOT", nameof(PtcWfRoot));
      ParameterTranslation["SutAutoRen"] =
        new GTTranslationObj("SutAutoRen", nameof(SutAutoRen));
      // The server and context settings use upper-case, GARDENOR_-prefixed first arguments, and
      // nameof for the second, so a property rename updates only the second.
      ParameterTranslation["SutWcContext"] =
        new GTTranslationObj("GARDENOR_WCCONTEXT", nameof(SutWcContext));
      ParameterTranslation["SutWcContextType"] =
        new GTTranslationObj("GARDENOR_WCCONTEXTTYPE", nameof(SutWcContextType));
      ParameterTranslation["SutWcSetOnline"] =
        new GTTranslationObj("SutWcSetOnline", nameof(SutWcSetOnline));
      ParameterTranslation["SutWcSrvName"] =
        new GTTranslationObj("GARDENOR_WCSRVNAME", nameof(SutWcSrvName));
      ParameterTranslation["SutWcSrvUrl"] =
        new GTTranslationObj("GARDENOR_WCSRVURL", nameof(SutWcSrvUrl));
      ParameterTranslation["SutWcWs"] =
        new GTTranslationObj("GARDENOR_WCWS", nameof(SutWcWs));
      ParameterTranslation["TbxSearchMode"] =
        new GTTranslationObj("TbxSearchMode", nameof(TbxSearchMode));
    }

    /// <summary>
    /// Works exactly like GenerateTooltip in GTCreoToolTipViewModel: it resolves the property by
    /// name, resets its title and default value, then fills it from defaults or from database
    /// settings depending on isGlobal.
    /// </summary>
    internal override void GenerateTooltip(string propertyName, string projectValue, bool isGlobal)
    {
      // Every exception is caught by an empty handler after this block, so a failed lookup or
      // generator leaves the tooltip half-filled or cleared without any signal to the caller.
      try
      {
        // Only a public property with exactly this name holding a GTAdminParameterToolTip is
        // found. Any other name yields null and an early return.
        var property =
          GetType().GetProperty(propertyName)?.GetValue(this, null) as GTAdminParameterToolTip;
        if (property == null)
          return;
        property.SetTitle(string.Empty);
        property.SetDefaultValue(string.Empty, string.Empty);
        // Global settings take their default from the built-in defaults, group settings from the
        // stored system settings.
        if (isGlobal)
        {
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
    /// Passes this instance to the base class lookup so that it searches this class's tooltip
    /// properties.
    /// </summary>
    internal override GTAdminParameterToolTip GetToolTip(string propertyName)
    {
      var property =
        GetToolTip(this, propertyName);
      return property;
    }

    /// <summary>
    /// Records whether the tooltips belong to the global record. GenerateTooltip takes the source of
    /// its defaults from its own isGlobal argument.
    /// </summary>
    internal void IsGlobal(bool global)
    {
      _isGlobal = global;
    }

    /// <summary>
    /// Fetches the system settings with GetSystemEnv(1) from the database singleton on each call
    /// and hands them, with false, to the base class GenerateGroup.
    /// </summary>
    private void GenerateGroup(GTAdminParameterToolTip tooltip, string propertyName, string projectValue)
    {
      GenerateGroup(tooltip, propertyName, projectValue, GTDataBase.GetInstance().GetSystemEnv(1), false);
    }
  }
}
