/*
 * Turns the scanned application definitions into projects and starts projects requested by name
 * from outside. When GTAppDefinitionBuildedMessage arrives in the Init state, it builds projects
 * either on the calling thread (worker mode) or inside a progress dialog on a background task. A
 * build resets grouping and status data, settles the advanced-extension license flag and may load
 * LDAP groups. It then runs every generic project builder in parallel and hands the results to
 * GTProjectRegistry. Finally it closes the dialog, removes the Validation status that the
 * definition scan added, and checks the subscription license back in when appropriate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DApp;
using GARDENOR.Shared.Ldap;
using GARDENOR.Shared.Logging;
using GARDENOR.Shared.Messages;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.Const;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.DApp.Interfaces;
using Shared.DB.Enums;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;
using Shared.Starter.License;
using Shared.Util;
using GARDENOR.ViewModel;

namespace GARDENOR.Core.DApp
{
    public class GTProjectBuilder
    {
        private readonly GTGroupingViewModel _groupingViewModel;
        private readonly List<IGTGenericProjectBuilder> _prjBuilder;
        /// <summary>
        /// Populated only outside Admin and Worker modes when ShowLics is Yes; BuildProjects
        /// decides this again on each build.
        /// </summary>
        private List<IGTDAppLicManager> _licManagers;

        public GTProjectBuilder()
        {
            Messenger.Default.Register<GTAppDefinitionBuildedMessage>(this, Init);
            Messenger.Default.Register<GTStartProjectMessage>(this, StartFromExternal);

            _prjBuilder = GTClassUtil.GetInstancesForProjectBuilder<IGTGenericProjectBuilder>();
            // The instance is fetched without being kept, so the registry is created before any
            // build or external start uses it.
            SimpleIoc.Default.GetInstance<GTProjectRegistry>();
            _groupingViewModel = SimpleIoc.Default.GetInstance<GTGroupingViewModel>();
            if (!GTGlobals.AppStatus.Contains(GTAppStates.Admin) &&
                !GTGlobals.AppStatus.Contains(GTAppStates.Worker) &&
                GTGlobals.SystemEnv.ShowLics == global::Shared.Enums.SUT.GTYesNo.Yes)
                _licManagers = GTClassUtil.GetInstancesForType<IGTDAppLicManager>(typeof(IGTDAppLicManager));
        }

        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly IGTLicenseContext LicContext = new GTStarterAppLicenseContext();

        private void BuildProjects(GTAppDefinitionBuildedMessage obj)
        {
            Logger.Info("Start building projects");

            _groupingViewModel.Reset();
            GTGlobals.ResetGardenorStati();
            // Loads license managers when licences should be shown and none are loaded yet; clears
            // them for non-admin sessions once ShowLics is no longer Yes.
            if (!GTGlobals.AppStatus.Contains(GTAppStates.Admin) &&
                !GTGlobals.AppStatus.Contains(GTAppStates.Worker) &&
                GTGlobals.SystemEnv.ShowLics == global::Shared.Enums.SUT.GTYesNo.Yes && _licManagers == null)
                _licManagers = GTClassUtil.GetInstancesForType<IGTDAppLicManager>(typeof(IGTDAppLicManager));
            else if (!GTGlobals.AppStatus.Contains(GTAppStates.Admin) && GTGlobals.SystemEnv.ShowLics != global::Shared.Enums.SUT.GTYesNo.Yes)
                _licManagers = null;
            // Evaluation short-circuits: Admin, Worker and Education sessions count as licensed
            // without a checkout, and only other sessions try to check out the advanced-extension
            // license.
            GTGlobals.HasAdvExtLic = GTGlobals.AppStatus.Contains(GTAppStates.Admin) ||
                                     GTGlobals.AppStatus.Contains(GTAppStates.Worker) ||
                                     GTGlobals.AppStatus.Contains(GTAppStates.Education) ||
                                     GTGlobals.LicenseManager.CheckOutLicense(LicContext);
            if (GTGlobals.GardeNorStati.Contains(GTGardenorStatus.AdvancedExt) &&
                !GTGlobals.AppStatus.Contains(GTAppStates.Admin) &&
                !GTGlobals.AppStatus.Contains(GTAppStates.Worker))
            {
                Logger.Info("gardenor_adv_ext is needed");
                Logger.Info(GTGlobals.HasAdvExtLic ? "Success: Checkout gardenor_adv_ext" : "Failed: Checkout gardenor_adv_ext");
                Messenger.Default.Send(new GTSubscriptionStatusChangedMessage());
            }
            try
            {
                // LDAP groups are fetched only when sync is enabled and the database defines LDAP
                // queries; any failure is logged and the build continues without LDAP.
                if (!GTGlobals.AppStatus.Contains(GTAppStates.SyncDisabled) && GARDENOR.Shared.DB.GTDataBase.GetInstance().HasLdapQueries()) GTLdapRequester.GetGroupsForCurrentUser();
            }
            catch (Exception e)
            {
                Logger.Warn("Problem with LDAP occured. LDAP can not be used.");
                Logger.Debug(e);
            }

            // A concurrent queue is used because the builders add to it from parallel threads.
            ConcurrentQueue<IGTGenericProject> projects = new ConcurrentQueue<IGTGenericProject>();
            GTAutoProjectIds.GetInstance().Reset();

            // Each builder runs on its own worker; an exception from one is logged at debug level,
            // and only that builder's projects are missing.
            Parallel.ForEach(_prjBuilder, prjBuilder =>
            {
                try
                {
                    projects.AddRange(prjBuilder.Create(obj.Force));
                }
                catch (Exception e)
                {
                    Logger.Debug(e);
                }
            });

            SimpleIoc.Default.GetInstance<GTProjectRegistry>().AddAllProjects(projects.ToList());

            Logger.Debug("Send Close Project Dialog");
            Messenger.Default.Send(new GTProjectValidationFinished());
            Messenger.Default.Send(new GTCloseProgressDialogMessage(GTShowMessageConst.Project));
            // Pairs with the Validation status that GTAppDefinitionBuilder added when the scan
            // started.
            Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.Validation));
            GTProjectLogger.GetInstance().LogAllProjects();
            Logger.Info("Finished building projects. Found {0}", projects.Count);
        }

        private void DoValidateProjects(GTAppDefinitionBuildedMessage obj)
        {
            // Worker mode builds on the calling thread without a dialog; otherwise the build runs
            // on a thread-pool task started by the progress dialog's action. In both paths the
            // message callback runs even if the build fails, followed by the license release.
            if (GTGlobals.AppStatus.Contains(GTAppStates.Worker))
            {
                try
                {
                    BuildProjects(obj);
                }
                catch (Exception e)
                {
                    Logger.Debug(e);
                }
                finally
                {
                    obj.InvokeCallback();
                }
                ReleaseSubscriptionLicense();
            }
            else
            {
                Messenger.Default.Send(new GTOpenProgressDialogMessage(GTShowMessageConst.Project, GTLangUtil.GetTranslation("Loading_projects"),
                    () => Task.Run(() =>
                    {
                        try
                        {
                            BuildProjects(obj);
                        }
                        catch (Exception e)
                        {
                            Logger.Debug(e);
                        }
                        finally
                        {
                            obj.InvokeCallback();
                        }
                        ReleaseSubscriptionLicense();
                    })));
            }
        }

        private void Init(GTAppDefinitionBuildedMessage obj)
        {
            // Builds only while the Init status is set; definition scans that finish in other
            // states produce no project build here.
            if (!GTGlobals.AppStatus.Contains(GTAppStates.Init)) return;
            DoValidateProjects(obj);
        }

        private static void ReleaseSubscriptionLicense()
        {
            try
            {
                // No check-in happens when CheckProcessHoldsLicense reports true or when no
                // advanced-extension license was granted.
                if (GTGlobals.LicenseManager.CheckProcessHoldsLicense(LicContext)) return;
                if (!GTGlobals.HasAdvExtLic) return;
                Logger.Info("Check in gardenor_adv_ext");
                GTGlobals.LicenseManager.CheckInLicense(LicContext, GTGlobals.LicenseManager.LicServer);
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
        }

        private static void StartFromExternal(GTStartProjectMessage obj)
        {
            try
            {
                var registry = SimpleIoc.Default.GetInstance<GTProjectRegistry>();
                Logger.Info("Searching prj {0}", obj.ProjectName);
                var context = new GTStarterAppLicenseContext();
                // Names are matched without regard to case; First throws when nothing matches and
                // the catch below discards that, so an unknown name starts nothing.
                IGTGenericProject project = registry.First(x =>
                {
                    Logger.Info("Curr prj {0} - Search for {1}", x.PrjName, obj.ProjectName);
                    return string.Equals(x.PrjName, obj.ProjectName, StringComparison.OrdinalIgnoreCase);
                });
                // Creo projects get a license checked out on the new context before they start.
                if (project is Creo.GTCreoProject) GTGlobals.LicenseManager.CheckOutLicense(context);
                project?.Start(context);
            }
            catch
            {
            }
        }
    }
}
