/*
 * Builds the launcher's free-style application projects from stored project records. DoCreate
 * picks which records to load from the command-line project arguments, or all records when neither
 * argument is given. It turns each record into a project through CalculateProject, which filters
 * by lock state and user rights outside admin mode. It then may auto-start one project, at most
 * once per builder instance. DoCreateOne builds a single project from one record without those
 * checks and registers it in the shared project registry. Failures while building a project are
 * written to the per-project log, and that project is left out instead of aborting the whole run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.Logging;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Messages;
using NLog;
using Shared;
using Shared.Const;
using Shared.DApp.Generic;
using Shared.DApp.Generic.Interfaces;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.AppStatus;
using Shared.Messages;
using Shared.Starter.License;
using Environment = System.Environment;

namespace GARDENOR.Core.DApp.FreeStyle.Builder
{
    [GTProjectBuilder]
    internal class
        GTFreeStyleProjectBuilder : GTAbstractProjectBuilder<GTUnlicensedAutoProjectContext,
            GTAlwaysActiveContext, GTFreeStyleProjectDto>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set on the first auto-start attempt, so later DoCreate calls on the same builder never
        /// try to auto-start again.
        /// </summary>
        private bool _wasAutoStarted;

        public GTFreeStyleProjectBuilder() : base(new GTUnlicensedAutoProjectContext(), new GTAlwaysActiveContext())
        {
        }

        public override List<IGTGenericProject> DoCreate(bool force)
        {
            var project = GetProjectFromCmdArgs();
            var projectUi = GetProjectUiFromCmdArgs();
            // With neither project argument, every stored free-style project is loaded; otherwise
            // the list starts empty and only named projects are added. A project named by both
            // arguments is matched twice and so appears twice in the list.
            var prjs = project.IsEmpty() && projectUi.IsEmpty() ? GTDataBase.GetInstance().GetFreeStyleProjects() : new List<GTFreeStyleProjectDto>();
            if (!project.IsEmpty())
                prjs.AddRange(GTDataBase.GetInstance().GetFreeStyleProjects().Where(x => string.Equals(x.ProjectName, project, StringComparison.OrdinalIgnoreCase)));
            // The UI argument is a comma-separated list matched case-insensitively. One space on
            // either side of a comma is stripped first, so "A , B" becomes "A, B", then "A,B", and
            // splits into A and B.
            if (!projectUi.IsEmpty())
                prjs.AddRange(GTDataBase.GetInstance().GetFreeStyleProjects().Where(x => projectUi.Replace(" ,", ",").Replace(", ", ",").Split(',').Contains(x.ProjectName, StringComparer.OrdinalIgnoreCase)));
            var result = new List<IGTGenericProject>();
            foreach (var p in prjs)
            {
                // A progress message naming each project is sent before it is built, so listeners
                // can show which project is being processed.
                Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.Project, p.ProjectName));
                CalculateProject(p, result);
            }
            // Runs after all projects are built, so the auto-start lookup sees the full result
            // list.
            CheckAutoStartPrj(result, project);
            return result;
        }

        public override IGTGenericProject DoCreateOne(GTFreeStyleProjectDto prj)
        {
            // Uses the stored system environment with key 1 instead of the global one used by
            // CalculateProject; lock state and user rights are not checked on this path.
            var gardenorSysEnv = GTDataBase.GetInstance().GetSystemEnv(1);
            var sysEnv = new GTTblSystemEnvDto();
            try
            {
                var app = new GTFreeStyleAppDefinition(prj.WorkingDir, prj.Executable);
                // Merging into a fresh object leaves the stored environment as it is. If
                // construction fails before this line, the error log shows the empty environment.
                sysEnv = sysEnv.MergeSystemEnvs(gardenorSysEnv);
                var project = new GTFreeStyleProject(new GTFreeStyleApp(app), prj, sysEnv,
                    new GTUnlicensedAutoProjectContext());
                // The project is registered before it is returned. On failure nothing is
                // registered, and null is returned after logging.
                SimpleIoc.Default.GetInstance<GTProjectRegistry>().StoreProject(project);
                return project;
            }
            catch (Exception e)
            {
                LogProjectError(prj, sysEnv, e);
                return null;
            }
        }


        /// <summary>
        /// Builds one project and appends it to prjs. A skipped or failing record leaves prjs
        /// unchanged, and failures are logged instead of thrown.
        /// </summary>
        private static void CalculateProject(GTFreeStyleProjectDto p, ICollection<IGTGenericProject> prjs)
        {
            var prj = p;
            var sysEnv = new GTTblSystemEnvDto();
            try
            {
                // In admin mode, locked and restricted projects are kept, the environment stays
                // unmerged and the shared record is used directly.
                if (!GTGlobals.AppStatus.Contains(GTAppStates.Admin))
                {
                    if (CheckSkipPrj(prj))
                        return;
                    sysEnv = sysEnv.MergeSystemEnvs(GTGlobals.SystemEnv);
                    // Outside admin mode the project gets its own copy of the record, so changes
                    // made through the project do not reach the record read from the database.
                    prj = (GTFreeStyleProjectDto)prj.Clone();
                }
                // Reads WorkingDir and Executable from the original record; the clone holds the
                // same values at this point.
                var app = new GTFreeStyleAppDefinition(p.WorkingDir, p.Executable);
                var project = new GTFreeStyleProject(new GTFreeStyleApp(app), prj, sysEnv,
                    new GTUnlicensedAutoProjectContext());
                prjs.Add(project);
            }
            catch (Exception e)
            {
                LogProjectError(p, sysEnv, e);
            }
        }

        /// <summary>
        /// Auto-starts at most once per builder. It runs only if no attempt was made yet, the
        /// gardenor:noProjectAutostart argument is absent, IsProjectGivenInCmdArgs is false, and at
        /// least one project was built.
        /// </summary>
        private void CheckAutoStartPrj(IReadOnlyCollection<IGTGenericProject> prjs, string autoStartProject)
        {
            if (!_wasAutoStarted && !GTGlobals.CmdArgs.ContainsKey("gardenor:noProjectAutostart") && !IsProjectGivenInCmdArgs() && prjs.Count > 0)
            {
                _wasAutoStarted = true;
                try
                {
                    // Any exception from the lookup or from the start is swallowed, so a failed
                    // auto-start never stops project creation.
                    prjs.First(x =>
                        string.Equals(((GTFreeStyleProject)x).Prj.ProjectName, autoStartProject,
                            StringComparison.OrdinalIgnoreCase))?.Start(new GTStarterAppLicenseContext());
                }
                catch (Exception)
                {
                    //ignore
                }

                // In worker mode the calling thread waits 60 seconds after the start attempt and
                // then asks the application to shut down.
                if (GTGlobals.AppStatus.Contains(GTAppStates.Worker))
                {
                    System.Threading.Thread.Sleep(60000);
                    Messenger.Default.Send(new GTShutdownMessage());
                }
            }
        }

        /// <summary>
        /// Returns true when the project must be left out. The lock check runs first, so a locked
        /// project only logs the lock message.
        /// </summary>
        private static bool CheckSkipPrj(GTFreeStyleProjectDto prj)
        {
            if (prj.Locked)
            {
                LogProjectLocked(prj);
                return true;
            }

            if (prj.UseProjectGroup && !UserHasProjectRights(prj.IntId,
                GTProjectType.FreeStyle))
            {
                LogProjectNoPermission(prj);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes a header, a fixed error text and the project's name, directory and merged SUTDATA
        /// value to the project log, then writes that log to the project's file. The exception
        /// itself only goes to the debug log.
        /// </summary>
        private static void LogProjectError(GTFreeStyleProjectDto prj, GTTblSystemEnvDto mergedSysEnv,
            Exception e)
        {
            GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle, GTProjectLogger.GenerateHeader(prj.ProjectName));
            GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle,
                "ERROR: No Creo found. Project will be skipped.");
            GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle, "Parameter: " + prj.ProjectName);
            GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle,
                "Appl_Project_Dir: " + prj.ProjectDir);
            GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle, "SUTDATA: " + mergedSysEnv.SutData);
            Logger.Debug("ERROR: In project {0}, {1}. Casue {2}", prj.IntId, prj.ProjectName, e);
            GTProjectLogger.GetInstance().LogProjectToFile(prj.IntId, GTProjectType.FreeStyle, prj.ProjectName);
        }

        /// <summary>
        /// Logging only happens when LogNoProjectPermissions is Yes; the project is skipped either
        /// way.
        /// </summary>
        private static void LogProjectLocked(GTFreeStyleProjectDto prj)
        {
            if (GTGlobals.SystemEnv.LogNoProjectPermissions != GTYesNo.Yes)
                return;
            GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle, GTProjectLogger.GenerateHeader(prj.ProjectName));
            GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle, "Project is is locked.");
            GTProjectLogger.GetInstance().LogProjectToFile(prj.IntId, GTProjectType.FreeStyle, prj.ProjectName);
        }

        private static void LogProjectNoPermission(GTFreeStyleProjectDto prj)
        {
            if (GTGlobals.SystemEnv.LogNoProjectPermissions != GTYesNo.Yes)
                return;
            GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle, GTProjectLogger.GenerateHeader(prj.ProjectName));
            GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle, "User " + Environment.UserName + " has no permission for project.");
            // With the gardenor:debug argument, the log also lists each project group of the
            // project and each group's members, which shows why the user is not allowed.
            if (GTGlobals.CmdArgs.ContainsKey("gardenor:debug"))
            {
                var groups = GTDataBase.GetInstance().GetProjectGroupForProject(prj.IntId);
                GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle, "\tProject uses project groups.");
                if (!groups.Any())
                    GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle, "\t\tNot added to a projectgroup.");
                else
                {
                    foreach (var g in groups)
                    {
                        GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle, "\t\tGroup " + g.TxtProjectGroupName + ".");
                        PrintUsersInGroup(prj, g);
                    }
                }
            }

            GTProjectLogger.GetInstance().LogProjectToFile(prj.IntId, GTProjectType.FreeStyle, prj.ProjectName);
        }

        /// <summary>
        /// Adds the members of one group to the project log, indented under the group line. For a
        /// locked group only a lock note is written, and its members are not loaded.
        /// </summary>
        private static void PrintUsersInGroup(GTFreeStyleProjectDto prj, GTTblProjectGroupDto g)
        {
            if (g.BlnLocked == GTYesNo.Yes)
            {
                GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle, "\t\t\tGroup is locked.");
            }
            else
            {
                var users = GTDataBase.GetInstance().GetUsersForProjectGroup(g);
                if (!users.Any())
                    GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle, "\t\t\tNo members.");
                else
                {
                    foreach (var u in users)
                    {
                        GTProjectLogger.GetInstance().AddMessage(prj.IntId, GTProjectType.FreeStyle, "\t\t\t" + u.TxtUserName);
                    }
                }
            }
        }
    }
}
