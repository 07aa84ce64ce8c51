/*
 * Prepares and launches an external program through a generated Windows batch file, and runs
 * site-specific batch hooks around it. OnValidate creates one licensed process object that the
 * rest of the class shares. SetSutEnvVariables and SetEnvironmentVariable fill its environment,
 * and ResolveSetting expands %NAME% placeholders against that environment. RunCommands borrows the
 * same process to run prestart hooks through cmd.exe, and OnDo finally starts it. WriteBatchFile
 * builds a start script whose for-loops call hook batches from the global project, unit, project
 * and user folders, matched by plain prefix and by user, user group, computer and computer group
 * names. Configure must run before OnValidate, because the folder and file it stores are read
 * there and in OnDo.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.Const;
using GARDENOR.Shared.Const.Translate;
using GARDENOR.Shared.DApp.Generic.ConfigTasks;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Util;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Extensions;
using Shared.License;
using Shared.Messages;
using Shared.Util;

namespace GARDENOR.Shared.DApp.Generic
{
    /// <summary>
    /// Owns one licensed process for its lifetime. Dispose closes it, so it assumes OnValidate has
    /// already created that process.
    /// </summary>
    public abstract class GTGenericProcessTask<A, P, S, M, Lc, Ac> : GTGenericTask<A, P, S, M, Lc, Ac> , IDisposable
        where A : IGTApp<P, S, M, Lc, Ac> where P : IGTProjectConfiguration where S : GTSystemConfiguration where M : GTAppViewModel where Lc : GTAbstractLicenseContext where Ac : GTAbstractActivatorContext
    {
        protected const string logConfigDir = "\"%HOMEDRIVE%%HOMEPATH%\\ANALYSEWF\"";

        /// <summary>
        /// Kept quoted and written with %HOMEDRIVE%%HOMEPATH%. Those tokens skip ordinary expansion
        /// in ResolveSetting, so the path resolves against the child process's environment,
        /// including any home override set by ChangeHomeVariables.
        /// </summary>
        protected const string logConfigFile = "\"%HOMEDRIVE%%HOMEPATH%\\ANALYSEWF\\logger.cfg.debug\"";
        /// <summary>
        /// Maps a variable name to its legacy name. SetEnvironmentVariable writes the value under
        /// both names when a legacy name exists.
        /// </summary>
        private readonly GTEnvTranslator _translator = new GTEnvTranslator();
        /// <summary>
        /// Set by Configure. The folder becomes the working directory, and the file is called from
        /// the start batch in OnDo.
        /// </summary>
        private string _executionDir;
        private string _executionFile;
        
        protected readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// When set, ScanForFiles also looks for hook files with a CG_&lt;name&gt;_ prefix; null
        /// skips that scan. UserGroupName works the same way with UG_.
        /// </summary>
        protected string ComputerGroupName;
        /// <summary>
        /// Created in OnValidate and reused for environment setup, hook batches and the final
        /// start, so everything set on its StartInfo reaches each of them.
        /// </summary>
        protected GTLicensedProcess<Lc> Process;
        protected string UserGroupName;


        /// <summary>
        /// Adds the stop hooks, which are written after the program line, in the same folder order
        /// as the start hooks. Nothing is written when they are disabled.
        /// </summary>
        private static void AppendStopBatches(bool enableStopBatches, string logFile, string batchLogfile, string projectFolder, string globalProjectFolder, IEnumerable<string> unitFolders, string userFolder, string workingDir, TextWriter textWriter)
        {

            if (!enableStopBatches) return;
            
            AppendBatches(workingDir, logFile, batchLogfile, projectFolder, globalProjectFolder, unitFolders, userFolder, textWriter, "stop");
        }

        /// <summary>
        /// Writes the hook section for one phase, where type is the file name prefix, such as
        /// start, stop or logger.cfg. Folder order decides run order: global project, each unit,
        /// project, then user, so a later folder's batches run after an earlier one's.
        /// </summary>
        protected static void AppendBatches(string workingDir, string logFile, string batchLogfile, string projectFolder, string globalProjectFolder, IEnumerable<string> unitFolders, string userFolder, TextWriter textWriter, string type)
        {
            // Resets the current directory first, since a hook called earlier in the same cmd
            // session may have changed it.
            textWriter.WriteLine("cd /D \"" + workingDir + "\"");
            textWriter.WriteLine("echo #######################################################>> \"" + logFile + "\"");
            textWriter.WriteLine("echo " + type + "-Batches >> \"" + logFile + "\"");
            
            WriteBatchFilesForFolder(textWriter, logFile, batchLogfile, type, globalProjectFolder);

            foreach (var unitFolder in unitFolders)
                WriteBatchFilesForFolder(textWriter, logFile, batchLogfile, type, unitFolder);

            WriteBatchFilesForFolder(textWriter, logFile, batchLogfile, type, projectFolder);
            
            // The user folder is optional, and an empty path adds no loops.
            if (!userFolder.IsEmpty())
                WriteBatchFilesForFolder(textWriter, logFile, batchLogfile, type, userFolder);
        }


        /// <summary>
        /// Acts only when the gardenor:home command line argument is present. Example: a user home
        /// of D:\Users\demo gives HOMEDRIVE D: and HOMEPATH \Users\demo, while a bare D: gives
        /// HOMEPATH \.
        /// </summary>
        protected void ChangeHomeVariables(ConcurrentBag<string> logMessages)
        {
            if(!GTAbstractGlobals.CmdArgs.ContainsKey("gardenor:home")) return;

            SetEnvironmentVariable("HOME", GTAppUtil.GetUserHome(), logMessages);
            SetEnvironmentVariable("HOMEDRIVE", GTAppUtil.GetUserHome().Substring(0, 2), logMessages);
            SetEnvironmentVariable("HOMEPATH", GTAppUtil.GetUserHome().Length > 2 ? GTAppUtil.GetUserHome().Substring(2) : "\\", logMessages);
        }

        /// <summary>
        /// Acts only when gardenor:temp is given. Its value becomes both TEMP and TMP for the child
        /// process, not for this process.
        /// </summary>
        protected void ChangeTempDir(ConcurrentBag<string> logMessages)
        {
            if(!GTAbstractGlobals.CmdArgs.ContainsKey("gardenor:temp")) return;

            SetEnvironmentVariable("TEMP", GTAbstractGlobals.CmdArgs.GetCmdArg("gardenor:temp"), logMessages);
            SetEnvironmentVariable("TMP", GTAbstractGlobals.CmdArgs.GetCmdArg("gardenor:temp"), logMessages);
        }


        /// <summary>
        /// Closing releases the process resources. This needs Process to exist, which it does only
        /// after OnValidate.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing) Process.Close();
        }


        /// <summary>
        /// Runs prestart hooks one after another before the main program: standard folder, units,
        /// project, then user. Unlike the start batch loops, this list begins with the standard
        /// folder rather than the global project folder.
        /// </summary>
        protected void DoPreStartBatches(string projectDir, bool searchmode)
        {
            IEnumerable<string> standardStartFiles;
            List<string> unitStartFiles;
            IEnumerable<string> userStartFiles;
            IEnumerable<string> projectStartFiles;
            SearchBatchesFiles(projectDir, searchmode, "prestart_", "Prestart_", out standardStartFiles, out unitStartFiles,
                out userStartFiles, out projectStartFiles);

            Logger.Info("------------");
            Logger.Info("Starting prestart_ batches");
            
            RunCommands(standardStartFiles);
            RunCommands(unitStartFiles);
            RunCommands(projectStartFiles);
            RunCommands(userStartFiles);

            Logger.Info("Finished prestart_ batches");
        }

        /// <summary>
        /// Only hands out a new random batch file path; the file itself is written by a caller
        /// afterwards.
        /// </summary>
        protected string GetTempFile()
        {
            var tempFile = GTAppUtil.GetRandomBatchFile();

            return tempFile;
        }

        /// <summary>
        /// Runs just before OnDo. It sets the working directory to the folder given to Configure
        /// exactly as stored, without ResolveSetting.
        /// </summary>
        protected virtual void OnBeforeDo()
        {
            Process.StartInfo.WorkingDirectory = _executionDir;
        }

        /// <summary>
        /// Completes the start batch, starts the process through the licensed wrapper, then
        /// announces the new process id. The delete flag is passed on unchanged.
        /// </summary>
        protected virtual void OnDo(GTStartBehavior<Lc> behavior, GTAbstractLicenseContext starterContext, bool delete = true)
        {
            // The file is opened to append, so these lines follow whatever batch content was
            // written earlier. Code page 65001 lets the batch read the UTF-8 paths written here.
            using (TextWriter writer = new StreamWriter(behavior.StartBatchFile, true, new UTF8Encoding(false), 65536))
            {
                writer.WriteLine("@echo off");
                writer.WriteLine("CHCP 65001");
                writer.WriteLine("cd /D \"" + _executionDir + "\"");
                writer.WriteLine("call \"" + _executionFile + "\" " + Process.StartInfo.Arguments);
            }

            // Called only after the using block has closed the writer, so the appended lines are
            // flushed to disk before the batch can run.
            Process.Start(behavior, starterContext, delete);

            Messenger.Default.Send(new GTProjectStartMessage(behavior.Pid));
        }

        /// <summary>
        /// Derived tasks fill Process and its environment here. It runs right after OnValidate
        /// creates Process.
        /// </summary>
        protected abstract void OnDoValidate(IGTBasicProject<P, S, Lc> prj, A app);


        /// <summary>
        /// With a log bag, the line is collected for later output, and a ConcurrentBag can be
        /// filled from several threads. Without one, the line is logged at once. Only the child
        /// process's environment changes, never this process's.
        /// </summary>
        protected void SetEnvironmentVariable(string name, string value, ConcurrentBag<string> logMessages = null)
        {
            if (logMessages != null)
                logMessages.Add("\tSet " + name + " " + value);
            else
                Logger.Info("Set {0} {1}", name, value);
            
            // The indexer set adds or replaces the entry, so repeated calls for one name keep the
            // last value.
            Process.StartInfo.EnvironmentVariables[name] = value;

            // An empty result means the name has no legacy alias, so only one entry is written.
            var legacyName = _translator.GetOldName(name);
            if (!legacyName.IsEmpty())
                Process.StartInfo.EnvironmentVariables[legacyName] = value;
        }

        /// <summary>
        /// Fills the child environment with unit, group, path, version and license values. Order
        /// matters: the root dir is decided first, and HOME and TEMP overrides are applied before
        /// the later ResolveSetting calls. The project texts are resolved last, so their
        /// placeholders can name any variable set above.
        /// </summary>
        protected void SetSutEnvVariables(IGTGenericProject prj, S sys, IGTBaseApp app, ConcurrentBag<string> logMessages)
        {
            string rootDir;

            if (GTGlobals.UseUnits())
            {
                // The last unit in CurrentUnits counts as the active one. GARDENOR_UNIT_NAME becomes
                // null here when CurrentUnits is null.
                SetEnvironmentVariable("GARDENOR_UNIT_NAME", GTAbstractGlobals.CurrentUnits?.Last()?.Unit?.TxtUnitName, logMessages);

                // The per-unit variables need the list itself. Without it, only the generic unit
                // values below are set.
                if (GTAbstractGlobals.CurrentUnits != null)
                {
                    foreach (var unit in GTAbstractGlobals.CurrentUnits)
                    {
                        // Per-unit variables embed the unit name. Example: a unit named BASE with
                        // config path base_v2 gives GARDENOR_UNIT_BASE_DIR = <units
                        // folder>\base_v2 and GARDENOR_UNIT_BASE_DIR_NAME = base_v2.
                        SetEnvironmentVariable("GARDENOR_UNIT_" + unit.Unit.TxtUnitName + "_DIR", Path.Combine(GTAppUtil.GetUnitsFolder(), unit.Unit.TxtConfigPath), logMessages);
                        SetEnvironmentVariable("GARDENOR_UNIT_" + unit.Unit.TxtUnitName + "_DIR_NAME", unit.Unit.TxtConfigPath, logMessages);
                        SetEnvironmentVariable("GARDENOR_UNIT_" + unit.Unit.TxtUnitName + "_DIR_ESCAPED", app.ResolveSetting(Path.Combine(GTAppUtil.GetUnitsFolder(), unit.Unit.TxtConfigPath)), logMessages);
                    }
                }

                // The generic unit folder values come from the last entry returned by
                // GetCurrentUnitFolders.
                SetEnvironmentVariable("GARDENOR_UNIT_DIR", GTAppUtil.GetCurrentUnitFolders().Last(), logMessages);
                SetEnvironmentVariable("GARDENOR_UNIT_DIR_NAME", Path.GetFileName(GTAppUtil.GetCurrentUnitFolders().Last()), logMessages);
                SetEnvironmentVariable("GARDENOR_UNIT_DIR_ESCAPED", app.ResolveSetting(GTAppUtil.GetCurrentUnitFolders().Last()), logMessages);
                // Names are joined with dots in CurrentUnits order. Example: units BASE then PROJ
                // give BASE.PROJ; with no current units, the result is an empty string.
                SetEnvironmentVariable("GARDENOR_UNIT_USED", string.Join(@".", GTAbstractGlobals.CurrentUnits?.Select(x => x.Unit.TxtUnitName) ?? new[] {""}), logMessages);
                SetEnvironmentVariable("GARDENOR_UNIT_TAGS", string.Join(@".", GTAbstractGlobals.CurrentUnits?.Select(x => x.Unit.TxtConfigPath) ?? new[] {""}), logMessages);
            }
            else
            {
                // Without units, the names are still set, to empty strings, so the child does not
                // keep values copied from this process's own environment.
                SetEnvironmentVariable("GARDENOR_UNIT_NAME", string.Empty, logMessages);
                SetEnvironmentVariable("GARDENOR_UNIT_DIR", string.Empty, logMessages);
                SetEnvironmentVariable("GARDENOR_UNIT_DIR_NAME", string.Empty, logMessages);
                SetEnvironmentVariable("GARDENOR_UNIT_DIR_ESCAPED", string.Empty, logMessages);
                SetEnvironmentVariable("GARDENOR_UNIT_USED", string.Empty, logMessages);
                SetEnvironmentVariable("GARDENOR_UNIT_TAGS", string.Empty, logMessages);
            }

            // These group names appear in hook file patterns such as
            // cg_%GARDENOR_COMPUTER_GROUP%_start*.bat, and special characters are stripped from
            // them. When there is no group, the value is an empty string.
            SetEnvironmentVariable("GARDENOR_COMPUTER_GROUP", GTDataBase.GetInstance().GetComputerGroupForCurrentMachine()?.TxtComputerGroupName.RemoveSpecialCharacters() ?? string.Empty, logMessages);
            SetEnvironmentVariable("GARDENOR_USER_GROUP", GTDataBase.GetInstance().GetUserGroupForCurrentUser()?.TxtUserGroupName.RemoveSpecialCharacters() ?? string.Empty, logMessages);

            // Uses the sync destination when syncing is enabled and a destination is configured;
            // otherwise it uses the normal root dir. See DecideRootDir.
            rootDir = DecideRootDir(sys.SyncDestinationResolved);
            // HOMEDRV is set from the user home even when the gardenor:home override below is not
            // given.
            SetEnvironmentVariable("HOMEDRV", GTAppUtil.GetUserHome(), logMessages);
            ChangeHomeVariables(logMessages);
            ChangeTempDir(logMessages);
           
            try
            {
                // The version is the file version of the assembly that holds GTGlobals. Any
                // failure reading it gives N/A instead of stopping the setup.
                var assembly = typeof (GTGlobals).Assembly;
                var fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
                var version = fileVersionInfo.FileVersion;

                SetEnvironmentVariable("GARDENOR_VERSION", version, logMessages);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                SetEnvironmentVariable("GARDENOR_VERSION", "N/A", logMessages);
            }
            

            SetEnvironmentVariable("GARDENOR_DATA_LIB", GTAppUtil.GetDataLib(), logMessages);
            SetEnvironmentVariable("GARDENOR_SYNC_MODE", GTSnycModeUtil.GetSyncMode(), logMessages);
            SetEnvironmentVariable("GARDENOR_SYNC_LAST", GTGlobals.GardenorConfig.GetLastSync()?.Value ?? "", logMessages);
            // GARDENOR_ROOT_DIR and GARDENOR_CFG_LW receive the same value.
            SetEnvironmentVariable("GARDENOR_ROOT_DIR", rootDir, logMessages);
            SetEnvironmentVariable("GARDENOR_SERVER_DIR", DecideServerRootDir(), logMessages);
            SetEnvironmentVariable("GARDENOR_MAIN_SERVER_DIR", DecideMainServerRootDir(), logMessages);
            // The serveronly folder sits under the main server dir, whether that dir came from a
            // sync server or from the local root.
            SetEnvironmentVariable("GARDENOR_SERVERONLY_DIR", Path.Combine(DecideMainServerRootDir(), "serveronly"), logMessages);
            SetEnvironmentVariable("GARDENOR_CFG_LW", rootDir, logMessages);
            SetEnvironmentVariable("GARDENOR_ENV_NAME", GTAppUtil.GetAppSystem(), logMessages);
            SetEnvironmentVariable("GARDENOR_USER_CONFIG_DIR", sys.UserConfigDir, logMessages);
            SetEnvironmentVariable("GT_LIC_SERVER", GTGlobals.LicenseManager.LicServer, logMessages);
            // The _ESCAPED variants pass the same paths through app.ResolveSetting, which is the
            // app's resolver, not this class's ResolveSetting.
            SetEnvironmentVariable("GARDENOR_SERVERONLY_DIR_ESCAPED", app.ResolveSetting(Path.Combine(DecideMainServerRootDir(), "serveronly")), logMessages);
            SetEnvironmentVariable("GARDENOR_ROOT_DIR_ESCAPED", app.ResolveSetting(rootDir), logMessages);
            SetEnvironmentVariable("GARDENOR_SERVER_DIR_ESCAPED", app.ResolveSetting(DecideServerRootDir()), logMessages);
            SetEnvironmentVariable("GARDENOR_MAIN_SERVER_DIR_ESCAPED", app.ResolveSetting(DecideMainServerRootDir()), logMessages);
            SetEnvironmentVariable("GARDENOR_USER_CONFIG_DIR_ESCAPED", app.ResolveSetting(sys.UserConfigDir), logMessages);

            // Resolved in place after every variable above is set. Example: a display name of
            // %GARDENOR_ENV_NAME% Demo with an env name of PROD becomes PROD Demo through the
            // lookup loop in ResolveSetting.
            prj.Description = ResolveSetting(prj.Description);
            prj.DisplayName = ResolveSetting(prj.DisplayName);
        }

        /// <summary>
        /// Writes a new start batch to tempFile. Inside, the order is: console setup, a copy of the
        /// environment in worker mode, start hooks, an optional debug logger section, echo lines,
        /// then the education line, the program itself and the stop hooks.
        /// </summary>
        protected void WriteBatchFile(bool enableStopBatches, string workingDir, string tempFile, string executable, string logFile, string projectFolder, string globalProjectFolder, IEnumerable<string> unitFolders, string userFolder, string educationLine)
        {
            // The shared batch log collects hook output. Deleting it first means it holds only
            // output from this run.
            var batchLogfile = Path.Combine(GTAppUtil.GetTempFolder(), "batchLogFile.log");
            if (File.Exists(batchLogfile))
                File.Delete(batchLogfile);

            // Backslashes are doubled in both log paths before those paths go into the echo and
            // call redirections below.
            batchLogfile = batchLogfile.Replace(@"\", @"\\");
            logFile = logFile.Replace(@"\", @"\\");
            
            // Opened with append set to false, so any existing content in tempFile is replaced.
            using (TextWriter writer = new StreamWriter(tempFile, false, Encoding.UTF8, 65536))
            {
                writer.WriteLine("@echo off");
                writer.WriteLine("CHCP 65001");

                // In worker mode, the whole child environment is written out as set commands, so
                // the values are part of the batch text itself.
                if (GTGlobals.AppStatus.Contains(GTAppStates.Worker))
                {
                    foreach (var env in Process.StartInfo.Environment)
                    {
                        writer.WriteLine("set " + env.Key + "=" + env.Value);
                    }
                }

                AppendBatches(workingDir, logFile, batchLogfile, projectFolder, globalProjectFolder, unitFolders, userFolder, writer, "start");

                if (GTGlobals.AppStatus.Contains(GTAppStates.CreoDebug))
                    AppendLoggerDebugBatches(workingDir, logFile, batchLogfile, projectFolder, globalProjectFolder, unitFolders, userFolder, writer, "logger.cfg");

                
                writer.WriteLine("cd /D \"" + workingDir + "\"");
                writer.WriteLine("echo Start Creo >> \"" + logFile + "\"");
                writer.WriteLine("echo \"" + executable + "\" >> \"" + logFile + "\"");

                // In worker mode, the script ends here: the education line, the program line and
                // the stop hooks are not written. Returning inside the using block still closes
                // the file.
                if (GTGlobals.AppStatus.Contains(GTAppStates.Worker))
                    return;

                if (GTGlobals.AppStatus.Contains(GTAppStates.Education))
                    writer.WriteLine(educationLine);

                // The stop hooks follow this line, so cmd reaches them only after this line's
                // command returns.
                writer.WriteLine(executable);

                AppendStopBatches(enableStopBatches, logFile, batchLogfile, projectFolder, globalProjectFolder, unitFolders, userFolder, workingDir, writer);
            }
        }

        /// <summary>
        /// Adds the Creo debug logging setup. When any folder has logger.cfg*.bat hooks, those are
        /// called; otherwise fixed setting lines are written in their place. In both cases, a debug
        /// logger config is then copied into the ANALYSEWF folder under the user's home.
        /// </summary>
        private void AppendLoggerDebugBatches(string workingDir, string logFile, string batchLogfile, string projectFolder, string globalProjectFolder, IEnumerable<string> unitFolders, string userFolder, TextWriter textWriter, string loggerCfg)
        {
            if (FindLoggerBatch(projectFolder, globalProjectFolder, unitFolders, userFolder, loggerCfg))
            {
                AppendBatches(workingDir, logFile, batchLogfile, projectFolder, globalProjectFolder, unitFolders, userFolder, textWriter, loggerCfg);
            }
            else
            {
                textWriter.WriteLine("echo #######################################################>> \"" + logFile + "\"");
                textWriter.WriteLine("echo generate debug.logger.cfg >> \"" + logFile + "\"");

                textWriter.WriteLine("BROWSER_IPC_LOG_ACTIVATE = t");
                textWriter.WriteLine("BSC_LOG_ACTIVATE = t");
                textWriter.WriteLine("PTC_BROWSER_LOG_ACTIVATE = t");
                textWriter.WriteLine("PTC_BR_LOG_ACTIVATE = t");
                textWriter.WriteLine("PTC_JS_COMMAND_LOG = t");
                textWriter.WriteLine("PTC_LOG_ACTIVATE = t");
                textWriter.WriteLine("PTC_WGM_STDFILES = t");
                textWriter.WriteLine("UWGM_PRINT_XML_FILES = yes");
            }

            // The default config is written to the temp folder only when it is missing, so an
            // existing file keeps its current content.
            var targetConfig = Path.Combine(GTAppUtil.GetTempFolder(), "logger.cfg.debug");
            if (!File.Exists(targetConfig))
                WriteDefaultConfig(targetConfig);

            textWriter.WriteLine("\n");
            // The COPY below runs from the temp folder, where the default config was written.
            textWriter.WriteLine("cd /D \"" + Path.Combine(GTAppUtil.GetTempFolder()) + "\"");
            textWriter.WriteLine("set PTC_LOG_DIR = \"%HOMEDRIVE%%HOMEPATH%\\ANALYSEWF\"");
            textWriter.WriteLine("set PTC_LOG_CONFIG = \"%HOMEDRIVE%%HOMEPATH%\\ANALYSEWF\\logger.cfg.debug\"");
            textWriter.WriteLine("set PTC_WGM_STARTUP_DIR = \"%HOMEDRIVE%%HOMEPATH%\\ANALYSEWF\"");
            textWriter.WriteLine("set VC_LOG_DIR = \"%HOMEDRIVE%%HOMEPATH%\\ANALYSEWF\"");
            
            textWriter.WriteLine("if not exist \"%PTC_LOG_DIR%\" mkdir \"%PTC_LOG_DIR%\"");
            // logConfigFile contains %HOMEDRIVE% and %HOMEPATH%, so ResolveSetting expands it from
            // Process's environment and picks up a home that ChangeHomeVariables may have
            // overridden.
            textWriter.WriteLine("COPY \"" + targetConfig + "\" \"" + ResolveSetting(logConfigFile) + "\" /y");

        }

        /// <summary>
        /// Returns true when any of the four locations holds a file matching the prefix followed by
        /// anything and .bat. Checks stop at the first hit, and the user folder is checked only
        /// when it is not empty.
        /// </summary>
        private static bool FindLoggerBatch(string projectFolder, string globalProjectFolder, IEnumerable<string> unitFolders, string userFolder, string loggerCfg)
        {
            //projectFolder
            if (Directory.GetFiles(projectFolder, $"{loggerCfg}*.bat").Length != 0)
                return true;

            //globalProjectFolder 
            if (Directory.GetFiles(globalProjectFolder, $"{loggerCfg}*.bat").Length != 0)
                return true;

            //unitFolders
            if (unitFolders.Any(unitFolder => Directory.GetFiles(unitFolder, $"{loggerCfg}*.bat").Length != 0))
                return true;

            //userFolder
            return !userFolder.IsEmpty() && Directory.GetFiles(userFolder, $"{loggerCfg}*.bat").Length != 0;
        }

        /// <summary>
        /// A setting that names one of these variables is not expanded from this process's
        /// environment, so the loop in ResolveSetting takes the value from Process instead, where
        /// HOME, TEMP and similar may have been changed. The check runs on the upper-cased text, so
        /// %temp% counts too.
        /// </summary>
        private static bool ContainsHomeOrTemp(string settingToResolve)
        {
            var x = settingToResolve.ToUpper();
            var containsSystemBatVar = x.Contains("%HOMEDRIVE%") || x.Contains("%HOMEPATH%") || x.Contains("%HOME%") ||
                                       x.Contains("%TMP%") || x.Contains("%TEMP%");

            var containsCreoBatVar = x.Contains("%PRO_DIRECTORY%") || x.Contains("%PRO_MACHINE_TYPE%");

            var containsGardenorBatVar = x.Contains("%GARDENOR_SERVER_DIR%");

            var containsProvenanceBatVar = x.Contains("%CREOAPP_DIRECTORY%");
            var containsTeamcenterBatVar = x.Contains("%MECH_LP%");

            return containsSystemBatVar || containsCreoBatVar || containsGardenorBatVar || containsProvenanceBatVar || containsTeamcenterBatVar;
        }

        /// <summary>
        /// In sync mode, the main server is the first one flagged IsMain or with IntId 1, combined
        /// with the app system name. When none matches, First throws and the catch falls back to
        /// the local root dir.
        /// </summary>
        private string DecideMainServerRootDir()
        {
            string mainServerDir;

            try
            {
                mainServerDir = GTGlobals.AppStatus.Contains(GTAppStates.SyncMode)
                                    ? Path.Combine(GTGlobals.GetSyncServer.First(x => x.IsMain || x.IntId == 1).TxtPath, GTAppUtil.GetAppSystem())
                                    : GTAppUtil.GetRootDir();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                mainServerDir = GTAppUtil.GetRootDir();
            }

            return mainServerDir;
        }

        /// <summary>
        /// Like DecideMainServerRootDir, but takes the first sync server in list order. An empty
        /// list throws, and the catch falls back to the local root dir.
        /// </summary>
        private string DecideServerRootDir()
        {
            try
            {
                return GTGlobals.AppStatus.Contains(GTAppStates.SyncMode)
                    ? Path.Combine(GTGlobals.GetSyncServer.First().TxtPath, GTAppUtil.GetAppSystem())
                    : GTAppUtil.GetRootDir();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return GTAppUtil.GetRootDir();
            }
        }

        /// <summary>
        /// Must run before OnValidate and OnDo, which read both values.
        /// </summary>
        public void Configure(string executionDir, string executionFile)
        {
            _executionDir = executionDir;
            _executionFile = executionFile;
        }

        /// <summary>
        /// Example: with sync enabled, a destination of E:\sync and an app system of PROD give
        /// E:\sync\PROD. With sync off or an empty destination, the result is GetRootDir().
        /// </summary>
        public static string DecideRootDir(string syncDestination)
        {
            return GTGlobals.AppStatus.Contains(GTAppStates.SyncEnabled) && !syncDestination.IsEmpty() ? Path.Combine(syncDestination, GTAppUtil.GetAppSystem()) : GTAppUtil.GetRootDir();
        }

        /// <summary>
        /// Calls the virtual overload, so derived classes can release their own resources in the
        /// same pass.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        public override void OnBeforeDo(IGTBasicProject<P, S, Lc> prj, A app)
        {
            OnBeforeDo();
        }
       
        /// <summary>
        /// Creates a new process on each validation, with no shell and no window. UseShellExecute
        /// false is needed for StartInfo environment variables to apply. Process exists before
        /// OnDoValidate runs, so derived code can fill its environment there.
        /// </summary>
        public override void OnValidate(IGTBasicProject<P, S, Lc> prj, A app)
        {
            Process = new GTLicensedProcess<Lc>
                {
                    StartInfo =
                    {
                        WorkingDirectory = app.ResolveSetting(_executionDir),
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                };

            OnDoValidate(prj, app);
        }

        /// <summary>
        /// Expands %NAME% placeholders. The current process's environment is tried first, unless a
        /// home or temp style token is present; then the loop looks names up in Process's
        /// environment. Unknown names stay as written, and empty or null input comes back
        /// unchanged.
        /// </summary>
        public string ResolveSetting(string settingToResolve)
        {
            if (settingToResolve.IsEmpty()) return settingToResolve;

            var c = new[] { '%' };
            var startIndexOfA = -1;
            var protectionCounter = 0;
            var tmpResolved = ContainsHomeOrTemp(settingToResolve) ? settingToResolve : Environment.ExpandEnvironmentVariables(settingToResolve);
            try
            {
                // Each loop pass takes the text between the next pair of '%' signs and swaps in
                // the value from the process environment, if one is set. For example,
                // "%GARDENOR_ROOT_DIR%\cfg" with GARDENOR_ROOT_DIR set to "D:\gardenor\sys" becomes
                // "D:\gardenor\sys\cfg". The counter caps the loop at 21 passes, so a value that refers
                // back to itself cannot loop forever.
                while ((startIndexOfA + 1) <= tmpResolved.Length && tmpResolved.IndexOf("%", startIndexOfA + 1, StringComparison.Ordinal) > -1 && protectionCounter <= 20)
                {
                    protectionCounter++;

                    // startIndex is the opening percent sign and startIndexOfA the closing one; a
                    // missing closing sign gives -1.
                    var startIndex = tmpResolved.IndexOf("%", startIndexOfA + 1, StringComparison.Ordinal);
                    startIndexOfA = tmpResolved.IndexOf("%", startIndex + 1, StringComparison.Ordinal);

                    // The length covers both percent signs. With no closing sign, it is 0 only
                    // when the opening sign is at index 0; for a later opening sign it is
                    // negative, Substring throws, and the catch logs the partial result.
                    var length = startIndexOfA - startIndex + 1;

                    if (length == 0)
                    {
                        //unresolvable
                        break;
                    }

                    var fromMeta = tmpResolved.Substring(startIndex, length);
                    //cutting off all %%
                    var fromMetaTrimed = fromMeta.Trim(c);

                    // An unknown name is kept as written, and the next search starts after its
                    // closing sign.
                    var newValue = fromMeta;
                    //could contain recursive expressions
                    if (Process?.StartInfo.EnvironmentVariables[fromMetaTrimed] != null)
                    {
                        newValue = Process.StartInfo.EnvironmentVariables[fromMetaTrimed];
                        // After a replacement, the scan restarts from the beginning because the
                        // new value may hold placeholders of its own. Example: with A=%B%\x and
                        // B=C:\y, %A% turns into %B%\x and then into C:\y\x.
                        startIndexOfA = -1;
                    }

                    // Replace swaps every occurrence of the placeholder in one go.
                    tmpResolved = tmpResolved.Replace(fromMeta, newValue);
                }

                Logger.Debug("unresolved: {0}, resolved: {1}", settingToResolve, tmpResolved);
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                Logger.Warn("Can not resolve {0}", tmpResolved);
            }

            return tmpResolved;
        }

        /// <summary>
        /// Collects hook files for one phase from the standard folder, each non-empty current unit
        /// folder, the project folder and, with units in use, the user folder. The unit and user
        /// results stay empty when units are off.
        /// </summary>
        public void SearchBatchesFiles(string projectDir, bool searchmode, string prefix, string alterPrefix, out IEnumerable<string> standardStartFiles, out List<string> unitStartFiles,
            out IEnumerable<string> userStartFiles, out IEnumerable<string> projectStartFiles)
        {
            standardStartFiles = ScanForFiles(searchmode, GTAppUtil.GetStandardFolder(), prefix, alterPrefix);

            unitStartFiles = new List<string>();
            userStartFiles = new List<string>();
            if (GTGlobals.UseUnits())
            {
                foreach (var unitFolder in GTAppUtil.GetCurrentUnitFolders().Where(unitFolder => !unitFolder.IsEmpty()))
                {
                    unitStartFiles.AddRange(ScanForFiles(searchmode, unitFolder, prefix, alterPrefix));
                }
            }

            projectStartFiles = ScanForFiles(searchmode, projectDir, prefix, alterPrefix);

            if (GTGlobals.UseUnits() && !GTAppUtil.GetCurrentUserFolder().IsEmpty())
                userStartFiles = ScanForFiles(searchmode, GTAppUtil.GetCurrentUserFolder(), prefix, alterPrefix);
        }

        /// <summary>
        /// Returns matches in a fixed order: plain prefix, the SEARCHMODE subfolder when searching,
        /// then computer group, computer, user group and user name prefixes, each group sorted by
        /// file name. Example: for prefix prestart_ on machine PC01, prestart_1.bat comes before
        /// C_PC01_prestart_1.bat.
        /// </summary>
        private IEnumerable<string> ScanForFiles(bool searchmode, string dir, string keyword, string keywordUpper)
        {
            var startFiles = new List<string>();
            startFiles.AddRange(ScanForFiles(dir, keyword, keywordUpper, "bat"));

            if (searchmode)
                startFiles.AddRange(ScanForFiles(Path.Combine(dir, "SEARCHMODE"), keyword, keywordUpper, "bat"));

            if (ComputerGroupName != null)
                startFiles.AddRange(ScanForFiles(dir, "CG_" + ComputerGroupName + "_" + keyword, "CG_" + ComputerGroupName + "_" + keywordUpper, "bat"));
            startFiles.AddRange(ScanForFiles(dir, "C_" + Environment.MachineName + "_" + keyword, "C_" + Environment.MachineName + "_" + keywordUpper, "bat"));
            if (UserGroupName != null)
                startFiles.AddRange(ScanForFiles(dir, "UG_" + UserGroupName + "_" + keyword, "UG_" + UserGroupName + "_" + keywordUpper, "bat"));
            startFiles.AddRange(ScanForFiles(dir, "U_" + Environment.UserName + "_" + keyword, "U_" + Environment.UserName + "_" + keywordUpper, "bat"));
            return startFiles;
        }

        /// <summary>
        /// A file matches when its name after the last backslash starts with either prefix and ends
        /// with the extension. StartsWith is case-sensitive here, so only the two given spellings
        /// match. Any exception raised while the query is set up gives an empty list.
        /// </summary>
        private static IEnumerable<string> ScanForFiles(string dir, string keyword, string keywordUpper, string fileExtension)
        {
            IEnumerable<string> startFiles;
            try
            {
                startFiles = Directory.EnumerateFiles(dir)
                                      .Where(x => (x.Substring(x.LastIndexOf("\\", StringComparison.Ordinal) + 1).StartsWith(keywordUpper) || x.Substring(x.LastIndexOf("\\", StringComparison.Ordinal) + 1).StartsWith(keyword)) && x.EndsWith("." + fileExtension))
                                      .OrderBy(x => x.Substring(x.LastIndexOf("\\", StringComparison.Ordinal) + 1));
            }
            catch
            {
                startFiles = new List<string>(0);
            }

            return startFiles;
        }

        /// <summary>
        /// Runs each batch through cmd.exe on the shared Process, so the hooks see its prepared
        /// environment. Each batch gets up to 30 seconds, after which the next one starts anyway.
        /// The original file name and arguments are restored at the end.
        /// </summary>
        private void RunCommands(IEnumerable<string> cmds)
        {
            var oldFileName = Process.StartInfo.FileName;
            var oldArguments = Process.StartInfo.Arguments;

            foreach (var cmd in cmds)
            {
                Logger.Info("Starting batch {0}", cmd);
                
                try
                {
                    Process.StartInfo.FileName = Path.Combine(Environment.SystemDirectory, "cmd.exe");
                    // The path is quoted so folders with spaces work, and /C makes cmd exit when
                    // the batch ends.
                    Process.StartInfo.Arguments = "/C \"" + cmd + "\"";
                    Process.Start();
                    if (!Process.WaitForExit(30000))
                        Logger.Warn("Batch script lenght longer than 30s. Will not wait longer.");
                }
                catch (Exception e)
                {
                    // A failing batch is logged, and the loop carries on with the next one.
                    Logger.Error("Error in Batch {0}.", cmd);
                    Logger.Debug(e);
                }
                finally
                {
                    Logger.Info("Finished batch");
                }
            }

            Process.StartInfo.FileName = oldFileName;
            Process.StartInfo.Arguments = oldArguments;
        }

        /// <summary>
        /// Writes the logger area settings. A write failure is logged, not thrown, and the batch
        /// then copies whatever file exists at that path.
        /// </summary>
        private void WriteDefaultConfig(string loggerConfig)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(loggerConfig))
                {
                    sw.WriteLine("verbose_level DEBUG");
                    sw.WriteLine("enable CIPSOAP DEBUG");
                    sw.WriteLine("enable UWGMCLNT_PDM_ACTIONS DEBUG");
                    sw.WriteLine("enable UWGMCLNT_CAD_ACTIONS DEBUG");
                    sw.WriteLine("enable PROWT_PDM_ACTIONS DEBUG");
                    sw.WriteLine("enable UWGM_COMM DEBUG");
                    sw.WriteLine("enable Communication DEBUG");
                    sw.WriteLine("enable ContentPlugin DEBUG");
                    sw.WriteLine("enable CurrentLogger DISABLED");
                    sw.WriteLine("enable DBObjectIBA DEBUG");
                    sw.WriteLine("enable Download DEBUG");
                    sw.WriteLine("enable HTTPDownload DEBUG");
                    sw.WriteLine("enable LocalCache DEBUG");
                    sw.WriteLine("enable Merge DEBUG");
                    sw.WriteLine("enable PartIBA DEBUG");
                    sw.WriteLine("enable Persistance DEBUG");
                    sw.WriteLine("enable Profile DEBUG");
                    sw.WriteLine("enable RefTable DISABLED");
                    sw.WriteLine("enable ServerCache DEBUG");
                    sw.WriteLine("enable ServerDownload DEBUG");
                    sw.WriteLine("enable IndexLogging DEBUG");
                    sw.WriteLine("enable ServerProfile DEBUG");
                    sw.WriteLine("enable ThreadQueue DEBUG");
                    sw.WriteLine("enable ToDo DISABLED");
                    sw.WriteLine("enable Upload DEBUG");
                    sw.WriteLine("enable WorkspaceCache DEBUG");
                    sw.WriteLine("enable Ipc DISABLED");
                    sw.WriteLine("enable WfImport DEBUG");
                    sw.WriteLine("enable DetailActionInfo DEBUG");
                    sw.WriteLine("enable Wildfire DEBUG");
                    sw.WriteLine("enable UWGMLIB_CONTENT_MANAGER DEBUG");
                    sw.WriteLine("enable UWGMLIB_PREFERENCES DEBUG");
                    sw.WriteLine("enable UWGMCLNT_PREFERENCES DEBUG");
                    sw.WriteLine("enable UWGM_CADADAPTER_TRL DEBUG");
                    sw.WriteLine("enable WWGM_ADAPTER_LOGGING DEBUG");
                    sw.WriteLine("enable WWGM_PREFERENCES DEBUG");
                    sw.WriteLine("enable PROWT_JSCB_LOG_AREA DEBUG");
                    sw.WriteLine("enable UWGM_ADAPTER DEBUG");
                    sw.WriteLine("enable WindchillRTA DEBUG");
                    sw.WriteLine("enable UWGMLIB_VFS DEBUG");
                    sw.WriteLine("enable UWGMCLNT_VFS DEBUG");
                    sw.WriteLine("enable UWGMLOCK DEBUG");
                    sw.WriteLine("enable WWGM_CLIENT_VERSION DEBUG");
                    sw.WriteLine("enable HTTP_INIT_AREA DEBUG");
                    sw.WriteLine("enable PROWT_PROP_AREA DEBUG");
                    sw.WriteLine("enable ConfigAssembly DEBUG");
                    sw.WriteLine("enable PROE_PROWT DEBUG");
                    sw.WriteLine("enable ECAD_ADAPTER_AREA DEBUG");
                    sw.WriteLine("enable ECAD_HOOKABLE_AREA DEBUG");
                    sw.WriteLine("enable ECAD_BOM_AREA DEBUG");
                    sw.WriteLine("enable ECAD_CL_AD_SHARED_AREA DEBUG");
                    sw.WriteLine("enable ECAD_JSCB_AREA DEBUG");
                    sw.WriteLine("enable ECAD_CLIENT_AREA DEBUG");
                    sw.WriteLine("enable ECAD_APP_AREA DEBUG");
                    sw.WriteLine("enable ECAD_WLD_AREA ERROR");
                    sw.WriteLine("enable ECAD_DLD_AREA ERROR");
                    sw.WriteLine("enable ECAD_SESSION_AREA DISABLED");
                    sw.WriteLine("enable ECAD_TRACKING_AREA ERROR");
                    sw.WriteLine("enable PRO_WIN_SERVER TRACE");
                    sw.WriteLine("enable PRO_IE TRACE");
                    sw.WriteLine("enable PRO_MOZ TRACE");
                    sw.WriteLine("enable WFBROWSER TRACE");
                    sw.WriteLine("enable IPC_WFBROWSER TRACE");
                    sw.WriteLine("enable JS_AJAX TRACE");
                    sw.WriteLine("enable PRO_BR_SELENIUM TRACE");
                    //timestamp config
                    sw.WriteLine("use_local_time yes");

                    //said to be neccessary for debugging chromium_browser
                    //Add to logging.cfg the following areas for chromium_browser
                    //CLIENTbased logging

                    sw.WriteLine("//Add to logging.cfg the following areas for chromium_browser:");
                    // These // lines are written into the config file as text; they are not C#
                    // comments.
                    sw.WriteLine("// CLIENT based logging ");
                    sw.WriteLine("enable ZBAPP_MAIN TRACE");
                    sw.WriteLine("enable ZBAPP_STREAM TRACE");
                    sw.WriteLine("enable ZBC_BROWSER TRACE");
                    sw.WriteLine("enable ZBC_CLIENT TRACE");
                    sw.WriteLine("enable ZBC_UIMGR TRACE");
                    sw.WriteLine("enable ZBC_WEB TRACE");
                    sw.WriteLine("enable ZBC_TRAIL TRACE");
                    sw.WriteLine("enable ZBU_FETCHER TRACE");
                    sw.WriteLine("enable ZBU_LEGACY TRACE");
                    sw.WriteLine("enable ZBU_UIMGR TRACE");
                    sw.WriteLine("enable ZBC_STREAM TRACE");
                    sw.WriteLine("enable ZBU_STREAM TRACE");
                    sw.WriteLine("enable ZBU_JS TRACE");
                    sw.WriteLine("enable ZBC_JS TRACE");
                    sw.WriteLine("enable ZBU_UIWIN TRACE");
                    sw.WriteLine("enable ZBU_SELENIUM TRACE");
                    sw.WriteLine("// Enable ZBC_DUMP_STREAM to dump raw stream data //");
                    sw.WriteLine("enable ZBC_DUMP_STREAM TRACE");

                    //agent based logging
                    sw.WriteLine("// AGENT based logging");
                    sw.WriteLine("enable ZBAG_BROWSER TRACE");
                    sw.WriteLine("enable ZBAG_SERVICE TRACE");
                    sw.WriteLine("enable ZBAG_SESSION TRACE");
                    sw.WriteLine("enable ZBAG_WEB_HANDLER TRACE");
                    sw.WriteLine("enable ZBAG_WEB_WORKER TRACE");
                    sw.WriteLine("enable ZBIE_STREAM TRACE");
                    sw.WriteLine("enable ZBIE_WEB TRACE");
                    sw.WriteLine("enable ZBIE_TRAIL TRACE");
                    sw.WriteLine("enable ZBAG_STREAM TRACE");
                    sw.WriteLine("enable ZBAG_JS TRACE");
                    sw.WriteLine("enable ZBAG_AUTH TRACE");
                    sw.WriteLine("enable ZBCEF_WEB TRACE");
                    sw.WriteLine("enable ZBCEF_STREAM TRACE");
                    sw.WriteLine("enable ZBCEF_RENDER TRACE");
                    sw.WriteLine("enable ZBCEF_WEBLINK_DLL TRACE");

                    sw.WriteLine("//Pro-Browser specific logging");
                    sw.WriteLine("enable WFBROWSER TRACE");
                    sw.WriteLine("enable PRO_WIN_SERVER TRACE");
                    sw.WriteLine("enable PRO_IE TRACE");
                    sw.WriteLine("enable PRO_MOZ TRACE");
                    sw.WriteLine("enable IPC_WFBROWSER TRACE");

                    sw.WriteLine("//Relevant areas");
                    sw.WriteLine("enable LU_PEER INFO");
                    sw.WriteLine("enable CREO_ZBROWSER TRACE");
                    sw.WriteLine("enable PROEP_HISTORY TRACE");
                    //ced logging
                    sw.WriteLine("// CED logging");
                    sw.WriteLine("enable CCMD_PROF TRACE");
                    sw.WriteLine("enable CCM DEBUG");
                    sw.WriteLine("enable CCMD DEBUG");

                    sw.WriteLine("// New added by wgmlogger");
                    sw.WriteLine("enable CommonspaceCache TRACE");
                    sw.WriteLine("enable SRVMGR_AG TRACE");
                    sw.WriteLine("enable SRVMGR_CL TRACE");
                    sw.WriteLine("enable ZBU_TRLMGR TRACE");
                    sw.WriteLine();
                }
            }
            catch (Exception e)
            {
                Logger.Error("Can not writer logger.cfg to file {0}", loggerConfig);
                Logger.Debug(e);
            }
        }

        /// <summary>
        /// Writes five for loops, one per file pattern: plain, user group, user, computer group and
        /// computer. Example: for folder C:\prj and type start, the first loop calls each
        /// C:\prj\start*.bat, echoing its name into logFile and sending its output to batchLogfile.
        /// </summary>
        private static void WriteBatchFilesForFolder(TextWriter textWriter, string logFile, string batchLogfile, string type, string folder)
        {
            // %%i and %GARDENOR_USER_GROUP%, %username% and %computername% are left for cmd to expand
            // when the batch runs. Missing files simply match nothing.
            textWriter.WriteLine("for %%i in (\"" + Path.Combine(folder, type + "*.bat") + "\") do (");
            textWriter.WriteLine("\t(echo. Start \"%%i\" >> \"" + logFile + "\")");
            textWriter.WriteLine("\t(call \"%%i\" >> \"" + batchLogfile + "\")");
            textWriter.WriteLine(")");

            // With an empty GARDENOR_USER_GROUP, this pattern becomes ug__<type>*.bat in the
            // folder.
            textWriter.WriteLine("for %%i in (\"" + Path.Combine(folder, "ug_%GARDENOR_USER_GROUP%_" + type + "*.bat") + "\") do (");
            textWriter.WriteLine("\t(echo. Start \"%%i\" >> \"" + logFile + "\")");
            textWriter.WriteLine("\t(call \"%%i\" >> \"" + batchLogfile + "\")");
            textWriter.WriteLine(")");

            textWriter.WriteLine("for %%i in (\"" + Path.Combine(folder, "u_%username%_" + type + "*.bat") + "\") do (");
            textWriter.WriteLine("\t(echo. Start \"%%i\" >> \"" + logFile + "\")");
            textWriter.WriteLine("\t(call \"%%i\" >> \"" + batchLogfile + "\")");
            textWriter.WriteLine(")");

            textWriter.WriteLine("for %%i in (\"" + Path.Combine(folder, "cg_%GARDENOR_COMPUTER_GROUP%_" + type + "*.bat") + "\") do (");
            textWriter.WriteLine("\t(echo. Start \"%%i\" >> \"" + logFile + "\")");
            textWriter.WriteLine("\t(call \"%%i\" >> \"" + batchLogfile + "\")");
            textWriter.WriteLine(")");

            textWriter.WriteLine("for %%i in (\"" + Path.Combine(folder, "c_%computername%_" + type + "*.bat") + "\") do (");
            textWriter.WriteLine("\t(echo. Start \"%%i\" >> \"" + logFile + "\")");
            textWriter.WriteLine("\t(call \"%%i\" >> \"" + batchLogfile + "\")");
            textWriter.WriteLine(")");
        }
    }
}
