/*
 * Collects sync results sent through the default messenger into error, warning and success lists
 * that a view can bind to. Each incoming result first passes several path and exception filters.
 * It is then added under a static lock, and the matching tooltip text is rebuilt from the list it
 * joined. A clear message empties every list and resets all three tooltips. When sync finishes, if
 * the system environment asks for it, the three counts are written to a per-machine log file on
 * the main sync server.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using Shared;
using Shared.DB.DTO;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;
using Shared.Sync.Result;
using Shared.Util;
using Shared.ViewModel;

namespace GARDENOR.Sync;

public class GTSyncResultHolder : GTBindableBaseNoValidation
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Static, so one lock covers every instance; it serialises list adds and tooltip rebuilds in
    /// AddSyncError.
    /// </summary>
    private static readonly object Sync = new();

    private ObservableCollection<GTSyncError> _errorList;

    private ObservableCollection<GTSyncSuccess> _successList;
    private string _successToolTip;
    private string _toolTip;


    private ObservableCollection<GTSyncWarning> _warningList;
    private string _warningToolTip;


    public ObservableCollection<GTSyncError> ErrorList
    {
        get => _errorList;
        set => SetProperty(ref _errorList, value);
    }

    public ObservableCollection<GTSyncSuccess> SuccessList
    {
        get => _successList;
        set => SetProperty(ref _successList, value);
    }

    public string SuccessToolTip
    {
        get => _successToolTip;
        set => SetProperty(ref _successToolTip, value);
    }

    public string ToolTip
    {
        get => _toolTip;
        set => SetProperty(ref _toolTip, value);
    }

    public ObservableCollection<GTSyncWarning> WarningList
    {
        get => _warningList;
        set => SetProperty(ref _warningList, value);
    }

    public string WarningToolTip
    {
        get => _warningToolTip;
        set => SetProperty(ref _warningToolTip, value);
    }

    /// <summary>
    /// Each instance registers itself as recipient for three message types, so each one receives
    /// every result, clear and finished message sent on the default messenger.
    /// </summary>
    public GTSyncResultHolder()
    {
        Messenger.Default.Register<GTAddSyncResultMessage>(this, AddSyncError);
        Messenger.Default.Register<GTSyncErrorClearMessage>(this, Clear);
        Messenger.Default.Register<GTSyncFinishedMessage>(this, SendReportToServer);
        ErrorList = new ObservableCollection<GTSyncError>();
        WarningList = new ObservableCollection<GTSyncWarning>();
        SuccessList = new ObservableCollection<GTSyncSuccess>();
    }

    private void AddSyncError(GTAddSyncResultMessage obj)
    {
        // Results with no syncer name are dropped before any path checks.
        if (obj.Result.SyncerName.IsEmpty()) return;
        // Drops results whose path is empty, ends in either of the two listed DLL names, or ends
        // in ".~tmp"; for example, a path ending "\\Interop.dll" is ignored.
        if (!(!obj.Result.Path.IsEmpty() && !obj.Result.Path.EndsWith("Interop.dll") &&
              !obj.Result.Path.EndsWith("gt_user_x86e_win64.dll")) ||
            obj.Result.Path.EndsWith(".~tmp")) return;
        // Also drops paths under "_Images\\" followed by the current app system, paths containing
        // "<user>\\<user>" built from the current user name, and any result carrying a
        // NullReferenceException.
        if (obj.Result.Path.Contains("_Images\\" + GTAppUtil.GetAppSystem()) ||
            obj.Result.Path.Contains(Environment.UserName + "\\" + Environment.UserName)) return;
        if (obj.Result.E is NullReferenceException) return;
        lock (Sync)
        {
            // Error and warning are matched by type first; any other result falls to the default
            // branch and goes to the success list.
            switch (obj.Result)
            {
                case GTSyncError e:
                    Logger.Debug("Adding sync error {0}", obj.Result);
                    ErrorList.Add(e);
                    CreateErrorToolTip();
                    break;
                case GTSyncWarning s:
                    Logger.Debug("Adding sync warning {0}", obj.Result);
                    WarningList.Add(s);
                    CreateWarningToolTip();
                    break;
                default:
                    Logger.Debug("Adding sync warning {0}", obj.Result);
                    SuccessList.Add(obj.Result as GTSyncSuccess);
                    CreateSuccessToolTip();
                    break;
            }
        }
    }

    /// <summary>
    /// Synchronized makes concurrent Clear calls on the same instance run one after another.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    private void Clear(GTSyncErrorClearMessage obj)
    {
        ErrorList.Clear();
        WarningList.Clear();
        SuccessList.Clear();
        // Rebuilding after clearing sets the success tooltip to the translated
        // "No_Files_To_Transfer" text and the other two to empty strings.
        CreateSuccessToolTip();
        CreateErrorToolTip();
        CreateWarningToolTip();
    }

    /// <summary>
    /// At most four entries are listed, followed by a count line. With "gardenor:debug", each line
    /// also names its syncer.
    /// </summary>
    private void CreateErrorToolTip()
    {
        var sb = new StringBuilder();
        // Starts at 1 so that the check for 5 is reached on the fifth entry; only the first four
        // entries get their own line.
        var limit = 1;
        foreach (var e in ErrorList)
        {
            if (limit == 5)
            {
                sb.Append($"and {ErrorList.Count - limit} more...");
                break;
            }

            sb.Append(e.Path).Append(" --- ").Append(e.E.Message);
            if (GTGlobals.CmdArgs.ContainsKey("gardenor:debug")) sb.Append(" --- ").Append(e.SyncerName);
            sb.Append("\n");
            limit++;
        }

        // TrimEnd removes the final newline; an empty list gives an empty tooltip.
        ToolTip = sb.ToString().TrimEnd();
    }

    private void CreateSuccessToolTip()
    {
        if (SuccessList.Count == 0)
        {
            SuccessToolTip = GTLangUtil.GetTranslation("No_Files_To_Transfer");
        }
        else
        {
            // Sums FileSize over every success; GetSizeWithUnit formats the total for display.
            var size = SuccessList.Sum(success => success.FileSize);
            SuccessToolTip = $"Transferred {SuccessList.Count} files. Size: {GTSyncFileUtil.GetSizeWithUnit(size)}";
        }
    }

    /// <summary>
    /// Builds the warning tooltip the same way as the error tooltip: four lines at most, then a
    /// count line.
    /// </summary>
    private void CreateWarningToolTip()
    {
        var sb = new StringBuilder();
        var limit = 1;
        foreach (var e in WarningList)
        {
            if (limit == 5)
            {
                sb.Append($"and {WarningList.Count - limit} more...");
                break;
            }

            sb.Append(e.Path).Append(" --- ").Append(e.E.Message);
            if (GTGlobals.CmdArgs.ContainsKey("gardenor:debug")) sb.Append(" --- ").Append(e.SyncerName);
            sb.Append("\n");
            limit++;
        }

        WarningToolTip = sb.ToString().TrimEnd();
    }

    private void SendReportToServer(GTSyncFinishedMessage obj)
    {
        // Returns without writing anything unless SendResult is Yes.
        if (GTGlobals.SystemEnv.SendResult != GTYesNo.Yes) return;
        try
        {
            // The target folder is <TxtPath of the first server that is main or has IntId 1>\<app
            // system>\serveronly\_SyncResults. If no server matches, First throws and the catch
            // below handles it.
            var threadInfoFile = Path.Combine(
                GTGlobals.GetSyncServer.First(x => x.IsMain || x.IntId == 1).TxtPath, GTAppUtil.GetAppSystem(),
                "serveronly", "_SyncResults");
            Directory.CreateDirectory(threadInfoFile);
            // The file is named after the machine, so each client writes its own log; WriteAllText
            // replaces the previous report each time.
            var systemInfoPath = Path.Combine(threadInfoFile, $"{Environment.MachineName}.log");
            var statsString = new StringBuilder(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")).Append("\n")
                .Append("Transferred: ").Append(SuccessList.Count).Append("\n");
            statsString.Append("Warnings: ").Append(WarningList.Count).Append("\n");
            statsString.Append("Error: ").Append(ErrorList.Count).Append("\n");
            File.WriteAllText(systemInfoPath, statsString.ToString());
        }
        catch
        {
            Logger.Debug("No write access to Mainserver");
        }
    }
}
