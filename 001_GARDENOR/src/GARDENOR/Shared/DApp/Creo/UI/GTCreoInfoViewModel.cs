/*
 * Presents one project's settings on an info page by holding a weak reference to the project and
 * copying values out of it into bindable properties. Calc copies everything at once and ReValidate
 * re-reads only the configuration layers; both marshal their work onto the UI thread. The setters
 * for language, start key and selected tab write back into the project or into user customization
 * storage, and a start-key change triggers a full project revalidation that refreshes the error
 * and warning flags. GetConfigData flattens the configuration layers into one option list, and
 * ResolveTkNames gathers toolkit names from .dat files. Static helpers back up, restore and delete
 * a user UI file and its ".old" copy through Messenger dialogs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Api.Enums.SUT;
using CreoApp.DApp.Creo.UI.Starter.Helper;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Core;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.App;
using GARDENOR.Shared.DApp.Generic.ViewModel;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using Directory = System.IO.Directory;
using File = System.IO.File;
using GARDENOR.Sync;
using Shared.DB.Enums;
using Shared.Enums;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.Messages;
using Shared.Util;
using MahApps.Metro.Controls.Dialogs;

namespace GARDENOR.Shared.DApp.Creo.UI
  {
  /// <summary>
  /// Disposable because it owns LicenseViewModel. Every member that needs the project first
  /// resolves Prj and does nothing when the project has been collected.
  /// </summary>
  public class GTCreoInfoViewModel : GTGenericInfoViewModel, IDisposable
    {
    private string _currentStartKey;
    /// <summary>
    /// _errorMsg and _warningMsg back ErrorMsg and WarningMsg, whose getters each fall back to the
    /// other field when their own is empty.
    /// </summary>
    private string _errorMsg;
    private bool _hasErrors;
    private bool _hasShowErrorFlag;
    private bool _hasWarnings;
    private ObservableCollection<GTCreoLangId> _installedLang;
    private bool _isBorrowed;
    private GTCreoLangId _lang;
    /// <summary>
    /// Start key the project had when this view model was built. The constructor sets it and
    /// CurrentStartKey to the same value, while SelectedStartKey writes through to the project
    /// instead.
    /// </summary>
    private string _origProeStartKey;
    private int _selectedIndex;
    private GTPsfKeyUsageDto _selectedStartKey;
    private string _shipcode;
    private List<string> _shipcodeRange;
    /// <summary>
    /// Path of the user UI file; the five fields after it are recomputed from that file and its
    /// ".old" sibling each time UserUi is set.
    /// </summary>
    private string _userUi;
    private string _userUiChangeDate;
    private string _userUiDestination;
    private string _userUiLength;
    private string _userUiOldChangeDate;
    private string _userUiOldLength;
    private string _warningMsg;
    private string _windchill;
    private string _workingDir;

    /// <summary>
    /// Builds the view model from the project without running Calc, so most display properties stay
    /// unset until Calc runs.
    /// </summary>
    public GTCreoInfoViewModel(GTCreoProject prj, string wtUrl, string origLang, int itemsPerPage, int rowsCount, ObservableCollection<GTToolKitViewModel> tkNames)
      : base(prj.SysEnv.UserConfigDir)
      {
      SelectableConfigProViewModelAllFiltered = new ObservableCollection<GTCproInfo>();
      UnitCproViewModel = new GTObservableConcurrentDictionary<string, GTConfigProViewModel>();
      UnitSearchmodeCproViewModel = new GTObservableConcurrentDictionary<string, GTConfigProViewModel>();

      // Prj is still unassigned at this point, so the SelectedIndex setter returns early and this
      // initial value of 2 is not stored in the selected-info helper.
      SelectedIndex = 2;
      LicenseViewModel = new GTLicenseContextViewModel(prj);

      ItemsPerPage = itemsPerPage;
      RowsCount = rowsCount;

      // Only a weak reference is kept, so the project can be collected while this view model
      // lives; every later use goes through TryGetTarget and must cope with a missing target.
      Prj = new WeakReference<GTCreoProject>(prj);
      Windchill = wtUrl;
      OrigLang = origLang;

      OrigProeStartKey = prj.Prj.TxtProeKey;
      CurrentStartKey = prj.Prj.TxtProeKey;

      List<GTCreoLangId> shownLanguages = prj.GetLangToShow();
      InstalledLang = new ObservableCollection<GTCreoLangId>(shownLanguages);

      TkNames = tkNames;

      TkAppDataNames = new ObservableCollection<GTToolKitViewModel>();
      TkTextNames = new ObservableCollection<GTToolKitViewModel>();
      // Only active keys are listed, ordered by SortPos and then by DisplayName.
      StartKeyList = new ObservableCollection<GTPsfKeyUsageDto>(prj.PsfKeyList.Where(o => o.Active).OrderBy(o => o.SortPos).ThenBy(o => o.DisplayName));

      try
        {
        // The lookup searches the full PsfKeyList, inactive keys included, ignoring case.
        // Assigning the field skips the SelectedStartKey setter, so neither the project's key nor
        // its validation is touched here.
        _selectedStartKey = prj.PsfKeyList.First(x => string.Equals(x.PsfKey, prj.Prj.TxtProeKey, StringComparison.OrdinalIgnoreCase));
        }
      catch
        {
        // First throws when no key matches, for example when TxtProeKey is empty or names an
        // unknown key; a placeholder with ids of -1, empty strings and sort position 99 is then
        // used.
        _selectedStartKey = new GTPsfKeyUsageDto(-1, -1, string.Empty, string.Empty, string.Empty, 99, true, GTAccessGroupType.Role);
        }
      }

    /// <summary>
    /// CompleteStartkey and the other plain auto-properties are filled by Calc and raise no change
    /// notification when assigned.
    /// </summary>
    public string CompleteStartkey { get; set; }
    public GTYesNo CreoIsSelectable { get; set; }

    public string CurrentStartKey
      {
      get => _currentStartKey;
      set => SetProperty(ref _currentStartKey, value);
      }

    public string DataDir { get; set; }

    public string Dir { get; set; }

    public string ErrorMsg
      {
      // Returns the warning text whenever the error field is empty by IsEmpty, so a view bound
      // only to ErrorMsg still shows warnings.
      get => _errorMsg.IsEmpty() ? _warningMsg : _errorMsg;
      set => SetProperty(ref _errorMsg, value);
      }

    public List<string> Features { get; set; }

    public GTConfigProViewModel GlobalCproViewModel { get; private set; }

    public GTConfigProViewModel GlobalCsupViewModel { get; private set; }

    public void Dispose()
      {
      // Dispose(true) releases LicenseViewModel; SuppressFinalize keeps the finalizer queue from
      // running this object again.
      Dispose(true);
      GC.SuppressFinalize(this);
      }

    public bool HasErrors
      {
      get => _hasErrors;
      set
        {
        // Each flag setter recomputes HasShowErrorFlag, so the combined flag equals HasErrors ||
        // HasWarnings; for example, errors false and warnings true give true.
        SetProperty(ref _hasErrors, value);
        CalcShowErrorFlag();
        }
      }

    public bool HasShowErrorFlag
      {
      get => _hasShowErrorFlag;
      set => SetProperty(ref _hasShowErrorFlag, value);
      }

    public bool HasWarnings
      {
      get => _hasWarnings;
      set
        {
        SetProperty(ref _hasWarnings, value);
        CalcShowErrorFlag();
        }
      }

    public string Information { get; set; }

    public ObservableCollection<GTCreoLangId> InstalledLang
      {
      get => _installedLang;
      set => SetProperty(ref _installedLang, value);
      }

    public bool IsBorrowed
      {
      get => _isBorrowed;
      set => SetProperty(ref _isBorrowed, value);
      }

    public int ItemsPerPage { get; set; }

    public GTCreoLangId Lang
      {
      get => _lang;

      set
        {
        SetProperty(ref _lang, value);

        // The comparison uses the numeric enum value as text. With OrigLang "2", picking the
        // language whose value is 2 saves nothing, while any other choice records txtLANGID for
        // the project id. Calc also assigns Lang, so it can trigger this write.
        if (string.Equals(((int)value).ToString(), OrigLang, StringComparison.OrdinalIgnoreCase))
          {
          return;
          }

        GTCreoProject prj;
        Prj.TryGetTarget(out prj);

        if (prj == null)
          {
          return;
          }

        GTGlobals.UserCustomization.AddUserCustomization(prj.Id, "txtLANGID", ((int)value).ToString());
        }
      }

    public GTYesNo LangIsSelectable { get; private set; }

    public bool LicCalc { get; set; }

    public GTLicenseContextViewModel LicenseViewModel { get; set; }

    public string LicServers { get; private set; }

    public string Name { get; set; }

    public string OrigLang { get; }
    public string OrigProeStartKey
      {
      get => _origProeStartKey;
      set => SetProperty(ref _origProeStartKey, value);
      }

    public WeakReference<GTCreoProject> Prj { get; }

    public GTConfigProViewModel PrjSearchModeCproViewModel { get; private set; }

    public GTConfigProViewModel PrjSearchModeCsupViewModel { get; private set; }

    public GTConfigProViewModel ProjectCproViewModel { get; private set; }

    public GTConfigProViewModel ProjectCsupViewModel { get; private set; }

    public string ProjectDir { get; set; }

    public string Release { get; set; }

    public int RowsCount { get; set; }

    public GTConfigProViewModel SearchModeCproViewModel { get; private set; }

    public GTConfigProViewModel SearchModeCsupViewModel { get; private set; }

    public ObservableCollection<GTConfigProViewModel> SelectableConfigProsPaged { get; private set; }

    public GTConfigProViewModel SelectableConfigProViewModelAll { get; private set; }

    public ObservableCollection<GTCproInfo> SelectableConfigProViewModelAllFiltered { get; private set; }

    public int SelectedIndex
      {
      get => _selectedIndex;

      set
        {
        // SetProperty returns false when the value is unchanged, so re-selecting the same index
        // does not touch the helper.
        if (!SetProperty(ref _selectedIndex, value))
          {
          return;
          }

        GTCreoProject prj;
        if (Prj == null || !Prj.TryGetTarget(out prj))
          {
          return;
          }

        // The index is remembered per project id in the shared helper taken from the IoC
        // container.
        GTSelectedInfoHelper helper = SimpleIoc.Default.GetInstance<GTSelectedInfoHelper>();
        helper[prj.Id] = SelectedIndex;
        }
      }

    public GTPsfKeyUsageDto SelectedStartKey
      {
      get => _selectedStartKey;
      set
        {
        // Unlike SelectedIndex, the write-back below runs whether or not the value changed.
        SetProperty(ref _selectedStartKey, value);

        GTCreoProject prj;
        Prj.TryGetTarget(out prj);

        if (prj == null)
          {
          return;
          }

        prj.Prj.TxtProeKey = _selectedStartKey.PsfKey;
        // A full validation recomputes errors, warnings and messages for the new key, as described
        // at ReValidateProject.
        ReValidateProject(true);
        }
      }

    public string Shipcode
      {
      get => _shipcode;
      set => SetProperty(ref _shipcode, value);
      }

    public List<string> ShipcodeRange
      {
      get => _shipcodeRange;
      private set => SetProperty(ref _shipcodeRange, value);
      }
    public override int SortPos { get; set; }

    public string Startkey { get; set; }

    public ObservableCollection<GTPsfKeyUsageDto> StartKeyList { get; private set; }

    public ObservableCollection<GTToolKitViewModel> TkAppDataNames { get; private set; }

    public GTCproInfo TkInfoModel { get; set; }

    public ObservableCollection<GTToolKitViewModel> TkNames { get; private set; }

    public ObservableCollection<GTToolKitViewModel> TkTextNames { get; private set; }

    public GTObservableConcurrentDictionary<string, GTConfigProViewModel> UnitCproViewModel { get; private set; }

    public GTObservableConcurrentDictionary<string, GTConfigProViewModel> UnitSearchmodeCproViewModel { get; private set; }

    public GTConfigProViewModel UserCproViewModel { get; private set; }

    public GTConfigProViewModel UserFolderCproViewModel { get; private set; }

    public GTConfigProViewModel UserSearchmodeCproViewModel { get; private set; }

    public string UserUi
      {
      get => _userUi;
      set
        {
        SetProperty(ref _userUi, value);
        try
          {
          UserUiDestination = Directory.GetParent(_userUi)?.FullName ?? string.Empty;
          }
        catch
          {
          UserUiDestination = string.Empty;
          }

        try
          {
          // FileInfo.Length throws when the file does not exist, so a missing file leaves length
          // and change date empty. The date text uses the current culture's default format.
          FileInfo fileInfo = new FileInfo(_userUi);
          UserUiLength = GTSyncFileUtil.GetSizeWithUnit(fileInfo.Length);
          UserUiChangeDate = fileInfo.LastWriteTime.ToString();
          }
        catch
          {
          UserUiLength = string.Empty;
          UserUiChangeDate = string.Empty;
          }

        try
          {
          // The same details for the backup copy, which sits next to the file with ".old"
          // appended, as BackupUserUi and RestoreUserUi use it.
          FileInfo oldFileInfo = new FileInfo(_userUi + ".old");
          UserUiOldLength = GTSyncFileUtil.GetSizeWithUnit(oldFileInfo.Length);
          UserUiOldChangeDate = oldFileInfo.LastWriteTime.ToString();
          }
        catch
          {
          UserUiOldLength = string.Empty;
          UserUiOldChangeDate = string.Empty;
          }
        }
      }

    public string UserUiChangeDate
      {
      get => _userUiChangeDate;
      set => SetProperty(ref _userUiChangeDate, value);
      }

    public string UserUiDestination
      {
      get => _userUiDestination;
      set
        {
        SetProperty(ref _userUiDestination, value);
        }
      }

    public string UserUiLength
      {
      get => _userUiLength;
      set => SetProperty(ref _userUiLength, value);
      }

    public string UserUiOldChangeDate
      {
      get => _userUiOldChangeDate;
      set => SetProperty(ref _userUiOldChangeDate, value);
      }

    public string UserUiOldLength
      {
      get => _userUiOldLength;
      set => SetProperty(ref _userUiOldLength, value);
      }

    public string WarningMsg
      {
      // Mirror of ErrorMsg: returns the error text when no warning is set, so both properties show
      // the same message when only one field is filled.
      get => _warningMsg.IsEmpty() ? _errorMsg : _warningMsg;
      set => SetProperty(ref _warningMsg, value);
      }

    public string Windchill
      {
      get => _windchill;
      set => SetProperty(ref _windchill, value);
      }

    public string WorkingDir
      {
      get => _workingDir;
      set => SetProperty(ref _workingDir, value);
      }

    /// <summary>
    /// The backup page's Backup, from userCui to userCui.old: an existing backup is overwritten
    /// only after the user agrees, and only then is deletion offered. Without a backup, it copies
    /// straight away. done runs after the answer to the delete question.
    /// </summary>
    public static void BackupUserUi(string userCui, Action done)
      {
      if (File.Exists(userCui + ".old"))
        {
        // The dialog answers asynchronously, so this method returns at once and the copy happens
        // in the callback. On any answer other than Affirmative, nothing is copied and done is not
        // called.
        Messenger.Default.Send(new GTAskUserMessage("Dialog_Ui_Backup_Exists", "Dialog_Overwrite_Ui_Backup",
                                                    MessageDialogStyle.AffirmativeAndNegative,
                                                    ret =>
                                                      {
                                                      if (ret != MessageDialogResult.Affirmative)
                                                        return;
                                                      File.Copy(userCui, userCui + ".old", true);
                                                      AskDeleteUserUi(userCui, done);
                                                      }, GTAskUserMessage.YesNoDialogSettings));
        return;
        }

      // File.Copy throws FileNotFoundException if userCui does not exist, so callers need an
      // existing file here.
      File.Copy(userCui, userCui + ".old", true);
      AskDeleteUserUi(userCui, done);
      }

    public void Calc()
      {
      // CheckBeginInvokeOnUI runs the lambda inline when already on the dispatcher thread and
      // queues it otherwise. A caller on another thread must not expect the values to be set on
      // return.
      DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                            {
                                            GTCreoProject prj;
                                            Prj.TryGetTarget(out prj);

                                            if (prj == null)
                                              {
                                              return;
                                              }

                                            // The toolkit lists are emptied here and refilled only
                                            // by ResolveTkNames.
                                            TkNames.Clear();
                                            TkTextNames.Clear();
                                            TkAppDataNames.Clear();

                                            LicServers = prj.App.LicServers;
                                            Features = prj.App.Features;
                                            Name = prj.Prj.TxtProjectName;
                                            Dir = prj.App.AppDefinition.GetInstallDir();
                                            Startkey = prj.Prj.TxtProeKey;
                                            CompleteStartkey = prj.Prj.TxtProeKey.IsEmpty() ? string.Empty : prj.App.AppDefinition.GetPsfFile(prj.Prj.TxtProeKey);
                                            DataDir = GTCreoApp.ResolveSutEnvSetting(prj.Prj.TxtSutData ?? "", prj);
                                            ProjectDir = prj.Prj.TxtApplprojectdir;
                                            WorkingDir = prj.App.WorkingDir;
                                            Information = prj.Prj.TxtComment;

                                            // When release and version are equal, the text shows
                                            // the value once. Release 9 and version 9.0.1 give "9
                                            // 9.0.1", so the format produces type, "9 9.0.1",
                                            // "(64Bit)" and then either "(Extern)" or a trailing
                                            // space.
                                            string version = prj.App.GetRelease() == prj.App.GetVersion() ? prj.App.GetRelease() : prj.App.GetRelease() + " " + prj.App.GetVersion();
                                            string externStart = prj.Prj.UseExternStart == 1 ? "(Extern)" : "";
                                            Release = string.Format("Creo {0} {1} (64Bit) {2}", prj.Prj.GetCreoType(), version, externStart);
                                            Shipcode = prj.App.GetVersion();

                                            try
                                              {
                                              // A missing or non-numeric TxtLangId makes int.Parse
                                              // throw and selects None; any numeric value is cast
                                              // as is. Assigning Lang runs its setter, which may
                                              // save a user customization.
                                              Lang = (GTCreoLangId)int.Parse(prj.Prj.TxtLangId);
                                              }
                                            catch
                                              {
                                              Lang = GTCreoLangId.None;
                                              }

                                            // ErrorMsg comes from the project's error object and
                                            // WarningMsg from the application's. Each is empty
                                            // unless its object exists and the matching flag is
                                            // set.
                                            ErrorMsg = prj.ErrorObject == null || !prj.HasErrors ? "" : prj.ErrorObject.Error;
                                            WarningMsg = prj.App.GetError() == null || !prj.App.HasWarnings() ? "" : prj.App.GetError().Error;
                                            LangIsSelectable = prj.SysEnv.DisplayLangSel;
                                            CreoIsSelectable = prj.SysEnv.DisplayCreoSel;

                                            GlobalCsupViewModel = prj.App.GetCproViewModel(GTConfigProType.GlobalSup);
                                            SearchModeCsupViewModel = prj.App.GetCproViewModel(GTConfigProType.SearchmodeSup);
                                            PrjSearchModeCsupViewModel = prj.App.GetCproViewModel(GTConfigProType.ProjectSearchmodeSup);
                                            ProjectCsupViewModel = prj.App.GetCproViewModel(GTConfigProType.ProjectSup);

                                            GlobalCproViewModel = prj.App.GetCproViewModel(GTConfigProType.Global);
                                            SearchModeCproViewModel = prj.App.GetCproViewModel(GTConfigProType.Searchmode);
                                            PrjSearchModeCproViewModel = prj.App.GetCproViewModel(GTConfigProType.ProjectSearchmode);

                                            ProjectCproViewModel = prj.App.GetCproViewModel(GTConfigProType.Project);
                                            UserCproViewModel = prj.App.GetCproViewModel(GTConfigProType.User);

                                            UnitCproViewModel = prj.App.GetUnitCproViewModel(GTConfigProType.Unit);
                                            UnitSearchmodeCproViewModel = prj.App.GetUnitCproViewModel(GTConfigProType.UnitSearchmode);

                                            UserFolderCproViewModel = prj.App.GetCproViewModel(GTConfigProType.UserFolder);
                                            UserSearchmodeCproViewModel = prj.App.GetCproViewModel(GTConfigProType.UserSearchmode);

                                            SelectableConfigProViewModelAll = prj.App.GetCproViewModel(GTConfigProType.Selectable_All);
                                            SelectableConfigProsPaged = prj.App.SelectableConfigProsPaged;
                                            TkInfoModel = prj.App.TkInfoModel;

                                            // ShipcodeRange is only recomputed when the version is
                                            // selectable; otherwise it keeps whatever it held
                                            // before, which starts as null.
                                            if (CreoIsSelectable == GTYesNo.Yes)
                                              {
                                              ShipcodeRange = GTAppDefinitionRegistry.GetRegistry().GetVersionRange(GTEnumHelperUtil.GetDefinitionAttribute(prj.Prj.GetCreoRelease()), GTEnumHelperUtil.GetStringAttribute(prj.Prj.GetCreoType()), prj.Prj.LowestShipCode, prj.Prj.HighestShipCode);
                                              }

                                            // Setting the flags through their setters also updates
                                            // HasShowErrorFlag.
                                            HasErrors = prj.HasErrors;
                                            HasWarnings = prj.HasWarnings;
                                            LicCalc = prj.SysEnv.ShowLics == GTYesNo.Yes;
                                            });
      }

    public override void FetchData(long id) { }

    /// <summary>
    /// Collects options in a fixed order: Global, Searchmode, then Unit and UnitSearchmode only
    /// when GTGlobals.HasAdvExtLic is set, then Project, ProjectSearchmode, UserFolder,
    /// UserSearchmode and the four Sup layers. Entries are appended as found without deduplication,
    /// and a collected project yields an empty list.
    /// </summary>
    public IEnumerable<GTPtcConfigOption> GetConfigData()
      {
      List<GTPtcConfigOption> list = new List<GTPtcConfigOption>();
      AddGlobal(list);

      if (GTGlobals.HasAdvExtLic)
        {
        AddUnit(list);
        }

      AddProject(list);
      AddUser(list);
      AddSups(list);

      return list;
      }    

    /// <summary>
    /// The backup page's Restore: asks before replacing an existing userCui with its backup; if
    /// there is none, it copies directly. Then deletion of the backup is offered.
    /// </summary>
    public static void RestoreUserUi(string userCui, Action done)
      {
      // The overwrite question is answered asynchronously in its callback, and the lines after the
      // if/else run without waiting for that answer. The direct copy throws if the ".old" file is
      // missing.
      if (File.Exists(userCui))
        Messenger.Default.Send(new GTAskUserMessage("Dialog_User_Ui_Exsists", "Dialog_User_Ui_Overwrite_With_Backup",
                                                    MessageDialogStyle.AffirmativeAndNegative,
                                                    ret =>
                                                      {
                                                      if (ret == MessageDialogResult.Affirmative)
                                                        File.Copy(userCui + ".old", userCui, true);
                                                      }, GTAskUserMessage.YesNoDialogSettings));
      else
        File.Copy(userCui + ".old", userCui, true);
      AskDeleteUserUiBackup(userCui, done);
      done();
      }

    /// <summary>
    /// Fills three lists: TkNames from TkInfoModel.ProtkDatEntries, TkTextNames from prodev.dat and
    /// protk.dat in the text directory, and TkAppDataNames from a protk.dat in each subfolder of
    /// the program-data plugin folder. It reads TkInfoModel, which Calc assigns, and does not clear
    /// the lists, relying on ExtractNames to skip duplicate pairs.
    /// </summary>
    public void ResolveTkNames()
      {
      GTCreoProject prj;
      Prj.TryGetTarget(out prj);

      if (prj == null)
        {
        return;
        }

      foreach (GTToolkitEntryViewModel entry in TkInfoModel.ProtkDatEntries)
        {
        ExtractNames(entry, TkNames);
        }

      string textDirProtkFile = Path.Combine(prj.App.AppDefinition.GetTextDir(), "protk.dat");
      string textDirProdevFile = Path.Combine(prj.App.AppDefinition.GetTextDir(), "prodev.dat");

      if (File.Exists(textDirProdevFile))
        {
        // Text-directory entries carry an empty config path, so they differ only by toolkit name.
        ExtractNames(new GTToolkitEntryViewModel(string.Empty, textDirProdevFile), TkTextNames);
        }

      if (File.Exists(textDirProtkFile))
        {
        ExtractNames(new GTToolkitEntryViewModel(string.Empty, textDirProtkFile), TkTextNames);
        }

      string plugins = prj.App.AppDefinition.GetProgramDataPluginFolder();

      // Without the plugin folder, the method stops after the text-directory files.
      if (!GTFileUtil.DirectoryExists(plugins))
        {
        return;
        }

      string[] dirs = Directory.GetDirectories(plugins);

      // Subfolders without a protk.dat are skipped.
      foreach (string file in dirs.Select(dir => Path.Combine(dir, "protk.dat")).Where(file => File.Exists(file)))
        {
        ExtractNames(new GTToolkitEntryViewModel(string.Empty, file), TkAppDataNames);
        }
      }

    public void ReValidate()
      {
      // Rebuilds the filtered selectable list and re-reads each configuration layer, like the
      // second half of Calc, but leaves toolkit lists, messages and flags alone. The filtered list
      // is cleared before the project is resolved, so a collected project leaves it empty.
      DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                            {
                                            SelectableConfigProViewModelAllFiltered.Clear();

                                            GTCreoProject prj;
                                            if (!Prj.TryGetTarget(out prj))
                                              {
                                              return;
                                              }

                                            SelectableConfigProViewModelAll = prj.App.GetCproViewModel(GTConfigProType.Selectable_All);

                                            // A file name with exactly one dot, such as name.pro,
                                            // is kept. One with more dots, such as name.tag.pro,
                                            // is kept only if some enabled tag's Tag occurs in it;
                                            // Contains compares case-sensitively.
                                            foreach (GTCproInfo info in SelectableConfigProViewModelAll.Where(x => x.CproFileName.Split('.').Length == 2 || prj.TagList.Where(t => t.Enabled).Any(s => x.CproFileName.Contains(s.Tag))))
                                              {
                                              SelectableConfigProViewModelAllFiltered.Add(info);
                                              }

                                            GlobalCsupViewModel = prj.App.GetCproViewModel(GTConfigProType.GlobalSup);
                                            SearchModeCsupViewModel = prj.App.GetCproViewModel(GTConfigProType.SearchmodeSup);
                                            PrjSearchModeCsupViewModel = prj.App.GetCproViewModel(GTConfigProType.ProjectSearchmodeSup);
                                            ProjectCsupViewModel = prj.App.GetCproViewModel(GTConfigProType.ProjectSup);

                                            GlobalCproViewModel = prj.App.GetCproViewModel(GTConfigProType.Global);
                                            SearchModeCproViewModel = prj.App.GetCproViewModel(GTConfigProType.Searchmode);
                                            PrjSearchModeCproViewModel = prj.App.GetCproViewModel(GTConfigProType.ProjectSearchmode);

                                            ProjectCproViewModel = prj.App.GetCproViewModel(GTConfigProType.Project);
                                            UserCproViewModel = prj.App.GetCproViewModel(GTConfigProType.User);

                                            UnitCproViewModel = prj.App.GetUnitCproViewModel(GTConfigProType.Unit);
                                            UnitSearchmodeCproViewModel = prj.App.GetUnitCproViewModel(GTConfigProType.UnitSearchmode);

                                            UserFolderCproViewModel = prj.App.GetCproViewModel(GTConfigProType.UserFolder);
                                            UserSearchmodeCproViewModel = prj.App.GetCproViewModel(GTConfigProType.UserSearchmode);
                                            });
      }

    /// <summary>
    /// Clears the licence list on the UI thread in every case. For a full validation, it then runs
    /// the project's validation steps on the calling thread and copies the resulting flags and
    /// messages.
    /// </summary>
    public void ReValidateProject(bool fullValidation)
      {
      GTCreoProject prj;
      Prj.TryGetTarget(out prj);

      if (prj == null)
        {
        return;
        }

      DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                            {
                                            LicenseViewModel?.ClearLics();
                                            });

      if (!fullValidation)
        {
        return;
        }

      // Validation must run before the flags are read, since they are copied from the state it
      // leaves.
      prj.DoValidate(prj.App);
      prj.DoStarterValidations(prj.App, prj.Prj);
      prj.ProjectInfoUi?.SetNewLicenseContext();
      // HasErrors and HasWarnings are taken from the application here, while ErrorMsg below
      // depends on the project's own HasErrors.
      HasErrors = prj.App.HasErrors();
      HasWarnings = prj.App.HasWarnings();
      ErrorMsg = prj.ErrorObject == null || !prj.HasErrors ? "" : prj.ErrorObject.Error;
      WarningMsg = prj.App.GetError() == null || !prj.App.HasWarnings() ? "" : prj.App.GetError().Error;
      }

    /// <summary>
    /// Persists a changed setting chosen by property name; only "Lang" and "SelectedStartKey" have
    /// an effect, and other names do nothing.
    /// </summary>
    protected override void ChangeSetting<O>(string propertyName, O oldValue)
      {
      if (Prj == null)
        {
        return;
        }

      GTCreoProject prj;
      Prj.TryGetTarget(out prj);

      if (prj == null)
        {
        return;
        }

      if (propertyName == "Lang")
        {
        Array values = Enum.GetValues(typeof(GTCreoLangId));

        // The loop matches the current Lang against the defined enum values, so TxtLangId is
        // written only when Lang is a defined value; value 2 becomes "2".
        foreach (int val in values.Cast<int>().Where(val => val == (int)Lang))
          {
          prj.Prj.TxtLangId = val.ToString();
          }
        }
      else if (propertyName == "SelectedStartKey")
        {
        // The start key is saved by KeyId under the project's IntProjectId, whereas the Lang
        // setter saves under prj.Id.
        GTGlobals.UserCustomization.AddUserCustomization(prj.Prj.IntProjectId, "txtProeKey", SelectedStartKey.KeyId.ToString());
        }
      }

    protected virtual void Dispose(bool disposing)
      {
      // Only managed cleanup: the licence view model is disposed when disposing is true, and
      // nothing is released for false.
      if (disposing) LicenseViewModel?.Dispose();

      }

    /// <summary>
    /// After a backup, offers to delete the original; done runs whatever the answer.
    /// </summary>
    private static void AskDeleteUserUi(string userCui, Action done)
      {
      Messenger.Default.Send(new GTAskUserMessage("Dialog_Delete_User_Ui", "Dialog_Delete_User_Ui_Ask",
                                                  null, userCui, MessageDialogStyle.AffirmativeAndNegative,
                                                  ret =>
                                                    {
                                                    // On Affirmative the original file is deleted,
                                                    // leaving only the ".old" backup.
                                                    if (ret == MessageDialogResult.Affirmative)
                                                      File.Delete(userCui);
                                                    done();
                                                    }, GTAskUserMessage.YesNoDialogSettings));
      }

    /// <summary>
    /// Counterpart for restore: on Affirmative it deletes the ".old" backup, and it calls done once
    /// the dialog is answered, whatever the answer.
    /// </summary>
    private static void AskDeleteUserUiBackup(string userCui, Action done)
      {
      Messenger.Default.Send(new GTAskUserMessage("Dialog_Delete_User_Ui_Bak", "Dialog_Delete_User_Ui_Bak_Ask",
                                                  null, userCui, MessageDialogStyle.AffirmativeAndNegative,
                                                  ret =>
                                                    {
                                                    if (ret == MessageDialogResult.Affirmative)
                                                      File.Delete(userCui + ".old");
                                                    done();
                                                    }, GTAskUserMessage.YesNoDialogSettings));
      }

    /// <summary>
    /// AddGlobal and the other Add helpers each append the CproEntry lists of their layers (two
    /// each, four in AddSups) to the shared list, and add nothing when the project has been
    /// collected.
    /// </summary>
    private void AddGlobal(List<GTPtcConfigOption> list)
      {
      GTCreoProject prj;
      Prj.TryGetTarget(out prj);

      if (prj == null)
        {
        return;
        }

      foreach (GTCproInfo info in prj.App.GetCproViewModel(GTConfigProType.Global))
        {
        list.AddRange(info.CproEntry);
        }

      foreach (GTCproInfo info in prj.App.GetCproViewModel(GTConfigProType.Searchmode))
        {
        list.AddRange(info.CproEntry);
        }
      }

    private void AddProject(List<GTPtcConfigOption> list)
      {
      GTCreoProject prj;
      Prj.TryGetTarget(out prj);

      if (prj == null)
        {
        return;
        }

      foreach (GTCproInfo info in prj.App.GetCproViewModel(GTConfigProType.Project))
        {
        list.AddRange(info.CproEntry);
        }

      foreach (GTCproInfo info in prj.App.GetCproViewModel(GTConfigProType.ProjectSearchmode))
        {
        list.AddRange(info.CproEntry);
        }
      }

    private void AddSups(List<GTPtcConfigOption> list)
      {
      GTCreoProject prj;
      Prj.TryGetTarget(out prj);

      if (prj == null)
        {
        return;
        }

      foreach (GTCproInfo info in prj.App.GetCproViewModel(GTConfigProType.ProjectSearchmodeSup))
        {
        list.AddRange(info.CproEntry);
        }

      foreach (GTCproInfo info in prj.App.GetCproViewModel(GTConfigProType.ProjectSup))
        {
        list.AddRange(info.CproEntry);
        }

      foreach (GTCproInfo info in prj.App.GetCproViewModel(GTConfigProType.SearchmodeSup))
        {
        list.AddRange(info.CproEntry);
        }

      foreach (GTCproInfo info in prj.App.GetCproViewModel(GTConfigProType.GlobalSup))
        {
        list.AddRange(info.CproEntry);
        }
      }

    private void AddUnit(List<GTPtcConfigOption> list)
      {
      GTCreoProject prj;
      Prj.TryGetTarget(out prj);

      if (prj == null)
        {
        return;
        }

      foreach (GTCproInfo info in prj.App.GetCproViewModel(GTConfigProType.Unit))
        {
        list.AddRange(info.CproEntry);
        }

      foreach (GTCproInfo info in prj.App.GetCproViewModel(GTConfigProType.UnitSearchmode))
        {
        list.AddRange(info.CproEntry);
        }
      }

    private void AddUser(List<GTPtcConfigOption> list)
      {
      GTCreoProject prj;
      Prj.TryGetTarget(out prj);

      if (prj == null)
        {
        return;
        }

      foreach (GTCproInfo info in prj.App.GetCproViewModel(GTConfigProType.UserFolder))
        {
        list.AddRange(info.CproEntry);
        }

      foreach (GTCproInfo info in prj.App.GetCproViewModel(GTConfigProType.UserSearchmode))
        {
        list.AddRange(info.CproEntry);
        }
      }

    private void CalcShowErrorFlag()
      {
      HasShowErrorFlag = HasErrors || HasWarnings;
      }

    /// <summary>
    /// Takes the first line whose trimmed text starts with NAME, in any case, and uses the rest as
    /// the toolkit name. "  name  my_tk" trims to "name  my_tk", drops four characters and trims
    /// again to "my_tk". Any failure, such as a missing or unreadable file or no NAME line (where
    /// First throws), adds a placeholder name containing the file path instead.
    /// </summary>
    private static void ExtractNames(GTToolkitEntryViewModel path, ICollection<GTToolKitViewModel> collection)
      {
      try
        {
        string[] fileData = File.ReadAllLines(path.ProtkDat);
        string name = fileData.First(x => x.Trim().StartsWith("NAME", StringComparison.OrdinalIgnoreCase));
        string toolkitName = name.Trim()
                                 .Substring(4)
                                 .Trim();

        // An entry is added only if no existing one has the same config path and toolkit name,
        // both compared ignoring case, so repeated calls do not duplicate entries.
        if (!collection.Any(x => string.Equals(x.ConfigProFile, path.ConfigProPath, StringComparison.OrdinalIgnoreCase) && string.Equals(x.ToolkitName, toolkitName, StringComparison.OrdinalIgnoreCase)))
          {
          collection.Add(new GTToolKitViewModel(path.ConfigProPath, toolkitName, true));
          }
        }
      catch
        {
        string name = "Protk.dat not found " + path.ProtkDat;

        // The placeholder uses the same duplicate check, so a missing file is listed once per
        // config path.
        if (!collection.Any(x => string.Equals(x.ConfigProFile, path.ConfigProPath, StringComparison.OrdinalIgnoreCase) && string.Equals(x.ToolkitName, name, StringComparison.OrdinalIgnoreCase)))
          {
          collection.Add(new GTToolKitViewModel(path.ConfigProPath, name, true));
          }
        }
      }
    }
  }
