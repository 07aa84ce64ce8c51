/*
 * Holds the editable Creo environment settings of one system environment record, plus the matching
 * values of record 1 shown as Global properties, for binding in a settings view. FetchData copies
 * the Creo columns of TblSystemEnv into bound properties, reads record 1 into the Global
 * properties, and only then sets IsInit. After that, ChangeSetting copies every local property
 * back into TblSystemEnv, but only while Validate accepts all path and start-key values; the
 * column indexer reports the same rules per field for display. A single command takes a string
 * parameter, opens the matching folder or file dialog, and writes the choice into the related
 * property.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Win32;
using Api.Enums.SUT;
using Shared.DB.Enums;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.i18n;
using Shared.Util;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.ViewModel;


namespace GARDENOR.ViewModel
{
  /// <summary>
  /// Every setter goes through SetProperty. The Global properties are filled only by FetchData from
  /// record 1, and ChangeSetting never writes them back, so they act as read-only reference values
  /// beside the local ones.
  /// </summary>
  public class GTCreoViewModel : GTAbstractSystemEnvViewModel<GTCreoToolTipViewModel>
  {
    /// <summary>
    /// Translation key shared by every path rule in the indexer; the start-key rule uses its own
    /// key instead.
    /// </summary>
    private const string   ValidationNoValidPath = "Validation_No_Valid_Path";
    private       GTYesNo  _calcLicExtensions;
    private       GTConfigFileLocation   _configFileLocation;
    private       GTYesNo  _configInHome;
    private       GTYesNo  _copyConfigPro;
    private       GTYesNo  _copyConfigSup;
    private       GTYesNo  _copyConfigUi;
    private       GTYesNo  _copyConfigVal;
    private       string _creoAgentHome;
    /// <summary>
    /// Borrow durations are kept as text for editing. ChangeSetting converts them with
    /// ConvertToInt, so text that is not a number is stored as null rather than rejected.
    /// </summary>
    private       string _defaultBorrowDuration;
    private       GTYesNo  _delConfigProInHome;
    private       GTYesNo  _delConfigProInStart;
    private       GTYesNo  _delConfigProInText;
    private       GTYesNo  _delConfigSupInText;
    private       GTYesNo  _delConfigUiInHome;
    private       GTYesNo  _delConfigUiInStart;
    private       GTYesNo  _delConfigUiInText;
    private       GTYesNo  _delConfigVal;
    private       GTYesNo  _enableStopBatches;
    private       GTYesNo  _getLicExtensions;
    private       GTYesNo  _getUsedBy;
    /// <summary>
    /// From here on, the Global fields mirror local settings of record 1; not every local setting
    /// has a Global counterpart, only those FetchData reads from that record.
    /// </summary>
    private       GTYesNo  _globalCalcLicExtensions;
    private       string _globalCreoAgentHome;
    private       string _globalDefaultBorrowDuration;
    private       GTYesNo  _globalGetLicExtensions;
    private       GTYesNo  _globalGetUsedBy;
    /// <summary>
    /// Taken straight from the database lookup, unlike _licServer, which holds an item of the
    /// license server view model's list.
    /// </summary>
    private       GTCreoLicServerDto _globalLicServer;
    private       GTPtcLicServerBehavior _globalLicServerBehavior;
    private       string _globalMaxBorrowDuration;
    private       string _globalPlotConfigDir;
    private       string _globalPlotFileDir;
    private       string _globalProeDir;
    private       string _globalProeStdKey;
    private       string _globalProeUserDir;
    private       string _globalPtcWfCache;
    private       string _globalPtcWfRoot;
    private       GTYesNo  _globalShowLics;
    private       string _globalSutdata;
    private       GTYesNo  _globalSutDupGroup;
    private       GTYesNo  _globalSyncBeforeProjectStart;
    private       string _globalTimeoutFlexNetServer;
    private       string _globalTrailDir;
    private       string _globalUserConfigDir;
    private       string _globalUserConfigPro;
    private       string _globalUserConfigUi;
    /// <summary>
    /// Stored in TblSystemEnv as the enum's integer written as text.
    /// </summary>
    private       GTCreoLangId              _lang;
    private       GTCreoLicServerDto        _licServer;
    private       GTPtcLicServerBehavior    _licServerBehavior;
    private       string                  _maxBorrowDuration;
    private       string                  _plotConfigDir;
    private       string                  _plotFileDir;
    private       string                  _proeDir;
    
    private       string                  _proeStdKey;
    private       string                  _proeUserDir;
    private       GTPsfAggregationType    _psfAggregationType;
    private       string                  _ptcWfCache;
    private       string                  _ptcWfRoot;
    private       GTYesNo                 _showLics;
    private       string                  _sutdata;
    private       GTYesNo                 _sutDupGroup;
    private       GTYesNo                 _sutOnlyProjectKey;
    private       GTPsfSyncType           _sutSyncProeKeys;
    private       GTYesNo                 _syncBeforeProjectStart;
    private       string                  _timeoutFlexNetServer;
    private       string                  _trailDir;
    /// <summary>
    /// Created on first access of TextBoxButtonCmdWithParameter and reused for every later access.
    /// </summary>
    private       GTSimpleCommand         _txTBoxButtonCmdWithParameter;
    private       RenneLioFileLocation        _uiFileLocation;
    private       string                  _userConfigDir;
    private       string                  _userConfigPro;
    private       string                  _userConfigUi;

    public GTYesNo CalcLicExtensions
    {
      get => _calcLicExtensions;
      set => SetProperty(ref _calcLicExtensions, value);
    }

    public GTConfigFileLocation ConfigFileLocation
    {
      get => _configFileLocation;
      set => SetProperty(ref _configFileLocation, value);
    }

    public GTYesNo ConfigInHome
    {
      get => _configInHome;
      set => SetProperty(ref _configInHome, value);
    }

    public GTYesNo CopyConfigPro
    {
      get => _copyConfigPro;
      set => SetProperty(ref _copyConfigPro, value);
    }

    public GTYesNo CopyConfigSup
    {
      get => _copyConfigSup;
      set => SetProperty(ref _copyConfigSup, value);
    }

    public GTYesNo CopyConfigUi
    {
      get => _copyConfigUi;
      set => SetProperty(ref _copyConfigUi, value);
    }

    public GTYesNo CopyConfigVal
    {
      get => _copyConfigVal;
      set => SetProperty(ref _copyConfigVal, value);
    }

    /// <summary>
    /// Set through the CreoAgentHome command and written back unchanged; neither the indexer nor
    /// Validate checks it.
    /// </summary>
    public string CreoAgentHome
    {
      get => _creoAgentHome;
      set => SetProperty(ref _creoAgentHome, value);
    }

    public string DefaultBorrowDuration
    {
      get => _defaultBorrowDuration;
      set => SetProperty(ref _defaultBorrowDuration, value);
    }

    public GTYesNo DelConfigProInHome
    {
      get => _delConfigProInHome;
      set => SetProperty(ref _delConfigProInHome, value);
    }

    public GTYesNo DelConfigProInStart
    {
      get => _delConfigProInStart;
      set => SetProperty(ref _delConfigProInStart, value);
    }

    public GTYesNo DelConfigProInText
    {
      get => _delConfigProInText;
      set => SetProperty(ref _delConfigProInText, value);
    }

    public GTYesNo DelConfigSupInText
    {
      get => _delConfigSupInText;
      set => SetProperty(ref _delConfigSupInText, value);
    }

    public GTYesNo DelConfigUiInHome
    {
      get => _delConfigUiInHome;
      set => SetProperty(ref _delConfigUiInHome, value);
    }

    public GTYesNo DelConfigUiInStart
    {
      get => _delConfigUiInStart;
      set => SetProperty(ref _delConfigUiInStart, value);
    }

    public GTYesNo DelConfigUiInText
    {
      get => _delConfigUiInText;
      set => SetProperty(ref _delConfigUiInText, value);
    }

    public GTYesNo DelConfigVal
    {
      get => _delConfigVal;
      set => SetProperty(ref _delConfigVal, value);
    }

    public GTYesNo EnableStopBatches
    {
      get => _enableStopBatches;
      set => SetProperty(ref _enableStopBatches, value);
    }
    /// <summary>
    /// No object-level error text is produced; per-field messages come only from the indexer.
    /// </summary>
    public override string Error => string.Empty;

    public GTYesNo GetLicExtensions
    {
      get => _getLicExtensions;
      set => SetProperty(ref _getLicExtensions, value);
    }

    public GTYesNo GetUsedBy
    {
      get => _getUsedBy;
      set => SetProperty(ref _getUsedBy, value);
    }

    public GTYesNo GlobalCalcLicExtensions
    {
      get => _globalCalcLicExtensions;
      set => SetProperty(ref _globalCalcLicExtensions, value);
    }

    public string GlobalCreoAgentHome
    {
      get => _globalCreoAgentHome;
      set => SetProperty(ref _globalCreoAgentHome, value);
    }

    public string GlobalDefaultBorrowDuration
    {
      get => _globalDefaultBorrowDuration;
      set => SetProperty(ref _globalDefaultBorrowDuration, value);
    }

    public GTYesNo GlobalGetLicExtensions
    {
      get => _globalGetLicExtensions;
      set => SetProperty(ref _globalGetLicExtensions, value);
    }

    public GTYesNo GlobalGetUsedBy
    {
      get => _globalGetUsedBy;
      set => SetProperty(ref _globalGetUsedBy, value);
    }

    /// <summary>
    /// Display value only; ChangeSetting stores LicServer.IntId, never this object.
    /// </summary>
    public GTCreoLicServerDto GlobalLicServer
    {
      get => _globalLicServer;
      set => SetProperty(ref _globalLicServer, value);
    }

    public GTPtcLicServerBehavior GlobalLicServerBehavior
    {
      get => _globalLicServerBehavior;
      set => SetProperty(ref _globalLicServerBehavior, value);
    }

    public string GlobalMaxBorrowDuration
    {
      get => _globalMaxBorrowDuration;
      set => SetProperty(ref _globalMaxBorrowDuration, value);
    }

    public string GlobalPlotConfigDir
    {
      get => _globalPlotConfigDir;
      set => SetProperty(ref _globalPlotConfigDir, value);
    }

    public string GlobalPlotFileDir
    {
      get => _globalPlotFileDir;
      set => SetProperty(ref _globalPlotFileDir, value);
    }

    public string GlobalProeDir
    {
      get => _globalProeDir;
      set => SetProperty(ref _globalProeDir, value);
    }

    public string GlobalProeStdKey
    {
      get => _globalProeStdKey;
      set => SetProperty(ref _globalProeStdKey, value);
    }

    public string GlobalProeUserDir
    {
      get => _globalProeUserDir;
      set => SetProperty(ref _globalProeUserDir, value);
    }

    public string GlobalPtcWfCache
    {
      get => _globalPtcWfCache;
      set => SetProperty(ref _globalPtcWfCache, value);
    }

    public string GlobalPtcWfRoot
    {
      get => _globalPtcWfRoot;
      set => SetProperty(ref _globalPtcWfRoot, value);
    }

    public GTYesNo GlobalShowLics
    {
      get => _globalShowLics;
      set => SetProperty(ref _globalShowLics, value);
    }

    public string GlobalSutdata
    {
      get => _globalSutdata;
      set => SetProperty(ref _globalSutdata, value);
    }

    public GTYesNo GlobalSutDupGroup
    {
      get => _globalSutDupGroup;
      set => SetProperty(ref _globalSutDupGroup, value);
    }

    public GTYesNo GlobalSyncBeforeProjectStart
    {
      get => _globalSyncBeforeProjectStart;
      set => SetProperty(ref _globalSyncBeforeProjectStart, value);
    }

    public string GlobalTimeoutFlexNetServer
    {
      get => _globalTimeoutFlexNetServer;
      set => SetProperty(ref _globalTimeoutFlexNetServer, value);
    }

    public string GlobalTrailDir
    {
      get => _globalTrailDir;
      set => SetProperty(ref _globalTrailDir, value);
    }

    public string GlobalUserConfigDir
    {
      get => _globalUserConfigDir;
      set => SetProperty(ref _globalUserConfigDir, value);
    }

    public string GlobalUserConfigPro
    {
      get => _globalUserConfigPro;
      set => SetProperty(ref _globalUserConfigPro, value);
    }

    public string GlobalUserConfigUi
    {
      get => _globalUserConfigUi;
      set => SetProperty(ref _globalUserConfigUi, value);
    }

    /// <summary>
    /// Returns null when the named property passes its rule and a translated message when it fails;
    /// an empty value always passes. Names without a case, such as ProeDir, CreoAgentHome or
    /// PtcWfCache, return null, so the view shows no error for them. Validate applies the same
    /// rules, so a rule added here must also be added there, or write-back will accept values the
    /// view marks as invalid.
    /// </summary>
    public override string this[string columnName]
    {
        get
        {
            switch (columnName)
            {
                case nameof(ProeStdKey):
                    string? result5;
                    // The start key only has to end in ".psf". The test is case-sensitive, so
                    // "std.psf" passes and "std.PSF" does not.
                    if (ProeStdKey.IsEmpty() || ProeStdKey.EndsWith(".psf"))
                    {
                        result5 = null;
                    }
                    else
                    {
                        result5 = GTLangUtil.GetTranslation("Validation_No_Valid_PsfKey");
                    }

                    return result5;

                case nameof(ProeUserDir):
                    string? result4;
                    // An empty directory is accepted before IsValidPath is consulted, so clearing
                    // the field never produces an error.
                    if (ProeUserDir.IsEmpty() || ProeUserDir.IsValidPath())
                    {
                        result4 = null;
                    }
                    else
                    {
                        result4 = GTLangUtil.GetTranslation(ValidationNoValidPath);
                    }

                    return result4;

                case nameof(Sutdata):
                    string? result6;
                    // Sutdata may hold a path relative to the data folder, as ChangeDataFolder
                    // writes it, and it must still pass IsValidPath to be accepted.
                    if (Sutdata.IsEmpty() || Sutdata.IsValidPath())
                    {
                        result6 = null;
                    }
                    else
                    {
                        result6 = GTLangUtil.GetTranslation(ValidationNoValidPath);
                    }

                    return result6;

                case nameof(TrailDir):
                    string? result3;
                    if (TrailDir.IsEmpty() || TrailDir.IsValidPath())
                    {
                        result3 = null;
                    }
                    else
                    {
                        result3 = GTLangUtil.GetTranslation(ValidationNoValidPath);
                    }

                    return result3;

                case nameof(PlotConfigDir):
                    string? result2;
                    if (PlotConfigDir.IsEmpty() || PlotConfigDir.IsValidPath())
                    {
                        result2 = null;
                    }
                    else
                    {
                        result2 = GTLangUtil.GetTranslation(ValidationNoValidPath);
                    }

                    return result2;

                case nameof(PlotFileDir):
                    string? result1;
                    if (PlotFileDir.IsEmpty() || PlotFileDir.IsValidPath())
                    {
                        result1 = null;
                    }
                    else
                    {
                        result1 = GTLangUtil.GetTranslation(ValidationNoValidPath);
                    }

                    return result1;

                case nameof(PtcWfRoot):
                    string? result;
                    if (PtcWfRoot.IsEmpty() || PtcWfRoot.IsValidPath())
                    {
                        result = null;
                    }
                    else
                    {
                        result = GTLangUtil.GetTranslation(ValidationNoValidPath);
                    }

                    return result;

                case nameof(UserConfigDir):
                    string? result0;
                    if (UserConfigDir.IsEmpty() || UserConfigDir.IsValidPath())
                    {
                        result0 = null;
                    }
                    else
                    {
                        result0 = GTLangUtil.GetTranslation(ValidationNoValidPath);
                    }

                    return result0;

                // Properties without a rule never report an error.
                default:
                    return null;
            }
        }
    }

    public GTCreoLangId Lang
    {
      get => _lang;
      set => SetProperty(ref _lang, value);
    }

    /// <summary>
    /// After FetchData this holds an item of LicServerWithEmpty. ChangeSetting reads its IntId, so
    /// it has to be set before any write-back.
    /// </summary>
    public GTCreoLicServerDto LicServer
    {
      get => _licServer;
      set => SetProperty(ref _licServer, value);
    }

    public GTPtcLicServerBehavior LicServerBehavior
    {
      get => _licServerBehavior;
      set => SetProperty(ref _licServerBehavior, value);
    }

    /// <summary>
    /// Edited as text; ChangeSetting stores ConvertToInt of it, so "30" is saved as 30 and "30d" as
    /// null.
    /// </summary>
    public string MaxBorrowDuration
    {
      get => _maxBorrowDuration;
      set => SetProperty(ref _maxBorrowDuration, value);
    }

    public string PlotConfigDir
    {
      get => _plotConfigDir;
      set => SetProperty(ref _plotConfigDir, value);
    }

    public string PlotFileDir
    {
      get => _plotFileDir;
      set => SetProperty(ref _plotFileDir, value);
    }

    public string ProeDir
    {
      get => _proeDir;
      set => SetProperty(ref _proeDir, value);
    }

    /// <summary>
    /// Holds only a file name, such as "std.psf", when it is picked through ChangeStartkey.
    /// </summary>
    public string ProeStdKey
    {
      get => _proeStdKey;
      set => SetProperty(ref _proeStdKey, value);
    }

    public string ProeUserDir
    {
      get => _proeUserDir;
      set => SetProperty(ref _proeUserDir, value);
    }

    public GTPsfAggregationType PsfAggregationType
    {
      get => _psfAggregationType;
      set => SetProperty(ref _psfAggregationType, value);
    }

    public string PtcWfCache
    {
      get => _ptcWfCache;
      set => SetProperty(ref _ptcWfCache, value);
    }

    public string PtcWfRoot
    {
      get => _ptcWfRoot;
      set => SetProperty(ref _ptcWfRoot, value);
    }

    public GTYesNo ShowLics
    {
      get => _showLics;
      set => SetProperty(ref _showLics, value);
    }

    /// <summary>
    /// Set through ChangeDataFolder, this is relative when the folder lies inside the data root and
    /// a full path otherwise.
    /// </summary>
    public string Sutdata
    {
      get => _sutdata;
      set => SetProperty(ref _sutdata, value);
    }

    public GTYesNo SutDupGroup
    {
      get => _sutDupGroup;
      set => SetProperty(ref _sutDupGroup, value);
    }

    public GTYesNo SutOnlyProjectKey
    {
      get => _sutOnlyProjectKey;
      set => SetProperty(ref _sutOnlyProjectKey, value);
    }

    public GTPsfSyncType SutSyncProeKeys
    {
      get => _sutSyncProeKeys;
      set => SetProperty(ref _sutSyncProeKeys, value);
    }

    public GTYesNo SyncBeforeProjectStart
    {
      get => _syncBeforeProjectStart;
      set => SetProperty(ref _syncBeforeProjectStart, value);
    }

    /// <summary>
    /// Created lazily and cached in the field, so every binding gets the same instance, and it can
    /// always execute. The parameter names which browse action runs. A non-string parameter or an
    /// unknown name does nothing, and because the names are distinct, at most one branch runs per
    /// call.
    /// </summary>
    public ICommand TextBoxButtonCmdWithParameter =>
      _txTBoxButtonCmdWithParameter ??= new GTSimpleCommand
                                        {
                                          CanExecuteDelegate = _ => true,
                                          ExecuteDelegate = x =>
                                                            {
                                                              if (x is not string input)
                                                              {
                                                                return;
                                                              }

                                                              // FixedPath sets ProeDir, which is also the starting
                                                              // folder of the start-key file dialog.
                                                              if (input == "FixedPath")
                                                              {
                                                                ChangeFixedCreoPath();
                                                              }

                                                              // Startkey opens a file dialog filtered to .psf
                                                              // files rather than a folder dialog.
                                                              if (input == "Startkey")
                                                              {
                                                                ChangeStartkey();
                                                              }

                                                              if (input == "ProeUserDir")
                                                              {
                                                                ChangeProeUserDir();
                                                              }

                                                              // DataDir may store a path relative to the data
                                                              // folder; see ChangeDataFolder.
                                                              if (input == "DataDir")
                                                              {
                                                                ChangeDataFolder();
                                                              }

                                                              if (input == "WfRoot")
                                                              {
                                                                ChangeWfRoot();
                                                              }

                                                              if (input == "WfCache")
                                                              {
                                                                ChangeWfCache();
                                                              }

                                                              if (input == "CreoAgentHome")
                                                              {
                                                                ChangeCreoAgentHome();
                                                              }

                                                              if (input == "TrailDir")
                                                              {
                                                                ChangeTrailDir();
                                                              }

                                                              // PlotDir maps to PlotConfigDir, and PlotFileDir
                                                              // maps to PlotFileDir.
                                                              if (input == "PlotDir")
                                                              {
                                                                ChangePlotDir();
                                                              }

                                                              if (input == "PlotFileDir")
                                                              {
                                                                ChangePlotFileDir();
                                                              }

                                                              if (input == "UserConfigDir")
                                                              {
                                                                ChangeUserConfDir();
                                                              }
                                                            }
                                        };
    

    /// <summary>
    /// Copied as text in both directions, with no conversion and no validation rule.
    /// </summary>
    public string TimeoutFlexNetServer
    {
      get => _timeoutFlexNetServer;
      set => SetProperty(ref _timeoutFlexNetServer, value);
    }

    public string TrailDir
    {
      get => _trailDir;
      set => SetProperty(ref _trailDir, value);
    }

    public RenneLioFileLocation UiFileLocation
    {
      get => _uiFileLocation;
      set => SetProperty(ref _uiFileLocation, value);
    }

    public string UserConfigDir
    {
      get => _userConfigDir;
      set => SetProperty(ref _userConfigDir, value);
    }

    public string UserConfigPro
    {
      get => _userConfigPro;
      set => SetProperty(ref _userConfigPro, value);
    }

    public string UserConfigUi
    {
      get => _userConfigUi;
      set => SetProperty(ref _userConfigUi, value);
    }

    /// <summary>
    /// Copies all local settings into TblSystemEnv, whatever property changed. propertyName matters
    /// only for the IsValid check, and oldValue is not used.
    /// </summary>
    protected override void ChangeSetting<O>(string propertyName, O oldValue)
    {
      // IsInit is set only at the end of FetchData, so changes raised while loading return here
      // and cannot copy half-loaded values over columns not yet read.
      if (!IsInit)
      {
        return;
      }

      // Validate assigns IsValid itself, so a change named IsValid is ignored here. If any field
      // is invalid, nothing is copied, and TblSystemEnv keeps its previous values for every
      // column, including the ones that are valid.
      if (propertyName == nameof(IsValid) || !Validate())
      {
        return;
      }

      TblSystemEnv.ProeDir                        = ProeDir;
      TblSystemEnv.ProeStdKey                     = ProeStdKey;
      TblSystemEnv.ProeUserDir                    = ProeUserDir;
      TblSystemEnv.SutData                        = Sutdata;
      // Written as the enum's integer text; for example, a value of 3 becomes "3", which FetchData
      // parses back with int.Parse.
      TblSystemEnv.Lang                           = ((int)Lang).ToString();
      TblSystemEnv.SutSyncProekeys                = SutSyncProeKeys;
      TblSystemEnv.SutOnlyProjectkey              = SutOnlyProjectKey;
      TblSystemEnv.TrailDir                       = TrailDir;
      TblSystemEnv.PlotConfigDir                  = PlotConfigDir;
      TblSystemEnv.PlotFileDir                    = PlotFileDir;
      TblSystemEnv.PtcWfRoot                      = PtcWfRoot;
      TblSystemEnv.ConfigInHome                   = ConfigInHome;
      TblSystemEnv.DelConfigProInText             = DelConfigProInText;
      TblSystemEnv.DelConfigSupInText             = DelConfigSupInText;
      // The Ui properties map to the columns named Win, here and in FetchData.
      TblSystemEnv.DelConfigWinInText             = DelConfigUiInText;
      TblSystemEnv.DelConfigProInHome             = DelConfigProInHome;
      TblSystemEnv.DelConfigWinInHome             = DelConfigUiInHome;
      TblSystemEnv.DelConfigProInStart            = DelConfigProInStart;
      TblSystemEnv.DelConfigWinInStart            = DelConfigUiInStart;
      TblSystemEnv.CopyConfigPro                  = CopyConfigPro;
      TblSystemEnv.CopyConfigSup                  = CopyConfigSup;
      TblSystemEnv.CopyConfigWin                  = CopyConfigUi;
      TblSystemEnv.UserConfigDir                  = UserConfigDir;
      TblSystemEnv.UserConfigPro                  = UserConfigPro;
      TblSystemEnv.UserConfigWin                  = UserConfigUi;
      TblSystemEnv.ConfigFileLocation             = ConfigFileLocation;
      TblSystemEnv.UiFileLocation                 = UiFileLocation;
      TblSystemEnv.CopyConfVal                    = CopyConfigVal;
      TblSystemEnv.DeleteConfVal                  = DelConfigVal;
      TblSystemEnv.EnableStopBatches              = EnableStopBatches;
      TblSystemEnv.CreoAgentHome                  = CreoAgentHome;
      TblSystemEnv.PtcWfCache                     = PtcWfCache;
      // Empty text, non-numeric text and numbers too large for an int all become null; "30" gives
      // 30.
      TblSystemEnv.MaxLicBorrowDuration           = ConvertToInt(MaxBorrowDuration);
      TblSystemEnv.DefaultLicBorrowDuration       = ConvertToInt(DefaultBorrowDuration);
      TblSystemEnv.PsfAggregationType             = PsfAggregationType;
      TblSystemEnv.SyncBeforeProjectStart         = SyncBeforeProjectStart;
      // Only the id of the selected server is stored; a null LicServer would throw here.
      TblSystemEnv.PtcDefaultLicServer            = LicServer.IntId;
      TblSystemEnv.PtcDefaultLicServerBehavior    = LicServerBehavior;
      TblSystemEnv.ShowLics                       = ShowLics;
      TblSystemEnv.SutDupGroup                    = SutDupGroup;
      TblSystemEnv.GetLicExtensions               = GetLicExtensions;
      TblSystemEnv.CalLicExtensions               = CalcLicExtensions;
      TblSystemEnv.GetUsedBy                      = GetUsedBy;
      TblSystemEnv.TimeoutFlexserver              = TimeoutFlexNetServer;
    }

    /// <summary>
    /// The base call comes first, and every assignment below reads TblSystemEnv. IsInit is set
    /// last, so none of these assignments is written back through ChangeSetting while the
    /// properties are still partly loaded.
    /// </summary>
    public override void FetchData(long id, GTAccessGroupType type)
    {
      base.FetchData(id, type);
      ProeDir                     = TblSystemEnv.ProeDir;
      ProeStdKey                  = TblSystemEnv.ProeStdKey;
      ProeUserDir                 = TblSystemEnv.ProeUserDir;
      Sutdata                     = TblSystemEnv.SutData;
      // Empty text maps to None; otherwise the stored integer is cast, so "3" gives
      // (GTCreoLangId)3. int.Parse throws on non-numeric text, and the cast also accepts numbers
      // that have no named member.
      Lang                        = TblSystemEnv.Lang.IsEmpty() ? GTCreoLangId.None : (GTCreoLangId)int.Parse(TblSystemEnv.Lang);
      SutSyncProeKeys             = TblSystemEnv.SutSyncProekeys;
      SutOnlyProjectKey           = TblSystemEnv.SutOnlyProjectkey;
      TrailDir                    = TblSystemEnv.TrailDir;
      PlotConfigDir               = TblSystemEnv.PlotConfigDir;
      PlotFileDir                 = TblSystemEnv.PlotFileDir;
      PtcWfRoot                   = TblSystemEnv.PtcWfRoot;
      ConfigInHome                = TblSystemEnv.ConfigInHome;
      DelConfigProInText          = TblSystemEnv.DelConfigProInText;
      DelConfigSupInText          = TblSystemEnv.DelConfigSupInText;
      DelConfigUiInText           = TblSystemEnv.DelConfigWinInText;
      DelConfigProInHome          = TblSystemEnv.DelConfigProInHome;
      DelConfigUiInHome           = TblSystemEnv.DelConfigWinInHome;
      DelConfigProInStart         = TblSystemEnv.DelConfigProInStart;
      DelConfigUiInStart          = TblSystemEnv.DelConfigWinInStart;
      CopyConfigPro               = TblSystemEnv.CopyConfigPro;
      CopyConfigSup               = TblSystemEnv.CopyConfigSup;
      CopyConfigUi                = TblSystemEnv.CopyConfigWin;
      UserConfigDir               = TblSystemEnv.UserConfigDir;
      UserConfigPro               = TblSystemEnv.UserConfigPro;
      UserConfigUi                = TblSystemEnv.UserConfigWin;
      ConfigFileLocation          = TblSystemEnv.ConfigFileLocation;
      UiFileLocation              = TblSystemEnv.UiFileLocation;
      CopyConfigVal               = TblSystemEnv.CopyConfVal;
      DelConfigVal                = TblSystemEnv.DeleteConfVal;
      EnableStopBatches           = TblSystemEnv.EnableStopBatches;
      ShowLics                    = TblSystemEnv.ShowLics;
      SutDupGroup                 = TblSystemEnv.SutDupGroup;
      GetLicExtensions            = TblSystemEnv.GetLicExtensions;
      CalcLicExtensions           = TblSystemEnv.CalLicExtensions;
      GetUsedBy                   = TblSystemEnv.GetUsedBy;
      TimeoutFlexNetServer        = TblSystemEnv.TimeoutFlexserver;
      CreoAgentHome               = TblSystemEnv.CreoAgentHome;
      PtcWfCache                  = TblSystemEnv.PtcWfCache;
      // ToString gives the text form edited in the view; ConvertToInt turns it back into a number
      // on write-back.
      MaxBorrowDuration           = TblSystemEnv.MaxLicBorrowDuration.ToString();
      DefaultBorrowDuration       = TblSystemEnv.DefaultLicBorrowDuration.ToString();
      PsfAggregationType          = TblSystemEnv.PsfAggregationType;
      SyncBeforeProjectStart      = TblSystemEnv.SyncBeforeProjectStart;
      // The server is looked up by id and then replaced by the entry with the same IntId from
      // LicServerWithEmpty, so the bound value is an item of that list. First throws if no entry
      // matches.
      var licSrv = GTDataBase.GetInstance().GetPtcLicServerById(TblSystemEnv.PtcDefaultLicServer);
      LicServer                       = SimpleIoc.Default.GetInstance<GTCreoLicServerViewModel>().LicServerWithEmpty.First(x => x.IntId == licSrv.IntId);
      LicServerBehavior               = TblSystemEnv.PtcDefaultLicServerBehavior;
      // Record 1 supplies every Global value, whatever id was passed to FetchData.
      var env = GTDataBase.GetInstance().GetSystemEnv(1);
      GlobalProeDir               = env.ProeDir;
      GlobalProeStdKey            = env.ProeStdKey;
      GlobalProeUserDir           = env.ProeUserDir;
      GlobalSutdata               = env.SutData;
      GlobalTrailDir              = env.TrailDir;
      GlobalPlotConfigDir         = env.PlotConfigDir;
      GlobalPlotFileDir           = env.PlotFileDir;
      GlobalPtcWfRoot             = env.PtcWfRoot;
      GlobalUserConfigDir         = env.UserConfigDir;
      GlobalUserConfigPro         = env.UserConfigPro;
      GlobalUserConfigUi          = env.UserConfigWin;
      GlobalCreoAgentHome         = env.CreoAgentHome;
      GlobalPtcWfCache            = env.PtcWfCache;
      GlobalDefaultBorrowDuration = env.DefaultLicBorrowDuration.ToString();
      GlobalMaxBorrowDuration     = env.MaxLicBorrowDuration.ToString();
      GlobalSyncBeforeProjectStart = env.SyncBeforeProjectStart;
      // Unlike LicServer, this keeps the database object directly and is not matched against the
      // list.
      GlobalLicServer             = GTDataBase.GetInstance().GetPtcLicServerById(env.PtcDefaultLicServer);
      GlobalLicServerBehavior     = env.PtcDefaultLicServerBehavior;
      GlobalShowLics              = env.ShowLics;
      GlobalSutDupGroup           = env.SutDupGroup;
      GlobalGetLicExtensions      = env.GetLicExtensions;
      GlobalCalcLicExtensions     = env.CalLicExtensions;
      GlobalGetUsedBy             = env.GetUsedBy;
      GlobalTimeoutFlexNetServer  = env.TimeoutFlexserver;
      // The tooltips are initialised with a flag telling whether this view model shows record 1.
      InitToolTips(id                 == 1);
      IsInit = true;
    }

    /// <summary>
    /// Opens a folder dialog at the current value, or at the user profile when the value is null;
    /// an empty string is not null and is passed on as is. A cancelled dialog returns null, which
    /// leaves the property unchanged. The other folder pickers follow the same pattern with their
    /// own fallbacks.
    /// </summary>
    private void ChangeCreoAgentHome()
    {
      if (GTGenericProjectAdminViewModel.OpenFolderDialog(CreoAgentHome ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), false)
       is not { } result)
      {
        return;
      }

      CreoAgentHome = result;
    }

    /// <summary>
    ///   Method to select data folder
    /// </summary>
    private void ChangeDataFolder()
    {
      // The dialog always opens at the data folder, whatever Sutdata currently holds.
      if (GTGenericProjectAdminViewModel.OpenFolderDialog(GTCreoAppUtil.GetDataFolder(), false) is not { } result)
      {
        return;
      }

      // A folder chosen inside the data root is stored by its path relative to that root. For
      // example, a chosen "<root>\proj\sub" is stored as "proj\sub". A folder outside the root,
      // such as "<root>2\x", is stored as a full path.
      var root = GTCreoAppUtil.GetDataFolder().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
      // The +1 skips the separator after the root, so "<root>\proj" yields "proj" and not "\proj".
      Sutdata = result.StartsWith(root + Path.DirectorySeparatorChar) ? result.Substring(root.Length + 1) : result;
    }

    /// <summary>
    ///   Method to select fixed ProE directory
    /// </summary>
    private void ChangeFixedCreoPath()
    {
      // Uses the same null fallback to the user profile as ChangeCreoAgentHome.
      if (GTGenericProjectAdminViewModel.OpenFolderDialog(ProeDir ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), false)
       is not { } result)
      {
        return;
      }

      ProeDir = result;
    }

    private void ChangePlotDir()
    {
      // Starts at the configuration folder when PlotConfigDir is null.
      if (GTGenericProjectAdminViewModel.OpenFolderDialog(PlotConfigDir ?? GTAppUtil.GetConfigFolder(), false) is not { } result)
      {
        return;
      }

      PlotConfigDir = result;
    }

    private void ChangePlotFileDir()
    {
      // Shares the configuration folder fallback with ChangePlotDir.
      if (GTGenericProjectAdminViewModel.OpenFolderDialog(PlotFileDir ?? GTAppUtil.GetConfigFolder(), false) is not { } result)
      {
        return;
      }

      PlotFileDir = result;
    }

    /// <summary>
    /// Method to select ProEUser directory
    /// </summary>
    private void ChangeProeUserDir()
    {
      // Unlike the other pickers, this one ignores the current ProeUserDir and always starts at
      // the user profile.
      if (GTGenericProjectAdminViewModel.OpenFolderDialog(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), false)
       is not { } result)
      {
        return;
      }

      ProeUserDir = result;
    }

    /// <summary>
    ///   Method to select start key file
    /// </summary>
    private void ChangeStartkey()
    {
      // Starts in ProeDir when it is set, otherwise at the user profile.
      if (OpenFileDialog(ProeDir ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)) is not { } result)
      {
        return;
      }

      try
      {
        // Only the file name is kept; for example, "C:\keys\std.psf" becomes "std.psf". If
        // GetFileName throws, the full path is stored instead.
        ProeStdKey = Path.GetFileName(result);
      }
      catch
      {
        ProeStdKey = result;
      }
    }

    private void ChangeTrailDir()
    {
      // Starts at the temp folder when TrailDir is null.
      if (GTGenericProjectAdminViewModel.OpenFolderDialog(TrailDir ?? GTAppUtil.GetTempFolder(), false) is not { } result)
      {
        return;
      }

      TrailDir = result;
    }

    private void ChangeUserConfDir()
    {
      // Starts at the user profile when UserConfigDir is null.
      if (GTGenericProjectAdminViewModel.OpenFolderDialog(UserConfigDir ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), false)
       is not { } result)
      {
        return;
      }

      UserConfigDir = result;
    }

    private void ChangeWfCache()
    {
      if (GTGenericProjectAdminViewModel.OpenFolderDialog(PtcWfCache ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), false)
       is not { } result)
      {
        return;
      }

      PtcWfCache = result;
    }

    private void ChangeWfRoot()
    {
      if (GTGenericProjectAdminViewModel.OpenFolderDialog(PtcWfRoot ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), false)
       is not { } result)
      {
        return;
      }

      PtcWfRoot = result;
    }

    /// <summary>
    /// Returns null for empty text and for anything int.Parse rejects, including values beyond the
    /// int range such as "3000000000". For example, "45" returns 45.
    /// </summary>
    private static int? ConvertToInt(string duration)
    {
      if (duration.IsEmpty())
        return null;
      try
      {
        return int.Parse(duration);
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Returns the chosen file path, or null when the dialog is cancelled or closed. ShowDialog
    /// returns a nullable bool, so only true counts as a choice.
    /// </summary>
    private static string? OpenFileDialog(string rootDir)
    {
      var fileDialog = new OpenFileDialog
      {
        InitialDirectory = rootDir,
        Multiselect      = false,
        Filter           = "Creo Starkeys (*.psf) | *.psf"
      };

      return fileDialog.ShowDialog() != true ? null : fileDialog.FileName;
    }

    /// <summary>
    /// Resets IsValid and then lowers it for each failing field; every check runs even after an
    /// earlier failure. The rules match those of the indexer, with empty values always passing.
    /// </summary>
    private bool Validate()
    {
      IsValid = true;
      if (!ProeStdKey.IsEmpty() && !ProeStdKey.EndsWith(".psf"))
        IsValid = false;
      if (!ProeUserDir.IsEmpty() && !ProeUserDir.IsValidPath())
        IsValid = false;
      if (!Sutdata.IsEmpty() && !Sutdata.IsValidPath())
        IsValid = false;
      if (!TrailDir.IsEmpty() && !TrailDir.IsValidPath())
        IsValid = false;
      if (!PtcWfRoot.IsEmpty() && !PtcWfRoot.IsValidPath())
        IsValid = false;
      if (!UserConfigDir.IsEmpty() && !UserConfigDir.IsValidPath())
        IsValid = false;
      // Must run after the reset above, because it can only lower IsValid.
      ValidatePlotConfig();
      return IsValid;
    }

    /// <summary>
    /// Applies the indexer's path rule to the two plot folders. It never sets IsValid back to true,
    /// so it relies on Validate having reset it first.
    /// </summary>
    private void ValidatePlotConfig()
    {
      if (!PlotConfigDir.IsEmpty() && !PlotConfigDir.IsValidPath())
        IsValid = false;
      if (!PlotFileDir.IsEmpty() && !PlotFileDir.IsValidPath())
        IsValid = false;
    }
  }
}
