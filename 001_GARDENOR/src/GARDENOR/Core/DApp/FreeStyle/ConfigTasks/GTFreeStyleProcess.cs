/*
 * Prepares and launches the process of a free-style application project. OnDoValidate sets the
 * process environment and working directory, and marks the app with an error when a rooted
 * executable path does not exist. OnDo then writes a start batch file to a temporary location,
 * sets the command arguments and hands the batch file to the start behavior. Admin mode skips
 * validation entirely.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.ConfigTasks;
using GARDENOR.Shared.DApp.FreeStyle.UI;
using GARDENOR.Shared.DB.DTO;
using Shared;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.AppStatus;
using Shared.Util;

namespace GARDENOR.Core.DApp.FreeStyle.ConfigTasks
{
    public class GTFreeStyleProcess : GTUnlicensedProcessTask<GTFreeStyleApp, GTFreeStyleProjectDto, GTTblSystemEnvDto, GTFreeStyleInfoViewModel>
    {
        protected override void OnDoValidate(IGTBasicProject<GTFreeStyleProjectDto, GTTblSystemEnvDto, GTUnlicensedAutoProjectContext> prj, GTFreeStyleApp app)
        {
            // In admin mode no environment is configured and no executable check is made.
            if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
                return;
            // The bag starts with two header lines, so entries added by SetSutEnvVariables come
            // after them.
            var failures = new ConcurrentBag<string> { "**********", "\tStart configure creo process environment" };
            base.OnDoValidate(prj, app);
            SetSutEnvVariables(prj, prj.SysEnv, app, failures);
            // An empty or missing working directory falls back to the user's home directory, so
            // the process is not started in a folder that does not exist.
            if (Process.StartInfo.WorkingDirectory.IsEmpty())
            {
                Process.StartInfo.WorkingDirectory = GTAppUtil.GetUserHome();
            }
            else if (!GTFileUtil.DirectoryExists(Process.StartInfo.WorkingDirectory))
            {
                Process.StartInfo.WorkingDirectory = GTAppUtil.GetUserHome();
                Logger.Warn("Working Directory {0} not found, fall back to {1}",
                    Process.StartInfo.WorkingDirectory, GTAppUtil.GetUserHome());
            }
            var executable = app.ResolveSetting(app.GetExecutionFile());
            // Only rooted paths are checked; a relative name such as a bare program name passes
            // without a file check.
            if (Path.IsPathRooted(executable) && !File.Exists(executable))
                app.SetError(new GTErrorObject("-2", "Executable not found", GTErrorObject.GTSeverity.Error));
        }

        public override void OnDo(IGTBasicProject<GTFreeStyleProjectDto, GTTblSystemEnvDto, GTUnlicensedAutoProjectContext> prj, GTFreeStyleApp app)
        {
            prj.SendProgressDetail("Starting FreeStyle");
            var batLocation = GetTempFile();
            // GARDENOR_DATA passes the project's resolved DataDir to the started process.
            SetEnvironmentVariable("GARDENOR_DATA", ResolveSetting(prj.Prj.DataDir));
            Logger.Info("Starting with command {0}", app.GetExecutionFile());
            Logger.Info("Starting with command args {0}", prj.Prj.CommandArgs);
            Logger.Info("Working directory: {0}", app.GetExecutionDir());
            Logger.Info("Start batch : {0}", batLocation);
            var logFile = Path.Combine(GTAppUtil.GetUserHome(), GTAbstractGlobals.LogfileName);

            var javaHome = GTAppUtil.GetProjectFolder(prj.Prj.ProjectDir);
            var blockingHosts = string.Empty;
            var mdmodelPath = string.Empty;
            WriteBatchFile(prj.SysEnv.EnableStopBatches == GTYesNo.Yes,
                app.GetExecutionDir(),
                batLocation, app.GetExecutionFile(), logFile, javaHome, blockingHosts, 
                new List<string>(0), mdmodelPath, string.Empty);
            // Collapses doubled separators and drops a trailing one. For example, "C:\a;;C:\b;"
            // becomes "C:\a;C:\b".
            Process.StartInfo.EnvironmentVariables["PATH"] = Process.StartInfo.EnvironmentVariables["PATH"].Replace(";;", ";")
                .TrimEnd(';');
            Process.StartInfo.Arguments = prj.Prj.CommandArgs;
            try
            {
                // The start behavior runs the batch file, not the executable directly, and uses
                // the resolved WorkingDir as its directory.
                var cmd = new GTStartBehavior<GTUnlicensedAutoProjectContext>(prj.Prj.IntId, prj.LicenseContext,
                    app.ResolveSetting(prj.Prj.WorkingDir), batLocation, string.Empty,
                    GTAppStates.DoNotSend, "", prj.SendProgressDetail);
                // A missing valid license ends the start quietly: the exception is caught, and the
                // started message is not logged.
                OnDo(cmd, prj.StarterLicenseContext);
                Logger.Info("FreeStyle started");
            }
            catch (GTHasNoValidLicenseException)
            {
            }
        }
    }
}
