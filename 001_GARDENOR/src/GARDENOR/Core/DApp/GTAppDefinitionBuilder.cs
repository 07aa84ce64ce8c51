/*
 * Scans for application definitions in response to messenger events and fills the shared
 * definition registry. The builder listens for the application status message only until the Init
 * state arrives, then subscribes to load and forced-reload requests. Database-loaded notifications
 * are subscribed only after the first scan finishes. ReadDefinitions does the work: it marks the
 * validation status, instantiates every IGTDefinitionBuilder and stores what each returns. It
 * always finishes by announcing GTAppDefinitionBuildedMessage, which the project builder consumes
 * to build projects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.Messages;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.Const;
using Shared.DApp.Generic;
using Shared.Extensions;
using Shared.Messages;
using Shared.Util;

namespace GARDENOR.Core.DApp
{
    public class GTAppDefinitionBuilder : IDisposable
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly SemaphoreSlim _semaphore;
        /// <summary>
        /// True while a scan is under way; it is checked and set under the semaphore, so a second
        /// request returns early instead of scanning twice.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Time of the last finished scan; MinValue lets the first database-loaded throttle check
        /// pass.
        /// </summary>
        private DateTime _lastValidation = DateTime.MinValue;

        public GTAppDefinitionBuilder()
        {
            _semaphore = new SemaphoreSlim(1);
            Messenger.Default.Register<GTAddAppStatus>(this, Init);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                _semaphore?.Dispose();
        }

        private void Create(GTLoadProjectsMessage o)
        {
            ReadDefinitions(false);
        }

        private void Create(GTDatabaseLoaded o)
        {
            // Throttle is in minutes: if the last scan was 3 minutes ago and Throttle is 5, the
            // request is dropped.
            if (((DateTime.Now - _lastValidation).TotalMinutes < o.Throttle))
                return;
            ReadDefinitions(false, o.Callback);
        }

        private void ForceCreate(GTForceAppDefReloadMessage obj)
        {
            ReadDefinitions(true);
        }

        private void Init(GTAddAppStatus obj)
        {
            // Other status changes are ignored; after Init it unregisters itself, so the
            // subscriptions below are made only once.
            if (obj.NewState != GTAppStates.Init) return;
            Messenger.Default.Register<GTLoadProjectsMessage>(this, Create);
            Messenger.Default.Register<GTForceAppDefReloadMessage>(this, ForceCreate);
            Messenger.Default.Unregister<GTAddAppStatus>(this, Init);
        }

        private void ReadDefinitions(bool force, Action callback = null)
        {
            _semaphore.Wait(100);
            if (_isRunning)
            {
                _semaphore.Release();
                return;
            }
            try
            {
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Validation));
                _isRunning = true;
                _semaphore.Release();
                // When a unit change is in progress the scan is skipped, but the finally block
                // still runs, so the built message is sent and the handlers are registered again.
                if (GTGlobals.AppStatus.Contains(GTAppStates.ChangeUnit))
                {
                    _isRunning = false;
                    return;
                }

                // These are unsubscribed during the scan so that load and database notifications
                // arriving meanwhile do not start further scans; the finally block subscribes them
                // again.
                Messenger.Default.Unregister<GTLoadProjectsMessage>(this);
                Messenger.Default.Unregister<GTDatabaseLoaded>(this);

                GTGlobals.ResetSystemEnvs();
                Messenger.Default.Send(new GTLoadSettingsBeforeValidationMessage());
                Logger.Info("Start scanning for applications");

                var borrowInfo = SimpleIoc.Default.GetInstance<GARDENOR.ViewModel.GTBorrowInfo>();
                borrowInfo.Fetch();

                var registry = GTAppDefinitionRegistry.GetRegistry();
                var projectDefinitions = GTClassUtil.GetInstancesForType<IGTDefinitionBuilder>(typeof(IGTDefinitionBuilder));
                foreach (IGTDefinitionBuilder projectDefinition in projectDefinitions)
                {
                    try
                    {
                        // A builder that returns null or throws contributes an empty list, so one
                        // failing builder does not stop the others.
                        registry.StoreDefinition(projectDefinition.Create() ?? new List<IGTAppDefinition>());
                    }
                    catch
                    {
                        registry.StoreDefinition(new List<IGTAppDefinition>());
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while scanning for projects.");
                Messenger.Default.Send(new GTProjectValidationFinished());
                Messenger.Default.Send(new GTCloseProgressDialogMessage(GTShowMessageConst.Project));
            }
            finally
            {
                Messenger.Default.Send(new GTAppDefinitionBuildedMessage(force, callback));
                Messenger.Default.Register<GTLoadProjectsMessage>(this, Create);
                Messenger.Default.Register<GTDatabaseLoaded>(this, Create);
                Logger.Info("Finished scanning for applications");
                _lastValidation = DateTime.Now;
                _isRunning = false;
            }
        }
    }
}
