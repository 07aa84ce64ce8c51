/*
 * Prepares and launches an external application session for a project. Validation builds the child
 * process environment, picks a psf file and requests licenses; the start step finalizes the
 * environment, writes a start batch and starts it. OnDoValidate layers environment values from the
 * project object, from database settings at global, unit, computer, user and project scope, and
 * from the ENV= lines of psf files, and leaves the license entry, license servers and feature
 * lists on the app. The fields _psfKeySettings, _licenseKey and _origLicEntry carry state between
 * calls, so OnDoValidate must run first, because OnBeforeDo and OnDo look up the license entry by
 * _licenseKey. OnBeforeDo then adds selected features, sets the language, rebuilds and resolves
 * the environment and rotates trail files; OnDo writes the batch and starts the process, or in
 * worker mode only writes the batch.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using Api.Enums.SUT;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.License;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.ConfigTasks;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Logging;
using Shared;
using Shared.AppStatus;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Enums;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;
using Shared.Util;

namespace GARDENOR.Core.DApp.Creo.ConfigTasks
{
    /// <summary>
    /// Configures and runs a CREO-Session.
    /// </summary>
    public class GTCreoProcessTask : GTGenericProcessTask<GTCreoApp, GTCreoProjectDto, GTTblSystemEnvDto,
        GTCreoInfoViewModel, GTCreoLicenseContext, GTAlwaysActiveContext>
    {
        /// <summary>
        /// Maps each variable name from the psf ENV= lines to the value written there, not to the
        /// merged environment value. Entries pile up over every ReadPsfFile call and are not
        /// cleared in this class, so a later file overwrites shared names while names found only in
        /// earlier files stay.
        /// </summary>
        private readonly Dictionary<string, string> _psfKeySettings = new Dictionary<string, string>();
        /// <summary>
        /// Variable that receives the license server list; its psf entry is the fallback used by
        /// ValidateLicSetting and the value GetLicServerFromPsf returns.
        /// </summary>
        private const string PtcDLicenseFile = "PTC_D_LICENSE_FILE";
        /// <summary>
        /// Name of the psf variable that carries the license entry, taken from the app definition
        /// at the start of OnDoValidate and used as the lookup key into _psfKeySettings.
        /// </summary>
        private string _licenseKey;
        /// <summary>
        /// License entry as the last psf file wrote it, before selectable features are added;
        /// AddFeaturesFromSelectables restores it first so that repeated starts do not add the same
        /// features twice.
        /// </summary>
        private string _origLicEntry;

        /// <summary>
        /// Later steps override earlier ones for the same variable name: project properties,
        /// tbxadmin, user aliases, project name, the other variable sets, then the additional and
        /// database settings, then the fixed variables set after the working directory. It returns
        /// early, with UserMustDefine set, when the project lists psf keys but none could be
        /// chosen. Any exception that is not a GTValidationException is turned into ERR-5, and the
        /// collected log lines are handed to the project logger in every case.
        /// </summary>
        protected override void OnDoValidate(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app)
        {
            // A ConcurrentBag does not keep insertion order, so the project log may show these
            // lines in a different order than they were added.
            var logMessages = new ConcurrentBag<string> { "**********", "\tStart configure creo process environment" };
            try
            {
                _licenseKey = app.AppDefinition.LicenseKey;
                // Special characters are removed from both group names, and the null-conditional
                // chain leaves a name null when the machine or user has no group.
                ComputerGroupName = GTDataBase.GetInstance().GetComputerGroupForCurrentMachine()?.TxtComputerGroupName?.RemoveSpecialCharacters();
                UserGroupName = GTDataBase.GetInstance().GetUserGroupForCurrentUser()?.TxtUserGroupName?.RemoveSpecialCharacters();

                try
                {
                    // Every public property of the project object becomes a variable of the same
                    // name, holding its ToString value or an empty string for null. A throwing
                    // getter ends the loop but is only logged at debug level, so the variables set
                    // before it remain.
                    var propertyInfos = prj.Prj.GetType().GetProperties();
                    foreach (var propertyInfo in propertyInfos)
                    {
                        Process.StartInfo.Environment[propertyInfo.Name] = propertyInfo.GetValue(prj.Prj)?.ToString() ?? "";
                    }
                }
                catch (Exception exception)
                {
                    Logger.Debug(exception);
                }

                // These steps write through SetEnvironmentVariable with the log bag, so each value
                // shows up in the project log.
                SetEnvsFromPrj(prj, logMessages);
                SetEnvsUserAlias(logMessages);
                SetEnvironmentVariable("GARDENOR_PROJECT_NAME", prj.Prj.TxtProjectName, logMessages);
                SetSutEnvVariables(prj, prj.SysEnv, app, logMessages);

                SetCreoVariables(prj, app, logMessages);
     
                AddGlobalAndProjectEnvVariables(prj, app, logMessages);
                
                // The working directory must be known before the psf list is filtered and before
                // the trail dir and GARDENOR_TRAIL_DIR are worked out from it.
                app.WorkingDir = GTCreoUtil.GetWorkingDirectory(prj, app, logMessages);

                logMessages.Add(@"	Using working directory " + app.WorkingDir);
                /* Filter the psf file list */
                FilterPsfFileList(prj, app, logMessages);

                // Runs after FilterPsfFileList has read the candidate psf files, so
                // PRO_MACHINE_TYPE can keep a value that one of those files set.
                SetCreoEnvVariables(prj, app, logMessages);

                // Returns either a full path or an empty string when no key is configured, the
                // file is missing, or the name is not in the project key list.
                var psf = GetPsfKey(prj, app);
                // ERR-4 is raised only when the directory does not exist and HasWriteAccessToFile
                // reports false; an existing directory passes without that check.
                if (!GTFileUtil.DirectoryExists(app.WorkingDir) && !GTFileUtil.HasWriteAccessToFile(app.WorkingDir, logMessages)) 
                    throw new GTValidationException("ERR-4", @"Insufficient rights for file " + app.WorkingDir,
                        GTErrorObject.GTSeverity.Error);
                // With key sync enabled a missing file is not an error yet, because SearchPsfKey
                // still looks in the project, unit and standard folders.
                if(!psf.IsEmpty() && !File.Exists(psf) && prj.Prj.SutSyncProekeys != GTYesNo.Yes)
                    throw new GTValidationException("ERR-6", @"Psf key not found " + psf, GTErrorObject.GTSeverity.Error);
                // Keys that FilterPsfFileList could not find or read are already inactive here, so
                // only usable keys count.
                var visible = ((GTCreoProject)prj).PsfKeyList.Where(x => x.Active).ToList();
                // When exactly one key is usable and none is chosen, it is taken automatically
                // from the app definition's psf location; for example active a.psf and inactive
                // b.psf give GetPsfFile("a.psf").
                if (visible.Count == 1 && psf.IsEmpty())
                    psf = app.AppDefinition.GetPsfFile(visible[0].PsfKey);
                // The chosen file must match an active key by file name, ignoring case; for
                // example a path ending in X.PSF matches key x.psf. On no match, features and base
                // licenses are cleared and an ERR-5 warning is put on both project and app, but
                // validation carries on.
                if (visible.Count > 0 && !visible.Any(x=>String.Equals(x.PsfKey, Path.GetFileName(psf), StringComparison.OrdinalIgnoreCase)))
                {
                    app.Features = new List<string>();
                    app.BaseLics = new List<string>();
                    
                    prj.SetError(new GTErrorObject("ERR-5", "Psf must be selected", GTErrorObject.GTSeverity.Warning));
                    app.SetError(new GTErrorObject("ERR-5", "Psf must be selected", GTErrorObject.GTSeverity.Warning));
                }

                // No psf but a key list: the user has to pick a key, so nothing is read and no
                // license is requested; the finally block still writes the log.
                if (psf.IsEmpty() && ((GTCreoProject)prj).PsfKeyList.Count > 0)
                {

                    ((GTCreoProject)prj).UserMustDefine = true;
                    return;
                }
                psf = SearchPsfKey(prj, app, psf);

                // Must come before CheckPsfFile and RequestLicenses, which both read the entries
                // this call stores in _psfKeySettings and _origLicEntry.
                ReadPsfFile(psf, logMessages);

                CheckPsfFile(prj.LicenseContext, psf, logMessages);

                RequestLicenses(prj, app, logMessages);

                // Reads the file again, requests licenses a second time, and sends one license
                // context message for each server.
                RequestLicServer(psf, prj, app, logMessages); 
            }
            catch (GTValidationException)
            {
                // Clears license data so that values from an earlier successful validation are not
                // kept after a failure; the original exception is rethrown unchanged.
                app.Features = new List<string>();
                app.BaseLics = new List<string>();
                app.LicServers = string.Empty;
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                // This also catches KeyNotFoundException from _psfKeySettings lookups, for example
                // a psf file that lacks the license variable, and reports it as ERR-5 with Error
                // severity.
                throw new GTValidationException("ERR-5", "Error during validation " + e.Message,
                    GTErrorObject.GTSeverity.Error);
            }
            finally
            {
                logMessages.Add(@"**********");
                logMessages.Add("	Finished configure creo process environment");
                GTProjectLogger.GetInstance().AddMessage(prj.Prj.IntProjectId, GTProjectType.Creo, logMessages);
            }
            
        }

        /// <summary>
        /// Splits the license entry at '(' into base licenses before it and feature licenses after
        /// it, then builds Features from both plus the enabled selectable features. Example: "A B
        /// (F1,F2)" gives values "A B " and "F1,F2)", so BaseLics is A, B and FeatureLics is F1,
        /// F2. Throws -36 when no psf read so far defined the license variable.
        /// </summary>
        public void EvaluateLicenseSettings(GTCreoApp app)
        {
            app.Features = new List<string>(); 
            if (!_psfKeySettings.ContainsKey(_licenseKey))
                throw new GTValidationException("-36", "No valid Psf key found.", GTErrorObject.GTSeverity.Error);
            // Splitting on both ',' and ' ' leaves empty items for text such as "A, B"; BaseLics
            // and FeatureLics keep them, and only Features filters them out.
            var values = _psfKeySettings[_licenseKey].Split('(');
            app.BaseLics =
                values[0]
                    .Replace("(", "")
                    .Replace(")", "")
                    .Trim()
                    .Split(new[] { ',', ' ' })
                    .ToList();

            app.FeatureLics = new List<string>();
            // Only an entry with exactly one '(' yields feature licenses; with none or with
            // several, FeatureLics stays empty.
            if (values.Length == 2)
                app.FeatureLics =
                    values[1]
                        .Replace("(", "")
                        .Replace(")", "")
                        .Trim()
                        .Split(new[] { ',', ' ' })
                        .ToList();


            try
            {
                // Any exception in this block leaves Features holding whatever was added before
                // it, with no error reported.
                app.Features.AddRange(app.BaseLics.Where(x => !x.IsEmpty()));
                app.Features.AddRange(app.FeatureLics.Where(x => !x.IsEmpty()));

                // Only selections whose key has EnabledConfig contribute; their value is split on
                // space and comma, and duplicates are not removed.
                foreach (var keyValuePair in app.CproFeatures.Where(kvp => kvp.Key.EnabledConfig))
                {
                    app.Features.AddRange(keyValuePair.Value.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Exposes the environment collection that the Set calls in this class fill for the coming
        /// start.
        /// </summary>
        public StringDictionary GetEnvSettings()
        {
            return Process.StartInfo.EnvironmentVariables;
        }

        /// <summary>
        /// Returns the license server value from the psf files read so far; a Dictionary lookup
        /// throws KeyNotFoundException when none of them set it.
        /// </summary>
        public string GetLicServerFromPsf()
        {
            return _psfKeySettings[PtcDLicenseFile];
        }

        /// <summary>
        /// All steps share one catch that only logs, so a failure skips the remaining steps without
        /// stopping the caller; OnDo then runs on whatever environment exists. The environment is
        /// rebuilt here without logging and then resolved so that the values are current at start
        /// time.
        /// </summary>
        public override void OnBeforeDo(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj,
            GTCreoApp app)
        {
            try
            {
                if (!GTFileUtil.DirectoryExists(app.WorkingDir))
                    Directory.CreateDirectory(app.WorkingDir);

                // Depends on the license entry read during OnDoValidate; without it the lookup
                // throws and the rest of this method is skipped.
                AddFeaturesFromSelectables(app);
                // In debug mode the process runs in logConfigDir, matching the working directory
                // OnDo writes into the batch.
                Process.StartInfo.WorkingDirectory = prj.IsDebug ? logConfigDir : app.WorkingDir;

                OnBeforeDo();

                // Language id "0" or empty: both variables are cleared and then copied back from
                // this program's own environment when set there, so the session inherits the
                // caller's language or none.
                if (prj.Prj.TxtLangId == "0" || prj.Prj.TxtLangId.IsEmpty())
                {
                    Logger.Info("Ignore creo lang settings.");
                    SetEnvironmentVariable("PRO_LANG", string.Empty);
                    SetEnvironmentVariable("LANG", string.Empty);
                    var proLang = Environment.GetEnvironmentVariable("PRO_LANG");
                    if (!proLang.IsEmpty())
                        SetEnvironmentVariable("PRO_LANG", proLang);
                    var lang = Environment.GetEnvironmentVariable("LANG");
                    if (!lang.IsEmpty())
                        SetEnvironmentVariable("LANG", lang);
                }
                else if (prj.Prj.TxtLangId == "1" || prj.Prj.TxtLangId == "0" || prj.Prj.TxtLangId.IsEmpty())
                {
                    // Reached only for language id "1", because "0" and empty are handled by the
                    // first branch; the Windows language is mapped through FindProeLang.
                    Logger.Info("Setting Creo language to system language.");
                    var lang = FindProeLang(GTGlobals.CurrentWindowsLang);
                    Logger.Info("Setting Creo language to {0}.", lang);
                    SetEnvironmentVariable("PRO_LANG", lang);
                    SetEnvironmentVariable("LANG", lang);
                }
                else
                {
                    // Any other id is parsed as a GTCreoLangId name ignoring case, or as its
                    // numeric value; an invalid id throws and the outer catch skips everything
                    // after it.
                    var lang = (GTCreoLangId)Enum.Parse(typeof(GTCreoLangId), prj.Prj.TxtLangId, true);
                    Logger.Info("Setting Creo language to {0}.", lang.GetDisplayNameAttribute());
                    SetEnvironmentVariable("PRO_LANG", lang.GetStringAttribute());
                    SetEnvironmentVariable("LANG", lang.GetStringAttribute());
                }
                // Repeats the validation steps with null log bags so that the values are current
                // at start; the project property copy, SetCreoVariables and the psf ENV values are
                // not reapplied.
                SetEnvsFromPrj(prj, null);
                SetEnvsUserAlias(null);

                SetSutEnvVariables(prj, prj.SysEnv, app, null);
                SetCreoEnvVariables(prj, app, null);

                AddGlobalAndProjectEnvVariables(prj, app);

                // Must follow every Set call so that each value has its settings resolved;
                // variables with an empty value are set to "".
                ResolveEnvVariables();

                // SysEnv.TrailDir resolved, or the working directory when TrailDir is empty.
                var trailDir = CalculateTrailDir(prj, app); 
                BackupTrailFile(trailDir);
                
                Logger.Info("Using Trail Dir {0}",trailDir);
                try
                {
                    if (GTFileUtil.DirectoryExists(trailDir))
                    {
                        // The backup runs first because trail.txt.1 is removed here together with
                        // every other trail.txt.* file; any failure is logged and ignored.
                        Array.ForEach(Directory.GetFiles(trailDir, "trail.txt.*"), File.Delete);
                        File.Delete(Path.Combine(trailDir, "trail.txt"));
                    }
                    else
                    {
                        Directory.CreateDirectory(trailDir);
                    }
                }
                catch (Exception exception)
                {
                    Logger.Error(exception);
                }

                // Start batches
                DoPreStartBatches(GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir),
                    prj.Prj.TbxSearchMode == GTTbxSearchMode.Yes);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Writes the start batch and, except in worker mode, starts the process. Worker mode only
        /// produces the batch file, at the path given by gardenor:expcfg or at %TEMP%\sutcfg.bat,
        /// and any old file there is deleted first.
        /// </summary>
        public override void OnDo(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app)
        {
            
            // Additional variables are written straight onto StartInfo.Environment after
            // OnBeforeDo resolved the environment, so these values reach the batch without
            // ResolveEnvVariables.
            foreach (var keyValuePair in app.AdditionalEnv)
            {
                Process.StartInfo.Environment[keyValuePair.Key] = keyValuePair.Value;
            }

            if (GTGlobals.UserRights.IsGtfcAdmin)
                SetEnvironmentVariable("GTFC_ADMIN", "1");
            Process.StartInfo.ErrorDialog = false;
            Logger.Info("{0}", new string('-', 68));
            // Default batch path for a normal start; worker mode replaces it with a fixed, known
            // path.
            var configPath = GTAppUtil.GetRandomBatchFile();
            if (GTGlobals.AppStatus.Contains(GTAppStates.Worker))
            {
                // The gardenor:expcfg argument goes through ResolveSetting; without it the batch
                // lands in the temp folder as sutcfg.bat.
                configPath = GTAbstractGlobals.CmdArgs.ContainsKey("gardenor:expcfg")
                    ? ResolveSetting(GTAbstractGlobals.CmdArgs.GetCmdArg("gardenor:expcfg"))
                    : Path.Combine(GTAppUtil.GetTempFolder(), @"sutcfg.bat");
                GTFileUtil.Delete(configPath, true);
            }

            try
            {
                prj.SendProgressDetail("Starting Creo");
                // The session always starts with gardenor.psf. The license variable is written
                // into the batch explicitly below, so the features added to it still apply.
                var startPsf = app.AppDefinition.GetPsfFile("gardenor.psf");

                var startString = app.AppDefinition.GetCreoStartString(startPsf, app.Borrow);

                // Value 1 replaces the start line with a call of the external command, quoted,
                // followed by its arguments unquoted; for example command C:\x\run.bat with args
                // -a gives call "C:\x\run.bat" -a.
                if (prj.Prj.UseExternStart == 1)
                    startString = @"call """ + prj.Prj.ExternStartCmd + @""" " + prj.Prj.ExternStartCmdArgs;


                var workingDir = prj.IsDebug ? logConfigDir : app.WorkingDir;                    
                Logger.Info("Working directory: {0}", workingDir);
                Logger.Debug("Start batch : {0}", configPath);
                var gardenorLog = Path.Combine(GTAppUtil.GetUserHome(), GTAbstractGlobals.LogfileName).Replace("\\", "\\\\");
                var projectFolder = GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir);
                var standardFolder = GTAppUtil.GetStandardFolder();
                var unitFolders = !GTGlobals.UseUnits() ? new List<string>(0) : GTAppUtil.GetCurrentUnitFolders(); 
                var userFolder = GTGlobals.HasAdvExtLic ? GTAppUtil.GetCurrentUserFolder() : String.Empty;
                // The last argument is a set line with the current license entry, including added
                // features; for license variable LIC and entry "A (F1 X)" it is set LIC=A (F1 X).
                // A missing entry throws here, is logged below, and nothing starts.
                WriteBatchFile(prj.SysEnv.EnableStopBatches == GTYesNo.Yes, workingDir, configPath, startString,
                    gardenorLog, projectFolder, standardFolder, unitFolders, userFolder, "set "+app.AppDefinition.LicenseKey+"=" + _psfKeySettings[_licenseKey]);
                // One pass of Replace only merges pairs, so "a;;b;" becomes "a;b" but ";;;"
                // becomes ";;", and trailing separators are trimmed.
                Process.StartInfo.EnvironmentVariables["PATH"] = Process.StartInfo.EnvironmentVariables["PATH"].Replace(";;", ";").TrimEnd(';');
                // Worker mode stops after the batch file is written; only a normal start launches
                // the process.
                if (!GTGlobals.AppStatus.Contains(GTAppStates.Worker))
                {
                    Process.Start(new GTStartBehavior<GTCreoLicenseContext>(prj.Prj.IntProjectId,
                            prj.LicenseContext, workingDir, configPath,
                            "xtop", GTAppStates.XtopFound,
                            GTLangUtil.GetTranslation("Creo_Waiting_Started"),
                            prj.SendProgressDetail, !app.Borrow, 50000, 1),
                        prj.StarterLicenseContext,
                        !(prj.SysEnv.EnableStopBatches == GTYesNo.Yes));
                    // The start message is sent only after Start returns without an exception.
                    Messenger.Default.Send(new GTProjectStartMessage(prj.Prj.IntProjectId));
                    Logger.Info("Creo started");
                }
                else
                {
                    Logger.Info("Creo config {0} created, with project {1}.", configPath, prj.Prj.TxtApplProiName);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so a failed start sends no project start
                // message.
                Logger.Error(e);
            }
            finally
            {
               Logger.Info("");
            }
        }

        /// <summary>
        /// Restores the psf license entry, then appends enabled selectable features not yet
        /// present. Example: entry "A (F1)" with features "F2, F1" skips F1 and inserts F2 before
        /// the first ')', giving "A (F1 F2)"; entry "A" gives "A ( F2 )". With no new features it
        /// returns without setting the variable.
        /// </summary>
        private void AddFeaturesFromSelectables(GTCreoApp app)
        {
            // Restoring first keeps features from an earlier start out of the entry this time.
            _psfKeySettings[_licenseKey] = _origLicEntry;
            var features = new List<string>();
            var psfKeyValue = _psfKeySettings[_licenseKey];
            foreach (var keyValuePair in app.CproFeatures.Where(kvp => kvp.Key.EnabledConfig))
            {
                // Presence is a substring test on the whole entry and on the names already
                // collected, so a name contained in a longer license name counts as present.
                features.AddRange(keyValuePair.Value.Split(new[] {' ', ','}, StringSplitOptions.RemoveEmptyEntries)
                    .Where(x=>!features.Contains(x) && !psfKeyValue.Contains(x)));
            }

            if (features.Count == 0)
                return;

            // Only an entry that ends with ')' gets the features inside its group; IndexOf finds
            // the first ')', which is that closing one when the entry has a single group.
            if (psfKeyValue.EndsWith(")"))
            {
                var index = psfKeyValue.IndexOf(')');
                psfKeyValue = psfKeyValue.Insert(index, " " + string.Join(" ", features));
            }
            else
            {
               psfKeyValue = psfKeyValue + " ( " + string.Join(" ", features) + " )";
            }
            
            _psfKeySettings[_licenseKey] = psfKeyValue;
            SetEnvironmentVariable(_licenseKey, _psfKeySettings[_licenseKey]);
        }

        /// <summary>
        /// Layers variables in a fixed order, with later scopes winning for the same name: app
        /// additional variables, global settings, each current unit, this computer, this user, then
        /// the project. For example, global FOO=a and project FOO=b leave FOO=b.
        /// </summary>
        private void AddGlobalAndProjectEnvVariables(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app, ConcurrentBag<string> logMessages = null)
        {
            foreach (var keyValuePair in app.AdditionalEnv)
            {
                SetEnvironmentVariable(keyValuePair.Key, keyValuePair.Value, logMessages);
            }

            // Units are included only when GTGlobals.UseUnits() is on, and each unit in
            // CurrentUnits is applied in turn, so a later unit overrides an earlier one.
            var envParamList = GTDataBase.GetInstance().GetEnvSettings(1);
            foreach (var envParam in envParamList)
            {
                SetEnvironmentVariable(envParam.TxtParam, envParam.TxtParamValue, logMessages);
            }
            if (GTGlobals.UseUnits())
            {
                foreach (var unit in GTAbstractGlobals.CurrentUnits)
                {
                    var envParamListUnit = GTDataBase.GetInstance().GetEnvSettingsForUnit(unit.Unit.IntId).ToList();
                    foreach (var envParamUnit in envParamListUnit)
                    {
                        SetEnvironmentVariable(envParamUnit.TxtParam, envParamUnit.TxtParamValue, logMessages);
                    }
                }
            }
            // The machine and user names are passed as the environment reports them, whereas
            // SetEnvsUserAlias lowercases the user name.
            var envParamListComputer = GTDataBase.GetInstance().GetEnvSettingsForComputer(Environment.MachineName);
            foreach (var envParamComputer in envParamListComputer)
            {
                SetEnvironmentVariable(envParamComputer.TxtParam, envParamComputer.TxtParamValue, logMessages);
            }
            var envParamListUser = GTDataBase.GetInstance().GetEnvSettingsForUser(Environment.UserName);
            foreach (var envParamUser in envParamListUser)
            {
                SetEnvironmentVariable(envParamUser.TxtParam, envParamUser.TxtParamValue, logMessages);
            }
            var envParamListProject = GTDataBase.GetInstance().GetPrjEnvSettings(prj.Prj.IntProjectId);
            foreach (var envParamProject in envParamListProject)
            {
                SetEnvironmentVariable(envParamProject.TxtParam, envParamProject.TxtParamValue, logMessages);
            }
        }

        /// <summary>
        /// Rotates two backups in trailold: trail1.txt is first copied to trail2.txt, then
        /// trail.txt.1 is copied to trail1.txt. Reversing the order would overwrite trail1.txt
        /// before it was saved. Each copy failure is logged on its own, so one failed copy does not
        /// stop the other.
        /// </summary>
        private void BackupTrailFile(string trailDir)
        {
            var trailOldFolder = Path.Combine(trailDir, "trailold");
            var pt4gpi = Path.Combine(trailOldFolder, "trail2.txt");
            var pt4gps = Path.Combine(trailOldFolder, "trail1.txt");
            var trailFile = Path.Combine(trailDir, "trail.txt.1");
            try
            {
                if (!GTFileUtil.DirectoryExists(trailOldFolder))
                    Directory.CreateDirectory(trailOldFolder);
                try
                {
                    // The older backup is saved first so the copy below can overwrite trail1.txt.
                    if (File.Exists(pt4gps))
                        File.Copy(pt4gps, pt4gpi, true);
                }
                catch (Exception exception)
                {
                    Logger.Debug(exception);
                    Logger.Info("Can not backup trail file {0}", pt4gps);
                }
                try
                {
                    if (File.Exists(trailFile))
                        File.Copy(trailFile, pt4gps, true);
                }
                catch (Exception exception)
                {
                    Logger.Debug(exception);
                    Logger.Info("Can not backup trail file {0}", trailFile);
                }
            }
            catch (Exception exception)
            {
                Logger.Debug(exception);
            }
        }

        /// <summary>
        /// A configured trail directory goes through ResolveSetting; an empty one falls back to the
        /// working directory.
        /// </summary>
        private string CalculateTrailDir(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj,
            GTCreoApp app)
        {
            return prj.SysEnv.TrailDir.IsEmpty() ? app.WorkingDir : ResolveSetting(prj.SysEnv.TrailDir);
        }

        /// <summary>
        /// Throws ERR-L1 when the psf files read so far lack the license variable or left it empty.
        /// In education mode the license context is set up from the entry and must pass its check,
        /// otherwise ERR-L1 is raised with Fatal severity.
        /// </summary>
        private void CheckPsfFile(GTCreoLicenseContext licContext, string psf, ConcurrentBag<string> logMessages)
        {
            if (!_psfKeySettings.ContainsKey(_licenseKey))
            {
                logMessages.Add("No license in psf key " + psf);
                throw new GTValidationException("ERR-L1", "No license in psf key " + psf,
                    GTErrorObject.GTSeverity.Error);
            }
            var license = _psfKeySettings[_licenseKey];

            if (license.IsEmpty())
            {
                logMessages.Add("No license in psf key " + psf);
                throw new GTValidationException("ERR-L1", "No license in psf key " + psf,
                    GTErrorObject.GTSeverity.Error);
            }

            // Outside education mode the entry only needs to exist and be non-empty.
            if (!GTGlobals.AppStatus.Contains(GTAppStates.Education)) return;

            licContext.InitEducationMode(license);
            if (licContext.CheckEducationLicenseContext()) return;

            var message = "Only education or homework licenses allowed in psf key " + psf;
            logMessages.Add(message);
            throw new GTValidationException("ERR-L1", message,
                GTErrorObject.GTSeverity.Fatal);
        }

        /// <summary>
        /// For each active key with a name, looks for the file in a fixed order and, when found,
        /// reads it and requests its licenses, which sends license context messages. Keys not
        /// found, or failing while read or licensed, are set inactive. Every readable key adds to
        /// _psfKeySettings and the environment, and the app's license data ends up from the last
        /// key processed.
        /// </summary>
        private void FilterPsfFileList(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj,
           GTCreoApp app, ConcurrentBag<string> logMessages)
        {
            IEnumerable<GTPsfKeyUsageDto> psfKeys = ((GTCreoProject)prj).PsfKeyList;
            foreach (var psfKey in psfKeys.Where(psfKey =>
                psfKey?.Active == true && !psfKey.PsfKey.IsEmpty()))
            {
                try
                {
                    // Without key sync only the app definition's psf location is used; this check
                    // and the last fallback below look at the same file.
                    if (prj.Prj.SutSyncProekeys != GTYesNo.Yes && File.Exists(app.AppDefinition.GetPsfFile(psfKey.PsfKey)))
                    {
                        RequestLicServer(app.AppDefinition.GetPsfFile(psfKey.PsfKey), prj, app, logMessages);
                        logMessages.Add("	Use Creo startkey " + psfKey.PsfKey + " from Creo bin folder");
                        continue;
                    }

                    if (prj.Prj.SutSyncProekeys == GTYesNo.Yes && File.Exists(Path
                            .Combine(GTAppUtil
                                .GetProjectFolder(prj.Prj.TxtApplprojectdir),
                                psfKey.PsfKey)))
                    {
                        RequestLicServer(Path.Combine(GTAppUtil
                            .GetProjectFolder(prj.Prj.TxtApplprojectdir), psfKey.PsfKey), prj, app,
                            logMessages);
                        logMessages.Add("	Use Creo startkey " + psfKey.PsfKey + " from project folder");
                        continue;
                    }
                    if (GTGlobals.UseUnits())
                    {
                        var fromUnit = false;
                        // The sync condition inside the filter means unit folders count only when
                        // syncing; every matching unit folder is read, not just the first.
                        foreach (var unitFolder in GTAppUtil.GetCurrentUnitFolders().Where(unitFolder =>
                                     prj.Prj.SutSyncProekeys == GTYesNo.Yes && File.Exists(Path
                                         .Combine(unitFolder, psfKey.PsfKey))))
                        {
                            RequestLicServer(Path.Combine(unitFolder, psfKey.PsfKey), prj, app,
                                logMessages);
                            logMessages.Add("	Use Creo startkey " + psfKey.PsfKey + " from unit folder");
                            fromUnit = true;
                        }

                        if (fromUnit)
                        {
                            continue;
                        }
                    }
                    if (prj.Prj.SutSyncProekeys == GTYesNo.Yes && File.Exists(Path
                            .Combine(GTAppUtil.GetStandardFolder(),
                                psfKey.PsfKey)))
                    {
                        RequestLicServer(
                            Path.Combine(GTAppUtil.GetStandardFolder(),
                                psfKey.PsfKey), prj, app,
                            logMessages);
                        logMessages.Add("	Use Creo startkey " + psfKey.PsfKey + " from standard folder");
                        continue;
                    }

                    // Last resort whatever the sync setting, so a synced key missing from every
                    // folder can still come from the app definition's location.
                    if (File.Exists(app.AppDefinition.GetPsfFile(psfKey.PsfKey)))
                    {
                        RequestLicServer(app.AppDefinition.GetPsfFile(psfKey.PsfKey), prj, app, logMessages);
                        logMessages.Add("	Use Creo startkey " + psfKey.PsfKey + " from Creo bin folder");
                        continue;
                    }
                    logMessages.Add("	Can not find Creo startkey " + psfKey.PsfKey);
                    // Deactivating removes the key from the visible list in OnDoValidate and from
                    // the automatic choice there.
                    psfKey.Active = false;
                }
                catch
                {
                    // Any exception, such as a missing license entry or a blocked license server,
                    // marks the key as unusable.
                    logMessages.Add("	Creo startkey not valid " + psfKey.PsfKey);
                    psfKey.Active = false;
                }
            }
        }



        /// <summary>
        /// Returns the string attribute of the first GTCreoLangId whose ISO three-letter code
        /// contains the given name; when First finds nothing it throws, and the catch falls back to
        /// English.
        /// </summary>
        private static string FindProeLang(string threeLetterIsoLanguageName)
        {
            var values = Enum.GetValues(typeof (GTCreoLangId));
            string pro_lang;
            try
            {
                pro_lang =
                    ((GTCreoLangId)
                        values.Cast<GTCreoLangId>()
                            .First(
                                val =>
                                    val.GetIsoThreeLetterCode()
                                        .Contains(
                                            threeLetterIsoLanguageName))).GetStringAttribute ();
            }
            catch
            {
                pro_lang = GTCreoLangId.English.GetStringAttribute();
            }
            return pro_lang;
        }

        /// <summary>
        /// Returns empty when neither a project key, a system standard key nor a key list exists.
        /// The project key wins over the system key, and both go through ResolveSetting. The
        /// resulting name is located in the project folder when syncing and the file is there,
        /// otherwise at the app definition's psf location. With a key list, the file must exist and
        /// its name must be in the list, or the result is empty.
        /// </summary>
        private static string GetPsfKey(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app)
        {
            if (prj.Prj.TxtProeKey.IsEmpty() && prj.SysEnv.ProeStdKey.IsEmpty() &&
                ((GTCreoProject)prj).PsfKeyList.Count == 0)
                return string.Empty;
            var psf = prj.Prj.TxtProeKey.IsEmpty() ? app.ResolveSetting(prj.SysEnv.ProeStdKey) : app.ResolveSetting(prj.Prj.TxtProeKey);
            var psfKeys = ((GTCreoProject)prj).PsfKeyList;
            if (psf.IsEmpty())
            {
                try
                {
                    // The user customization txtProeKey holds a key id; if the customization is
                    // missing, the value is not a number, or no key has that id, the catch leaves
                    // psf empty.
                    var customizations = GTGlobals.UserCustomization.GetCustomizations(prj.Prj.IntProjectId);
                    var customContent = customizations.First(x => x.Key == "txtProeKey");
                    var psfKey =
                        psfKeys.First(x => x.KeyId == long.Parse(customContent.Value));
                    psf = psfKey.PsfKey;
                    ((GTCreoProject)prj).SetPsfKeyInModel(psfKey);
                }
                catch
                {
                }
            }
            if (psf.IsEmpty())
                return string.Empty;
            // Only the project folder is checked here; unit and standard folders are searched
            // later by SearchPsfKey.
            var origPsf = prj.Prj.SutSyncProekeys == GTYesNo.Yes && File.Exists(Path.Combine(
                GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir),
                psf))
                ? Path.Combine(GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir),
                    psf)
                : app.AppDefinition.GetPsfFile(psf);
            if (psfKeys.Count > 0)
            {
                if (!File.Exists(origPsf))
                {
                    return string.Empty;
                }

                try
                {
                    // This test compares names case-sensitively, unlike the ignore-case match in
                    // OnDoValidate, so X.psf is rejected against a listed x.psf.
                    if (!psfKeys
                        .Select(x => x.PsfKey)
                        .Contains(Path.GetFileName(psf)))
                    {
                        return string.Empty;
                    }
                }
                catch
                {
                    return string.Empty;
                }
            }

            return origPsf;
        }

        /// <summary>
        /// Applies each ENV= line to the process environment and stores the written value in
        /// _psfKeySettings. NAME+=VAL appends ";VAL" to the current value, NAME-=VAL puts "VAL;" in
        /// front, and NAME=VAL replaces it; an unset variable just gets VAL. Example: PATH C:\a and
        /// ENV=PATH+=C:\b give PATH C:\a;C:\b, while the dictionary keeps C:\b.
        /// </summary>
        private void ReadPsfFile(string psfFile, ConcurrentBag<string> logMessages)
        {
            logMessages.Add("Start analyzing psf key " + psfFile);
            // Only lines that begin exactly with ENV= are used, and that prefix is cut off before
            // parsing.
            var envValues = ReadPsfFile(psfFile).Where(line => line.StartsWith("ENV=")).Select(line => line.Substring(4));
            foreach (var env in envValues)
            {
                string[] envSplit;
                string newEnvValue;
                if (env.Contains("+="))
                {
                    // An empty right side, as in ENV=X+=, gives an empty value, so the variable
                    // becomes its old value plus a trailing ';'.
                    envSplit = env.Split(new[] {"+="}, StringSplitOptions.RemoveEmptyEntries);
                    var value = envSplit.Length == 1 ? string.Empty : envSplit[1];
                    newEnvValue = Process.StartInfo.EnvironmentVariables[envSplit[0]] == null
                        ? value
                        : Process.StartInfo.EnvironmentVariables[envSplit[0]] + ";" + value;
                    _psfKeySettings[envSplit[0]] = value;
                }
                else if (env.Contains("-="))
                {
                    // Same as the append branch, but the new value goes in front of the current
                    // one.
                    envSplit = env.Split(new[] {"-="}, StringSplitOptions.RemoveEmptyEntries);
                    var value = envSplit.Length == 1 ? string.Empty : envSplit[1];
                    newEnvValue = Process.StartInfo.EnvironmentVariables[envSplit[0]] == null
                        ? value
                        : value + ";" + Process.StartInfo.EnvironmentVariables[envSplit[0]];
                    _psfKeySettings[envSplit[0]] = value;
                }
                else
                {
                    // Only the text between the first and second '=' becomes the value; ENV=A=B=C
                    // stores B, and ENV=A= stores an empty string.
                    envSplit = env.Split(new[] {"="}, StringSplitOptions.RemoveEmptyEntries);
                    var value = envSplit.Length == 1 ? string.Empty : envSplit[1];
                    newEnvValue = value;
                    _psfKeySettings[envSplit[0]] = value;
                }

                logMessages.Add("	Set " + envSplit[0] + " " + newEnvValue);
                Process.StartInfo.EnvironmentVariables[envSplit[0]] = newEnvValue;

            }
            // Throws KeyNotFoundException when the file lacks the license variable; OnDoValidate
            // reports that as ERR-5, and FilterPsfFileList deactivates the key.
            _origLicEntry = _psfKeySettings[_licenseKey];
            logMessages.Add("Finished analyzing psf key");
        }

        /// <summary>
        /// On any read failure it waits 10 ms and calls itself again with a higher count. When the
        /// attempt with count 200 fails, the exception is rethrown, so there are 201 attempts and
        /// at least about two seconds of waiting.
        /// </summary>
        private static IEnumerable<string> ReadPsfFile(string psfFile, int retry = 0)
        {
            try
            {
              return GTFileUtil.ReadNonBlocking(psfFile, System.Text.Encoding.ASCII);
            }
            catch
            {
                Thread.Sleep(10);
                if (retry == 200)
                    throw;
                retry++;
                return ReadPsfFile(psfFile, retry);
            }
        }

        /// <summary>
        /// Builds the feature lists, picks the server list, requires it to be non-empty, and then
        /// publishes it in the license server variable.
        /// </summary>
        private void RequestLicenses(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto,GTCreoLicenseContext> prj, GTCreoApp app, ConcurrentBag<string> logMessages)
        {
            EvaluateLicenseSettings(app);

            ValidateLicSetting(app, prj.Prj.PtcDefaultLicServer, logMessages);
            if (app.LicServers.IsEmpty())
            {
                logMessages.Add("ERROR: No License server defined.");
                throw new GTValidationException("ERR-L8", String.Format("License server is blocked, no license defined."), GTErrorObject.GTSeverity.Error);
            }

            // Overrides the value the psf file set for this variable, so a server chosen from the
            // database replaces the file's own one.
            SetEnvironmentVariable(PtcDLicenseFile, app.LicServers, logMessages);
        }

        /// <summary>
        /// Reads the psf into a throwaway log bag, so its per-line messages do not reach the
        /// project log, then requests licenses into the given log.
        /// </summary>
        private void RequestLicServer(string psfKey, IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app, ConcurrentBag<string> logMessages)
        {
            ReadPsfFile(psfKey, new ConcurrentBag<string>());
            RequestLicenses(prj, app, logMessages);
            // One message per server in the ';'-separated list, with empty parts dropped; "s1;s2;"
            // sends two messages.
            foreach (var licServer in app.LicServers.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Messenger.Default.Send(new GTAddPtcLicenseContextMessage(licServer, app.BaseLics,
                    app.Features, app.AppDefinition.Strategy.GetPfPlStatus(), app.GetLicResFile(), prj.SysEnv.TimeoutFlexserverInMilliseconds));
            }
         
        }

        /// <summary>
        /// Resolved values are collected first and written back in a second loop, so the collection
        /// is not changed while it is being enumerated.
        /// </summary>
        private void ResolveEnvVariables()
        {
            var resEnv=new Dictionary<string, string>();
            foreach (DictionaryEntry envEntry in Process.StartInfo.EnvironmentVariables)
            {
                resEnv[(string) envEntry.Key] = ((string) envEntry.Value).IsEmpty()
                    ? ""
                    : ResolveSetting((string) envEntry.Value);
            }
            foreach (var kvp in resEnv)
            {
                Process.StartInfo.EnvironmentVariables[kvp.Key] = kvp.Value;
            }
        }

        /// <summary>
        /// Without key sync the path is returned as it is. With sync, the file name is tried in the
        /// project folder, then in the unit folders from last to first, then in the standard
        /// folder, and finally at the app definition's psf location.
        /// </summary>
        private static string SearchPsfKey(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app, string psf)
        {
            if (prj.Prj.SutSyncProekeys != GTYesNo.Yes) return psf;

            // Path.GetFileName returns null only for a null path, which ends validation with
            // ERR-6.
            psf = Path.Combine(GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir),
                Path.GetFileName(psf) ?? throw new GTValidationException("ERR-6", "Psf key not given",
                    GTErrorObject.GTSeverity.Error));
            if (File.Exists(psf))
                return psf;

            if(GTGlobals.UseUnits())
            {
                // Reverse order lets the last unit folder win when several hold the file.
                foreach (var unitFolder in GTAppUtil.GetCurrentUnitFolders().Reverse())
                {
                    psf = Path.Combine(unitFolder, Path.GetFileName(psf));
                    if (File.Exists(psf))
                        return psf;
                }
            }

            psf = Path.Combine(GTAppUtil.GetStandardFolder(), Path.GetFileName(psf));
            // The app definition path is returned whether or not it exists; a missing file then
            // fails when ReadPsfFile reads it.
            return File.Exists(psf) ? psf : app.AppDefinition.GetPsfFile(Path.GetFileName(psf));
        }

        /// <summary>
        /// Sets fixed variables from the app definition, project and system settings; it runs after
        /// the working directory is known because the trail directory variables depend on it.
        /// </summary>
        private void SetCreoEnvVariables(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app, ConcurrentBag<string> logMessages)
        {
            // Keeps a machine type already set, for example by a psf file or database setting, and
            // otherwise uses x86e_win64; MC mirrors the same value.
            var proMachineType = Process.StartInfo.EnvironmentVariables["PRO_MACHINE_TYPE"] ?? "x86e_win64";
            SetEnvironmentVariable("PRO_MACHINE_TYPE", proMachineType, logMessages);
            SetEnvironmentVariable("CREOAPP_DIRECTORY", app.AppDefinition.GetInstallDir(), logMessages);
            SetEnvironmentVariable("MC", proMachineType, logMessages);
            SetEnvironmentVariable("PROE_USER_DIR", prj.Prj.TxtProeUserDir, logMessages);
            SetEnvironmentVariable("PROE_STD_KEY", prj.Prj.TxtProeKey, logMessages);
            SetEnvironmentVariable("PROE_DIR", app.AppDefinition.GetInstallDir(), logMessages);
            SetEnvironmentVariable("CREO_COMMON_FILES", app.AppDefinition.CommonFilesLocation, logMessages);
            SetEnvironmentVariable("PRO_DIRECTORY", app.AppDefinition.CommonFilesLocation, logMessages);
            SetEnvironmentVariable("GARDENOR_TRAIL_DIR", CalculateTrailDir(prj, app), logMessages);
            SetEnvironmentVariable("GARDENOR_PLOT_CONFIG_DIR", prj.SysEnv.PlotConfigDir, logMessages);
            SetEnvironmentVariable("GARDENOR_PLOT_FILE_DIR", prj.SysEnv.PlotFileDir, logMessages);
            SetEnvironmentVariable("GARDENOR_WCSRVNAME", prj.Prj.SutWcSrvName, logMessages);
            SetEnvironmentVariable("GARDENOR_WCCONTEXT", prj.Prj.SutWcContext, logMessages);
            SetEnvironmentVariable("GARDENOR_WCWS", prj.Prj.SutWcWs, logMessages);
            SetEnvironmentVariable("GARDENOR_WCCONTEXTTYPE", ((int) prj.Prj.SutWcContextType).ToString(), logMessages);
            SetEnvironmentVariable("GARDENOR_WCSRVURL", prj.Prj.SutWcSrvUrl, logMessages);
            SetEnvironmentVariable("GARDENOR_USER_LW", prj.SysEnv.UserLw, logMessages);
            SetEnvironmentVariable("GARDENOR_NET_LW", prj.SysEnv.StoolsCfgLw, logMessages);

            var licTimeout = 10000;
            // A gardenor:licTimeout argument is used only when it parses to a number from 1000 to
            // 60000; "30000" gives 30000, while "500" or "abc" (parsed as 0) keep 10000.
            if (GTAbstractGlobals.CmdArgs.ContainsKey("gardenor:licTimeout"))
            {
                int.TryParse(GTAbstractGlobals.CmdArgs["gardenor:licTimeout"], out var x);
                licTimeout = x >= 1000 && x <= 60000 ? x : licTimeout;
            }
            SetEnvironmentVariable("GT_LIC_TIMEOUT", licTimeout.ToString(), logMessages);
            SetEnvironmentVariable("GARDENOR_TRAIL_DIR_ESCAPED",  app.ResolveSetting(CalculateTrailDir(prj, app)), logMessages);
            SetEnvironmentVariable("GARDENOR_PLOT_CONFIG_DIR_ESCAPED", app.ResolveSetting(prj.SysEnv.PlotConfigDir), logMessages);
            SetEnvironmentVariable("GARDENOR_PLOT_FILE_DIR", prj.SysEnv.PlotFileDir, logMessages);
            if(!prj.Prj.PtcWfRoot.IsEmpty())
                SetEnvironmentVariable("PTC_WF_ROOT", prj.Prj.PtcWfRoot, logMessages);

            // An empty cache setting leaves PTC_WF_CACHE as it is; any other value is written
            // unchanged.
            if (prj.Prj.PtcWfCache.IsEmpty()) return;
            if (GTFileUtil.IsFullPath(prj.Prj.PtcWfCache))
                SetEnvironmentVariable("PTC_WF_CACHE", prj.Prj.PtcWfCache, logMessages);
            else if(!prj.Prj.PtcWfCache.IsEmpty())
                SetEnvironmentVariable("PTC_WF_CACHE", prj.Prj.PtcWfCache, logMessages);
            else
                SetEnvironmentVariable("PTC_WF_CACHE", Path.Combine(prj.Prj.PtcWfCache, @"Cache"), logMessages);
        }

        /// <summary>
        /// Sets the project and release variables during validation; OnBeforeDo does not repeat
        /// this call.
        /// </summary>
        private void SetCreoVariables(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app, ConcurrentBag<string> logMessages)
        {
            SetEnvironmentVariable("GARDENOR_MC", prj.SysEnv.SutMc, logMessages);
            SetEnvironmentVariable("GARDENOR_PROERELEASE", app.AppDefinition.GetProeRelease(), logMessages);
            SetEnvironmentVariable("GARDENOR_PROEDATECODE", app.AppDefinition.GetVersion(), logMessages);
            SetEnvironmentVariable("GARDENOR_PROJECT_DIR", prj.Prj.TxtApplprojectdir, logMessages);
            // A path that is rooted after resolving is kept in its unresolved form; anything else
            // is joined to the data folder, so "sub" becomes the data folder plus sub, and null
            // gives the data folder itself.
            var sutData = !prj.Prj.TxtSutData.IsEmpty() && Path.IsPathRooted(ResolveSetting(prj.Prj.TxtSutData))
                ? prj.Prj.TxtSutData
                : Path.Combine(GTCreoAppUtil.GetDataFolder(), prj.Prj.TxtSutData ?? "");
            SetEnvironmentVariable("GARDENOR_DATA", sutData, logMessages);
            SetEnvironmentVariable("GARDENOR_DATA_ESCAPED", app.ResolveSetting(sutData), logMessages);
            if (GTGlobals.UserRights.IsGtfcAdmin)
                SetEnvironmentVariable("GTFC_ADMIN", "1", logMessages);
        }

        /// <summary>
        /// Although every property is listed, only the one named tbxadmin, compared ignoring case,
        /// is written, with an empty string for null.
        /// </summary>
        private void SetEnvsFromPrj(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, ConcurrentBag<string> logMessages)
        {
            var propInfos = prj.Prj.GetType().GetProperties();

            foreach (var propInfo in propInfos.Where(x => string.Equals("tbxadmin", x.Name, StringComparison.CurrentCultureIgnoreCase)))
            {
                SetEnvironmentVariable(propInfo.Name, propInfo.GetValue(prj.Prj)?.ToString() ?? "", logMessages);
            }
        }

        /// <summary>
        /// Each alias is set only when non-empty, so an unknown user or an empty alias leaves any
        /// earlier value of that variable in place.
        /// </summary>
        private void SetEnvsUserAlias(ConcurrentBag<string> logMessages)
        {
            // The login name is lowercased before the lookup.
            var user = GTDataBase.GetInstance().GetUserByName(Environment.UserName.ToLower());
            if (user == null)
                return;

            if (!user.TxtSutAlias.IsEmpty())
                SetEnvironmentVariable("GARDENOR_USER", user.TxtSutAlias, logMessages);

            if (!user.TxtSutAliasLong.IsEmpty())
                SetEnvironmentVariable("GARDENOR_USERLONG", user.TxtSutAliasLong, logMessages);

            if (!user.TxtSutAliasShort.IsEmpty())
                SetEnvironmentVariable("GARDENOR_USERSHORT", user.TxtSutAliasShort, logMessages);
        }

        /// <summary>
        /// Without a default server id, or with id 0, the server list comes from the psf files.
        /// Otherwise the database server must have a non-empty server value and must not be locked,
        /// or ERR-L9 is raised.
        /// </summary>
        private void ValidateLicSetting(GTCreoApp app, long? defaultLicServer, ConcurrentBag<string> logMessages)
        {
            if (defaultLicServer == null || defaultLicServer == 0)
            {
                logMessages.Add("Using license server from PSF File");
                // A Dictionary lookup, so it throws KeyNotFoundException when no psf file read so
                // far set the license server variable.
                app.LicServers = _psfKeySettings[PtcDLicenseFile];
            }
            else
            {
                var licServerModel = GTDataBase.GetInstance().GetPtcLicServerById(defaultLicServer);
                // A locked server is refused even when it has a value, which stops validation for
                // this project.
                if (!licServerModel.CreoLicServer.IsEmpty() && !licServerModel.Locked)
                {
                    app.LicServers = licServerModel.CreoLicServer;
                }
                else
                {
                    logMessages.Add("ERROR: License server is blocked or empty, no license server defined.");
                    throw new GTValidationException("ERR-L9",
                        String.Format("License server is blocked, no license defined."),
                        GTErrorObject.GTSeverity.Error);
                }
            }
        }
    }
}
