/*
 * Starts an external program from a batch file once the license manager accepts the license.
 * Outside Education mode it also checks out a license first. It then tries to find the newly
 * started process by name and registers it with the license context. Start wraps the whole path:
 * StartProcess launches the batch file, takes a snapshot of same-named processes and polls for a
 * new one, and WaitForSplashScreen then polls that process's window count. License failures and
 * other exceptions both end in Close(), and afterwards the batch file is deleted when requested,
 * except in Debug state.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.Util;
using MahApps.Metro.Controls.Dialogs;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.Messages;
using Shared.License;
using Shared.Const;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Util;

namespace GARDENOR.Shared.DApp.Generic.ConfigTasks
{
    /// <summary>
    /// Inherits Process so the batch file runs through this instance's own StartInfo and Start().
    /// </summary>
    public class GTLicensedProcess<Lc> : Process where Lc : GTAbstractLicenseContext
    {

        readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        public void Start(GTStartBehavior<Lc> behavior, GTAbstractLicenseContext starterContext, bool delete)
        {
            StartInfo.FileName = behavior.StartBatchFile;
            try
            {
                // A failed check is turned into GTHasNoValidLicenseException so it shares the
                // handler below with the same exception thrown from StartProcess, such as a
                // refused checkout.
                if (GTGlobals.LicenseManager.CheckLicense(behavior.LicenseContext))
                    StartProcess(behavior, starterContext);
                else
                    throw new GTHasNoValidLicenseException();
            }
            catch (GTHasNoValidLicenseException)
            {
                _logger.Error("No valid license found for {0}", behavior.LicenseContext.ApplicationName);
                Close();
                // The user sees a no-valid-license dialog; this also follows the
                // missing-process-name case in StartProcess, which throws the same exception type.
                Messenger.Default.Send(new GTAskUserMessage("Dialog_No_Valid_Lic",
                    "Dialog_No_Valid_Lic_Info", null, behavior.LicenseContext.ApplicationName,
                    MessageDialogStyle.Affirmative, GTAskUserMessage.OkCancelDialogSettings));
            }
            catch (Exception e)
            {
                _logger.Debug(e);
                _logger.Error("Error while starting {0}. Cause: {1}", behavior.LicenseContext.ApplicationName, e.Message);
                Close();
            }
            finally
            {
                // Runs on success and on failure; in Debug state the batch file is kept even when
                // delete is true.
                if (delete && !GTGlobals.AppStatus.Contains(GTAppStates.Debug))
                    GTFileUtil.Delete(behavior.StartBatchFile, true);
            }
        }

        private void StartProcess(GTStartBehavior<Lc> behavior, GTAbstractLicenseContext starterContext)
        {
            // This is an exact type match, so only a GTUnlicensedAutoProjectContext itself, not a
            // subclass, may start without a process name; licensed starts need the name to find
            // the process that is added to the license context.
            if (behavior.ProcessName == null &&
                behavior.LicenseContext.GetType() != typeof(GTUnlicensedAutoProjectContext))
            {
                Messenger.Default.Send(new GTAskUserMessage(
                    "Global_Empty",
                    "Global_Empty",
                    "Lieber Entwickler.....",
                    "Wenn eine Lizenz gezogen werden soll, muss auch ein Process Name angegeben werden. Du Depp!!",
                    MessageDialogStyle.Affirmative));

                throw new GTHasNoValidLicenseException();
            }

            // Set before Start() so the Exited event can be raised for this process.
            EnableRaisingEvents = true;
            // In Education state no license is checked out; a refused checkout aborts before
            // anything is launched.
            if (!GTGlobals.AppStatus.Contains(GTAppStates.Education))
                if (!GTGlobals.LicenseManager.CheckOutLicense(behavior.LicenseContext))
                    throw new GTHasNoValidLicenseException();

            Start();

            // A null name reaches this point only for the unlicensed context; nothing is tracked
            // then.
            if (behavior.ProcessName == null) return;

            // Both arrays are taken right after launch; the loop below keeps refreshing
            // differenceQuery and compares it with this snapshot using GTProcessComparator.
            Process[] processesByName = Process.GetProcessesByName(behavior.ProcessName);

            Process[] differenceQuery = Process.GetProcessesByName(behavior.ProcessName);

            behavior.SendProgressMessage(behavior.ProgressMessage);


            // Close() releases this component's resources for the launched batch process; it does
            // not end that process.
            Close();

            if (behavior.FoundStatus != GTAppStates.DoNotSend)
                Messenger.Default.Send(new GTAddAppStatus(behavior.FoundStatus));

            try
            {
                // Polls up to Timeout/200 times while no new same-named process is present; with
                // the default of 50000 ms that is 250 rounds of 200 ms. Without
                // WaitForSplashScreen it sleeps 250 ms once and leaves, and a Timeout under 200
                // skips the loop.
                for (var i = 0;
                    i < behavior.Timeout / 200 &&
                    differenceQuery.Except(processesByName, new GTProcessComparator()).Count() == 0;
                    i++)
                {
                    if (!behavior.WaitForSplashScreen)
                    {
                        Thread.Sleep(250);
                        break;
                    }

                    Thread.Sleep(200);
                    differenceQuery = Process.GetProcessesByName(behavior.ProcessName);
                }

                // With no same-named process at all, nothing is registered; if processes exist but
                // none is new, ElementAt(0) throws and the catch below only logs it at Debug
                // level.
                if (differenceQuery.Length == 0) return;

                var runningProcesses = differenceQuery.Except(processesByName, new GTProcessComparator()).ElementAt(0);

                WaitForSplashScreen(behavior, runningProcesses);

                // Registers the found process against both the started license context and the
                // starter's context.
                GTGlobals.LicenseManager.AddProcessToLicContext(behavior.LicenseContext, starterContext, runningProcesses);
            }
            catch (Exception e)
            {
                _logger.Debug(e);
            }
        }

        private void WaitForSplashScreen(GTStartBehavior<Lc> behavior, Process runningProcesses)
        {
            // Returns at once unless WaitForSplashScreen is set.
            if (!behavior.WaitForSplashScreen) return;
            try
            {
                var numDownXlWindows = GTWindowHandleInfoUtil.GetOpenWindowsFromPid(runningProcesses.Id);

                // Waits until the process has more windows than ScreenCount, checking every 100 ms
                // up to Timeout/100 times; for example, ScreenCount 1 and Timeout 50000 mean
                // waiting for a second window over at most 500 checks.
                for (var i = 0;
                    i < behavior.Timeout / 100 &&
                    numDownXlWindows.Count <= behavior.ScreenCount;
                    i++)
                {
                    Thread.Sleep(100);
                    numDownXlWindows = GTWindowHandleInfoUtil.GetOpenWindowsFromPid(runningProcesses.Id);
                }
            }
            catch (Exception e)
            {
                // If the process has already exited, its exit code is logged instead of the
                // exception.
                if (runningProcesses.HasExited)
                    _logger.Error("Process has exited with code: {0}", runningProcesses.ExitCode);
                else
                    _logger.Error(e, "Error while waitng for Splashscreen.");
            }
        }
    }
}
