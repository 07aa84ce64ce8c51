/*
 * Controls licensing for the application's licensed contexts through a native library that is
 * extracted next to the executable at construction and called by P/Invoke. CheckLicenseMode picks
 * the license server, either from a command-line argument or from the database's active main
 * servers, and greets it. Contexts are then tested, checked out or checked in against that server.
 * Any answer other than 1 is reported as an error message, and server-unavailable codes fall back
 * to a fail-safe hash from the config or to education mode. Results are published as app-status
 * messages through the MVVM Light messenger, whose registrations also recheck the mode, borrow or
 * return licenses, and close the session before shutdown. A single-slot semaphore serializes
 * native calls, so a method holding it must release it before calling another method that takes
 * it.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.License;
using GARDENOR.Shared.Config;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Lics;
using GARDENOR.Shared.Util;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.DApp.Generic;
using Shared.DB;
using Shared.DB.Enums;
using Shared.Extensions;
using Shared.License;
using Shared.Messages;
using Shared.Util;
using Shared.Starter.License;

namespace GARDENOR.License
{
    public class GTLicenseManager : IDisposable
    {
        /// <summary>
        /// This one name serves both as the file written at construction and as the DllImport
        /// target, so the extracted file and the imports must keep matching.
        /// </summary>
        private const string DllName = "gt_user_x86e_win64.dll";

        /// <summary>
        /// Records which processes hold which license contexts; AddProcessToLicContext fills it and
        /// CheckProcessHoldsLicense queries it.
        /// </summary>
        private readonly GTLicenseHolder _licHolder = new GTLicenseHolder();


        private readonly GTFlexErrorTranslate _errorTranslator;
        /// <summary>
        /// Selects between the normal and the silence variants of the native test and checkout
        /// calls.
        /// </summary>
        private readonly bool _loud;
        /// <summary>
        /// With a count of 1 the semaphore acts as a non-reentrant lock: a method that already
        /// holds it and calls another method that waits on it would block forever.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Holds the hash obtained from the config's fail-safe checkout. A non-null value means
        /// fail-safe is active, and any answer of 1 from the server clears it.
        /// </summary>
        private string _failSafeLicense;
        /// <summary>
        /// Once CheckLicense sets this flag, later CheckLicense calls return true without
        /// contacting the server, until an app-definition-built message resets it.
        /// </summary>
        private bool _isOnFailSafe;
        private string _licServer;
        public string LicServer
        {
            // Callers never see null here; the value stays empty until CheckLicenseMode chooses a
            // server.
            get { return _licServer ?? string.Empty; }
            private set { _licServer = value; }
        }



        public GTLicenseManager(bool loud)
        {
            _loud = loud;
            _errorTranslator = new GTFlexErrorTranslate();
            // A failed extraction is only logged, and construction continues.
            try
            {
                GTResourceExtractor.Extract(GARDENOR.Properties.Resources.gt_user_x86e_win64, Directory.GetParent(GTAppUtil.GetExecutable()).FullName, DllName, true);
            }
            catch (Exception ex)
            {
                Logger.Error("Can not write {0}.", DllName);
                Logger.Debug(ex);
            }

            // The first mode check runs before any message registration, so the server is chosen
            // and greeted before any message can trigger a recheck.
            CheckLicenseMode();

            Messenger.Default.Register<GTDatabaseLoaded>(this, CheckLicenseMode);
            Messenger.Default.Register<GTDbAfterSaveMessage>(this, CheckLicenseMode);
            Messenger.Default.Register<GTPreShutdownMessage>(this, UnLoad);
            Messenger.Default.Register<GTBorrowLicenseMessage>(this, BorrowLicenses);
            Messenger.Default.Register<GTReturnBorrowedLicenses>(this, ReturnBorrowedLicenses);
            Messenger.Default.Register<GTAppDefinitionBuildedMessage>(this, ResetIsOnFailSafe);
        }

        #region Interface IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                _semaphore?.Dispose();
        }

        public void AddProcessToLicContext(IGTLicenseContext licContext, GTAbstractLicenseContext starterContext, Process process)

        {
            //Is a extra license context for the starter. If CreoStarter is started
            _licHolder.Add(licContext, LicServer, process);
            // The same process is recorded under both the application context and the starter
            // context, so either can later be matched to it.
            _licHolder.Add(starterContext, LicServer, process);
        }

        public void CheckInLicense(IGTLicenseContext licContext, string srv)
        {
            // The early returns mirror the cases in which CheckOutLicense returns true without
            // calling the server.
            if (!CheckUnderLicenseControl(licContext))
                return;

            if (GTGlobals.AppStatus.Contains(GTAppStates.Education) && licContext.HasEducationLicense())
                return;

            try
            {
                _semaphore.Wait();
                // The native return code is ignored, and exceptions are logged only at debug
                // level.
                CheckinLicense(licContext.GetFeature(), licContext.GetVersion(), srv);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public bool CheckLicense(IGTLicenseContext licContext)
        {
            if (!CheckUnderLicenseControl(licContext))
                return true;
            
            var mode = GTDataBase.GetInstance().GetCurrentLicServers();
            // When no active server list is configured, the server is skipped entirely and only
            // the education license decides.
            if (!mode.Active || mode.MainServers.IsEmpty())
                return CheckEducationLic(licContext);

            var answer = -1;
            // This shortcut sits after the database lookup, so a configuration without servers
            // still takes the education path even while fail-safe is set.
            if (_isOnFailSafe)
                return true;
            try
            {
                _semaphore.Wait();
                // The server request runs on the thread pool so the caller can stop waiting after
                // the timeout; the semaphore is held for the whole wait.
                Task<int> task = Task<int>.Factory.StartNew(() => RequestServer(licContext));
                var timeout = 10000;
                if (GTGlobals.CmdArgs.ContainsKey("gardenor:licTimeout"))
                {
                    var timout = 0;
                    int.TryParse(
                        GTGlobals.CmdArgs["gardenor:licTimeout"], out timout);
                    // An override is accepted only within 1000 to 60000 ms. For example, 5000 is
                    // used, while 500, 90000 or text that does not parse (which gives 0) leave the
                    // 10000 default.
                    timeout = timout < 1000 || timout > 60000 ? timeout : timout;
                }

                // In Borrow status any timeout is replaced by 250 ms.
                timeout = GTGlobals.AppStatus.Contains(GTAppStates.Borrow) ? 250 : timeout;

                task.Wait(timeout);
                
                if (task.IsCompleted)
                    answer = task.Result;
                else
                    answer = -96;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }
            finally
            {
                _semaphore.Release();
            }

            if (answer != 1)
                Messenger.Default.Send(new GTFlexLicErrorMessage(_errorTranslator.ContainsKey(answer) ? _errorTranslator[answer] : answer.ToString()));

            if (TestAnswerServerNotAvi(answer))
            {
                Logger.Warn("License server {0} not available, try fail safe.", LicServer);
                // Because of the ||, education is tried only if fail-safe fails. The result is
                // stored in _isOnFailSafe, so it also decides later calls.
                _isOnFailSafe = CheckFailSafeLicense(licContext.GetFeature()) || CheckEducationLic(licContext);
                return _isOnFailSafe;
            }

            if (answer == 1)
            {
                _failSafeLicense = null;
                // Only after a real grant from the server are the config's stored hashes
                // regenerated for this feature.
                GTGlobals.GardenorConfig.GenerateNewHashes(licContext.GetFeature());
                Logger.Info("License found for {0} on server {1}.", licContext.GetFeature(), LicServer);
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.FullVersion));
                return true;
            }

            // When the application is not yet in education and the context refuses to switch, the
            // license is denied outright.
            if (!GTGlobals.AppStatus.Contains(GTAppStates.Education) && !licContext.SwitchToEducation())
                return false;

            if (!GTGlobals.AppStatus.Contains(GTAppStates.FullVersion))
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Education));

            var licFound = CheckEducationLic(licContext);

            if(!licFound)
                Logger.Error("Disable application {0}. No license found on server {1}.", licContext.ApplicationName, LicServer);
            else
                Logger.Info("Using education license for application {0}. No license found on server {1}.", licContext.GetFeature(), LicServer);

            return licFound;
        }

        public bool CheckOutLicense(IGTLicenseContext licContext)
        {
            try
            {
                _semaphore.Wait();

                if (!CheckUnderLicenseControl(licContext))
                    return true;
            

                if (GTGlobals.AppStatus.Contains(GTAppStates.Education) && licContext.HasEducationLicense())
                    return true;

                var answer = _loud ? CheckoutLicense(licContext.GetFeature(), licContext.GetVersion(), LicServer) : CheckoutLicense_silence(licContext.GetFeature(), licContext.GetVersion(), LicServer);

                if (answer != 1)
                    Messenger.Default.Send(new GTFlexLicErrorMessage(_errorTranslator.ContainsKey(answer) ? _errorTranslator[answer] : answer.ToString()));

                // If fail-safe is already active, an unreachable server still allows the checkout
                // without consulting the config again.
                if (TestAnswerServerNotAvi(answer) && _failSafeLicense != null)
                    return true;

                if (TestAnswerServerNotAvi(answer) && _failSafeLicense == null)
                    return CheckFailSafeLicense(licContext.GetFeature());

                if (answer != 1)
                {
                    Logger.Error("No free license for application {0} on server {1}.", licContext.ApplicationName, LicServer);
                    return false;
                }
                
                _failSafeLicense = null;
                
                // Unlike CheckLicense, which always regenerates hashes after a grant, this path
                // regenerates them only while the application is in FailSafe status.
                if (GTGlobals.AppStatus.Contains(GTAppStates.FailSafe))
                    GTGlobals.GardenorConfig.GenerateNewHashes(licContext.GetFeature());

                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.FullVersion));

                return true;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public bool CheckProcessHoldsLicense(IGTLicenseContext licContext)
        {
            return _licHolder.CheckProcessHoldsLicense(licContext);
        }

        /// <summary>
        /// Across these imports, the class treats a return value of 1 as success and maps other
        /// values to messages through _errorTranslator.
        /// </summary>
        [DllImport(DllName)]
        private static extern int BorrowLicense(string dateString, string feature, string version, string server);

        [DllImport(DllName)]
        private static extern int CheckinLicense(string feature, string version, string server);

        [DllImport(DllName)]
        private static extern int CheckoutLicense(string feature, string version, string server);

        [DllImport(DllName)]
        private static extern int CheckoutLicense_silence(string feature, string version, string server);

        // Gracefully close Down the license/debug connection the 
        // server. Pass in a true (1) to return all the features 
        // checked out.
        [DllImport(DllName)]
        private static extern int Goodbye(bool returnAllFeatures);

        // Initialize your code to use the FlexLM API including 
        // finding out if there's a license server on the
        // network and what port the server and user are running on.
        [DllImport(DllName)]
        private static extern int Greetings(string server);

        [DllImport(DllName)]
        private static extern int ReturnBorrowedLicense(string feature, string display, string server);

        // Test out a feature. This function is useful for
        // Checking to see if a license is available, and
        // then queueing until one is available.
        // This is also a quick way to determine if
        // At least Your client module is set up correctly.
        [DllImport(DllName)]
        private static extern int TestLicense(string feature, string version, string server);

        [DllImport(DllName)]
        private static extern int TestLicense_silence(string feature, string version, string server);

        internal void ReturnLicense(GTBorrowedLic lic)
        {
            // The display value is the lowercased machine name, matching the one ReturnAllLicenses
            // passes for the same feature.
            ReturnBorrowedLicense(lic.Name, Environment.MachineName.ToLower(), LicServer);
        }

        private void BorrowLicenses(GTBorrowLicenseMessage obj)
        {
            try
            {
                _semaphore.Wait();

                var borrowDate = DateTime.Now;
                // The expiry is now plus obj.Days; the invariant culture keeps the three-letter
                // month abbreviation in English whatever the user's locale.
                borrowDate = borrowDate.AddDays(obj.Days);
                // With AdvancedExt status the starter feature is borrowed as well, and the result
                // of that borrow is ignored.
                if (GTGlobals.GardeNorStati.Contains(GTGardenorStatus.AdvancedExt))
                {
                    GTStarterAppLicenseContext license = new GTStarterAppLicenseContext();
                    BorrowLicense(borrowDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture), license.GetFeature(), license.GetVersion(), LicServer);
                }
                
                var answer = BorrowLicense(borrowDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture), obj.Lc.GetFeature(), obj.Lc.GetVersion(), LicServer);
                // Only a granted borrow (1, as for the other calls) puts the application into
                // Borrow; a refusal is reported like a refused checkout.
                if (answer == 1)
                    Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Borrow));
                else
                    Messenger.Default.Send(new GTFlexLicErrorMessage(_errorTranslator.ContainsKey(answer) ? _errorTranslator[answer] : answer.ToString()));
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private void CheckBorrowing()
        {
            try
            {
                _semaphore.Wait();

                var borrowRegistry = GTRegistryReaderUtil.ReadCurrentUser(@"Software\FLEXlm License Manager\Borrow\");
                // A missing registry key, or no value name containing the marker string, means
                // nothing is borrowed and there is nothing to check.
                if (borrowRegistry == null || borrowRegistry.GetValueNames().Any(x => x.Contains("d8801022")) == false)
                    return;

                // A successful test for this context's feature confirms the borrow and sets Borrow
                // status; any other result triggers a full return.
                var licCtx = new GTCreoLicenseContext();
                var result = TestLicense(licCtx.GetFeature(), licCtx.GetVersion(), LicServer);
                if (result == 1)
                {
                    Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Borrow));
                }
                else
                {
                    // ReturnAllLicenses waits on the same semaphore, so it is released first to
                    // avoid blocking forever. It is retaken in the finally so that the outer
                    // finally's Release stays balanced.
                    _semaphore.Release();
                    try
                    {
                        ReturnAllLicenses();
                    }
                    finally
                    {
                        _semaphore.Wait();
                    }

                    // The registry is read again after the return attempt; if marker values still
                    // remain, the application drops to Education.
                    borrowRegistry = GTRegistryReaderUtil.ReadCurrentUser(@"Software\FLEXlm License Manager\Borrow\");

                    if (borrowRegistry.GetValueNames().Any(x => x.Contains("d8801022")) == false)
                        return;

                    Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Education));
                }
            }
            catch
            {
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private static bool CheckEducationLic(IGTLicenseContext licContext)
        {
            // Education status is added whenever FullVersion is missing, even when the context
            // turns out to have no education license.
            if (!GTGlobals.AppStatus.Contains(GTAppStates.FullVersion))
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Education));

            return licContext.HasEducationLicense();
        }

        private bool CheckFailSafeLicense(string file)
        {
            // This feature always passes the fail-safe check, without touching the config or the
            // status.
            if (file.Equals("gardenor_adv_ext"))
                return true;
            if (_failSafeLicense != null)
            {
                Logger.Warn("Using failsafe license.");
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.FailSafe));
                return true;
            }

            // A null result means the config holds no fail-safe entry for this feature, so the
            // application falls back to education.
            var hash = GTGlobals.GardenorConfig.CheckOutLicense(file);
            
            if (hash == null)
            {
                // The log level depends on whether a server was configured: Info when none was,
                // Error when one was set but could not be used.
                if (LicServer.IsEmpty())
                    Logger.Info("Using education mode for {0}.", file);
                else
                    Logger.Error("Using education mode for {0}.", file);

                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Education));
                return false;
            }

            Messenger.Default.Send(new GTAddAppStatus(GTAppStates.FailSafe));

            _failSafeLicense = hash.Hash;

            return true;
        }

        private void CheckLicenseMode(GTDatabaseLoaded obj)
        {
            CheckLicenseMode();
        }

        private void CheckLicenseMode(GTDbAfterSaveMessage obj)
        {
            CheckLicenseMode();
        }

        private void CheckLicenseMode()
        {
            try
            {
                _semaphore.Wait();

                if (GTGlobals.CmdArgs.ContainsKey("gardenor:licServer"))
                {
                    // A server given on the command line overrides the database and sets
                    // FullVersion at once, without asking the server for a license.
                    LicServer = GTGlobals.CmdArgs.GetCmdArg("gardenor:licServer");
                    Greetings(LicServer);
                    Messenger.Default.Send(new GTAddAppStatus(GTAppStates.FullVersion));
                }
                else
                {
                    var mode = GTDataBase.GetInstance().GetCurrentLicServers();
                    if (mode.Active && !mode.MainServers.IsEmpty())
                    {
                        LicServer = mode.MainServers;
                        Greetings(LicServer);
                    }
                    else
                        Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Education));
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }
            finally
            {
                _semaphore.Release();
            }

            // This runs after the semaphore is released, because CheckBorrowing takes it itself.
            CheckBorrowing();
        }

        /// <summary>
        /// Admin status bypasses every license check, regardless of the context.
        /// </summary>
        private static bool CheckUnderLicenseControl(IGTLicenseContext licContext) => GTGlobals.AppStatus.Contains(GTAppStates.Admin) == false && licContext.IsUnderLicenseControl();

        private int RequestServer(IGTLicenseContext licContext)
        {
            return _loud
                ? TestLicense(licContext.GetFeature(), licContext.GetVersion(), LicServer)
                : TestLicense_silence(licContext.GetFeature(), licContext.GetVersion(), LicServer);
        }

        private void ResetIsOnFailSafe(GTAppDefinitionBuildedMessage obj)
        {
            _isOnFailSafe = false;
        }

        private void ReturnAllLicenses()
        {
            try
            {
                _semaphore.Wait();

                // First, a borrowed-license return is attempted for the feature of every instance
                // GTClassUtil finds for this type; those results are ignored.
                var context = GTClassUtil.GetInstancesForType<GTAbstractFlexLicensedContext>(typeof(GTAbstractFlexLicensedContext));

                foreach (var fileInfo in context)
                {
                    ReturnBorrowedLicense(fileInfo.GetFeature(), Environment.MachineName.ToLower(), LicServer);
                }

                var borrowRegistry = GTRegistryReaderUtil.ReadCurrentUser(@"Software\FLEXlm License Manager\Borrow\");

                // Next come registry value names containing the marker string. A name that splits
                // on '-' into exactly three parts, the third starting with "gt", yields that third
                // part as the feature to return; other names are skipped.
                foreach (var splitted in borrowRegistry
                    .GetValueNames()
                    .Where(x => x.Contains("d8801022"))
                    .Select(valueName => valueName.Split(new[] { '-' }))
                    .Where(splitted => splitted.Length == 3)
                    .Where(splitted => splitted[2].StartsWith("gt")))
                {
                    
                    var success = ReturnBorrowedLicense(splitted[2], Environment.MachineName.ToLower(), LicServer);
                    if (success == 1)
                    {
                        continue;
                    }
                        
                    var error = _errorTranslator.ContainsKey(success) ? _errorTranslator[success] : "unknown";
                    Logger.Error("Return of {0} failed with error: {1}", splitted[2], error);
                }

                // Any marker value still containing "2-gt" counts as a failed return: the user is
                // told, and the method exits early, so Borrow status is kept.
                if (borrowRegistry.GetValueNames().Any(x => x.Contains("d8801022") && x.Contains("2-gt")))
                {
                    Messenger.Default.Send(new GTAskUserMessage("GT_Flex_Return_Borrow_Error_Title", "GT_Flex_Return_Borrow_Error_Msg", MessageDialogStyle.Affirmative, GTAskUserMessage.OkCancelDialogSettings));
                    return;
                }
            }
            catch
            {
                // Any exception likewise exits without changing the status, and the finally still
                // releases the semaphore.
                return;
            }
            finally
            {
                _semaphore.Release();
            }

            // Only a pass with no leftover entries removes Borrow and restores FullVersion.
            GTGlobals.AppStatus.RemoveBorrow();
            Messenger.Default.Send(new GTAddAppStatus(GTAppStates.FullVersion));
        }

        private void ReturnBorrowedLicenses(GTReturnBorrowedLicenses obj)
        {
            ReturnAllLicenses();
        }

        private static bool TestAnswerServerNotAvi(int answer)
        {
            // These three codes are the only ones treated as an unreachable server and so lead to
            // the fail-safe path; -96 is also the local timeout marker from CheckLicense.
            return answer == -96 ||
                   answer == -139 ||
                   answer == -15;
        }

        private void UnLoad(GTPreShutdownMessage obj)
        {
            try
            {
                // The semaphore keeps the shutdown call from interleaving with any other native
                // call still in progress.
                _semaphore.Wait();
                Goodbye(true);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
