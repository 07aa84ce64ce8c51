/*
 * Builds the runtime Creo project objects from project records read from the database. DoCreate
 * picks all projects, one named project or a comma list from the command line, then builds each
 * one in parallel through CalculateProject. Building merges the system environment into a cloned
 * project record and resolves an application definition, either from the installation folder or
 * from the app registry. Projects that fail are logged per project and skipped. After building,
 * CheckAutoStartPrj may start one project once per builder instance.
 */
using Api.Enums.SUT;
using CreoApp.DApp.Creo.UI.Starter.Helper;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.License;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Logging;
using GARDENOR.Shared.Messages;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.Const;
using Shared.DApp.Generic;
using Shared.DApp.Generic.Interfaces;
using Shared.Enums;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.Messages;
using Shared.Starter.License;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GARDENOR.Core.DApp.Creo.Builder
{
	[GTProjectBuilder]
	public class GTCreoProjectBuilder : GTAbstractProjectBuilder<GTCreoLicenseContext, GTAlwaysActiveContext, GTCreoProjectDto>
	{
		private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Registry of known application definitions; GetFromRegistry queries it by release, type
		/// and ship-code range.
		/// </summary>
		private readonly GTAppDefinitionRegistry _appRegistry = GTAppDefinitionRegistry.GetRegistry();

		/// <summary>
		/// Set on the first auto-start attempt, whether or not a project was found, so later
		/// DoCreate calls on this instance never auto-start again.
		/// </summary>
		private bool _wasAutoStarted;

		public GTCreoProjectBuilder()
			: base(new GTCreoLicenseContext(), new GTAlwaysActiveContext())
		{
			// Checking before registering keeps a second builder instance from registering the
			// helper again in the shared container.
			if (!SimpleIoc.Default.IsRegistered<GTSelectedInfoHelper>())
			{
				SimpleIoc.Default.Register<GTSelectedInfoHelper>();
			}
		}

		public override List<IGTGenericProject> DoCreate(bool force)
		{
			// The license context is reset before any project is built, so every project built
			// below starts from a fresh license state; force is passed through unchanged.
			Messenger.Default.Send(new GTResetPtcLicenseContext(force));
			// This part needs to be here due to the old Ui-Implementation. (Ui needs information about LicTimeout in different situations ("Connection could not be established" -> "Retry"))
			// Ideally, it should be deleted Ui-Implementation is fixed.
			Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.LicTimeout));
			// In admin mode both selectors are empty, so the normal-run branch below loads every
			// project and command-line filters are ignored.
			string project = GTGlobals.AppStatus.Contains(GTAppStates.Admin) ? string.Empty : GetProjectFromCmdArgs();
			string projectUi = GTGlobals.AppStatus.Contains(GTAppStates.Admin) ? string.Empty : GetProjectUiFromCmdArgs();
			// One dictionary is shared by every project built in this call, which is why it must
			// be concurrent: CalculateProject runs on several threads at once.
			ConcurrentDictionary<string, bool> keyDeletionHelper = new ConcurrentDictionary<string, bool>();

			// normal run
			List<GTCreoProjectDto> projects = project.IsEmpty() && projectUi.IsEmpty()
				? GTDataBase.GetInstance().GetProjects()
				: new List<GTCreoProjectDto>();

			// run a single project
			if (!project.IsEmpty())
			{
				// Names match ignoring case. If the same name also appears in the list below, that
				// project is added twice.
				projects.AddRange(GTDataBase.GetInstance().GetProjects().Where(x => string.Equals(x.TxtProjectName, project, StringComparison.OrdinalIgnoreCase)));
			}

			// run more projects
			if (!projectUi.IsEmpty())
			{
				// Spaces on one side of each comma are removed before splitting. Example: "A , b"
				// becomes "A, b", then "A,b", then the names A and b. Spaces elsewhere in a name
				// stay part of it.
				projects.AddRange(GTDataBase.GetInstance().GetProjects().Where(x => projectUi.Replace(" ,", ",").Replace(", ", ",").Split(',').Contains(x.TxtProjectName, StringComparer.OrdinalIgnoreCase)));
			}

			ConcurrentBag<IGTGenericProject> prjs = new ConcurrentBag<IGTGenericProject>();

			// Projects are built concurrently. The bag does not keep database order, so callers
			// must not rely on the order of the returned list.
			Parallel.ForEach(projects, p => CalculateProject(p, prjs, keyDeletionHelper));

			CheckAutoStartPrj(prjs, project);

			return prjs.ToList();
		}

		public override IGTGenericProject DoCreateOne(GTCreoProjectDto prj)
		{
			// Reads the system environment row with id 1. In admin mode it is not merged, so the
			// project gets an empty environment.
			GTTblSystemEnvDto sysEnv = GTDataBase.GetInstance().GetSystemEnv(1);
			GTTblSystemEnvDto mergedSysEnv = new GTTblSystemEnvDto();
			try
			{
				if (!GTGlobals.AppStatus.Contains(GTAppStates.Admin))
				{
					mergedSysEnv = mergedSysEnv.MergeSystemEnvs(sysEnv);
				}

				GTGenericCreoAppDefinition def = SearchDefinition(prj, mergedSysEnv);

				// Unlike DoCreate, each single project gets its own fresh key dictionary and is
				// stored in the project registry before being returned.
				GTCreoProject creoPrj = new GTCreoProject(new GTCreoApp(def), prj.MergeWithSysEnv(mergedSysEnv), mergedSysEnv, LicContext, new Dictionary<string, bool>());
				SimpleIoc.Default.GetInstance<GTProjectRegistry>().StoreProject(creoPrj);
				return creoPrj;
			}
			catch (Exception e)
			{
				// On any failure the error is written to the project log and null is returned
				// instead of a project.
				LogProjectError(prj, mergedSysEnv, e);
			}

			return null;
		}

		/// <summary>
		/// Builds one project and adds it to the shared bag; called concurrently from DoCreate.
		/// Locked or unpermitted projects return early and are left out of the bag. Exceptions are
		/// caught here so one bad project does not stop Parallel.ForEach.
		/// </summary>
		private void CalculateProject(GTCreoProjectDto p, ConcurrentBag<IGTGenericProject> prjs, IDictionary<string, bool> keyDeletionHelper)
		{
			GTCreoProjectDto prj = p;
			// Declared outside the try so the error log can report whatever environment was merged
			// before the failure.
			GTTblSystemEnvDto mergedSysEnv = new GTTblSystemEnvDto();

			try
			{
				GTCreoProjectDto mergedProject = prj;

				// Admin mode skips lock and permission checks, the progress dialog and environment
				// merging, and uses the record as read.
				if (!GTGlobals.AppStatus.Contains(GTAppStates.Admin))
				{
					if (CheckSkipPrj(prj))
					{
						return;
					}

					Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.Project, prj.TxtApplProiName));
					mergedSysEnv.MergeSystemEnvs(GTGlobals.SystemEnv);

					// Environment is per project based => need to copy project to change it via borrow / shutdown hook
					prj = (GTCreoProjectDto)p.Clone();
					if (GTGlobals.AppStatus.Contains(GTAppStates.Borrow)
						&& GTGlobals.AppStatus.Contains(GTAppStates.SyncDisabled))
					{
						// disable lic indicators
						mergedSysEnv.ShowLics = GTYesNo.No;
					}

					mergedProject = prj.MergeWithSysEnv(mergedSysEnv);
				}

				GTGenericCreoAppDefinition def = SearchDefinition(prj, mergedSysEnv);

				// SearchDefinition receives the clone and the merged environment, while the
				// project is built from the record merged with that environment.
				GTCreoProject creoPrj = new GTCreoProject(new GTCreoApp(def), mergedProject, mergedSysEnv, LicContext, keyDeletionHelper);

				prjs.Add(creoPrj);
			}
			catch (Exception e)
			{
				LogProjectError(p, mergedSysEnv, e);
			}
		}

		/// <summary>
		/// Starts the first built project whose name equals autoStartProject, ignoring case; if
		/// none matches, nothing starts but the flag is still set. Start exceptions are swallowed.
		/// </summary>
		private void CheckAutoStartPrj(IReadOnlyCollection<IGTGenericProject> prjs, string autoStartProject)
		{
			// Auto-start runs at most once per builder instance and is suppressed by
			// gardenor:noProjectAutostart or by a project given on the command line.
			if (!_wasAutoStarted && !GTGlobals.CmdArgs.ContainsKey("gardenor:noProjectAutostart") && !IsProjectGivenInCmdArgs()
				&& prjs.Count > 0)
			{
				_wasAutoStarted = true;
				try
				{
					prjs.FirstOrDefault(x => string.Equals(((GTCreoProject)x).Prj.TxtProjectName, autoStartProject, StringComparison.OrdinalIgnoreCase))?.Start(new GTStarterAppLicenseContext());
				}
				catch
				{
					// do noting
				}

				// In worker mode the process waits 60 seconds after the start attempt and then
				// requests shutdown, blocking the calling thread meanwhile.
				if (GTGlobals.AppStatus.Contains(GTAppStates.Worker))
				{
					Thread.Sleep(60000);
					Messenger.Default.Send(new GTShutdownMessage());
				}
			}
		}

		/// <summary>
		/// Resolves a definition from an installation folder: walks up to the folder containing
		/// xtop.exe, reads that file's major version and maps it to a release. If no such file
		/// exists, GetVersionInfo throws and the caller logs the project as an error.
		/// </summary>
		private static GTGenericCreoAppDefinition CheckPath(string proeDir, GTCreoAppId creoType)
		{
			proeDir = SearchProeRoot(proeDir) ?? proeDir;

			string path = GeneratePathToXtop(proeDir);

			int version = FileVersionInfo.GetVersionInfo(path).FileMajorPart;
			return FixedPathDefinition(version, creoType, proeDir);
		}

		/// <summary>
		/// Returns true for locked projects and for group-restricted projects the current user has
		/// no rights to; each case is logged before returning.
		/// </summary>
		private static bool CheckSkipPrj(GTCreoProjectDto prj)
		{
			if (prj.BlnLocked)
			{
				LogProjectLocked(prj);
				return true;
			}

			if (prj.BlnUseGroups && !GTAbstractProjectBuilder<GTCreoLicenseContext, GTAlwaysActiveContext, GTCreoProjectDto>.UserHasProjectRights(prj.IntProjectId, GTProjectType.Creo))
			{
				LogProjectNoPermission(prj);
				return true;
			}

			return false;
		}

		private static bool CheckXTopExists(string xtop)
		{
			try
			{
				return File.Exists(xtop);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Maps a release id to an uninitialised definition of that release. Any id without its own
		/// case, including values cast from unexpected versions, falls back to the Creo5
		/// definition.
		/// </summary>
		private static GTGenericCreoAppDefinition EmptyDefinition(GTProePathId release, GTCreoAppId creoType)
		{
			switch (release)
			{
			case GTProePathId.Creo2:
				return new GTCreo2Definition(creoType);
			case GTProePathId.Creo3:
				return new GTCreo3Definition(creoType);
			case GTProePathId.Creo4:
				return new GTCreo4Definition(creoType);
			case GTProePathId.Creo5:
				return new GTCreo5Definition(creoType);
			case GTProePathId.Creo6:
				return new GTCreo6Definition(creoType);
			case GTProePathId.Creo7:
				return new GTCreo7Definition(creoType);
			case GTProePathId.Creo8:
				return new GTCreo8Definition(creoType);
			default:
				return new GTCreo5Definition(creoType);
			}
		}

		private static GTGenericCreoAppDefinition FixedPathDefinition(int version, GTCreoAppId creoType, string path)
		{
			// Example: a file major version of 30 casts to the enum member whose underlying value
			// is 7.
			GTProePathId release = (GTProePathId)((version) - 23); // 23 is the offset between the id in the enum and the major int
			var def = EmptyDefinition(release, creoType);
			def.InitByPath(path);
			return def;
		}

		private static string GeneratePathToXtop(string proeDir)
		{
			return Path.Combine(proeDir, "Common Files", "x86e_win64", "obj", "xtop.exe");
		}

		/// <summary>
		/// An empty highest ship code, "-1" or "highest" (any case) asks for the highest registered
		/// build of the release and type; otherwise the search is limited to the range between the
		/// lowest and highest ship codes. The as-cast yields null if the registry returns another
		/// definition type.
		/// </summary>
		private GTGenericCreoAppDefinition GetFromRegistry(GTCreoProjectDto prj)
		{
			if (prj.HighestShipCode.IsEmpty()
				|| prj.HighestShipCode == "-1"
				|| string.Equals(prj.HighestShipCode, "highest", StringComparison.OrdinalIgnoreCase))
			{
				return _appRegistry.GetHighestByNameAndRelease(prj.GetCreoRelease().GetDefinitionAttribute(), prj.GetCreoType().GetStringAttribute()) as GTGenericCreoAppDefinition;
			}

			return _appRegistry.GetHighestBetweenByNameAndRelease(prj.GetCreoRelease().GetDefinitionAttribute(), prj.GetCreoType().GetStringAttribute(),
				prj.LowestShipCode, prj.HighestShipCode) as GTGenericCreoAppDefinition;
		}

		/// <summary>
		/// Writes a header and the project's path and key fields to the per-project log, then
		/// flushes that log to file.
		/// </summary>
		private static void LogProjectError(GTCreoProjectDto prj, GTTblSystemEnvDto mergedSysEnv, Exception e)
		{
			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, GTProjectLogger.GenerateHeader(prj.TxtProjectName));
			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, "ERROR: No Creo found. Project will be skipped.");
			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, $"Parameter: {prj.TxtProjectName}");
			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, $"Appl_Project_Dir: {prj.TxtApplprojectdir}");
			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, $"SUTDATA: {mergedSysEnv.SutData}");
			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, $"SUTDATA(Project): {prj.TxtSutData}");
			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, $"Proe_Std_Key: {prj.TxtSutData}");
			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, $"PSF: {prj.TxtProeKey}");
			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, $"Proe_Dir: {prj.TxtProeDir}");
			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, $"Appl_Proi_Name: {prj.TxtApplProiName}");
			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, $"Language {prj.TxtLangId}");
			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, $"Proe_User_Dir: {prj.TxtProeUserDir}");
			Logger.Debug("ERROR: In project {0}, {1}. Casue {2}", prj.IntProjectId, prj.TxtProjectName, e);
			GTProjectLogger.GetInstance().LogProjectToFile(prj.IntProjectId, GTProjectType.Creo, prj.TxtProjectName);
		}

		/// <summary>
		/// Only logs when LogNoProjectPermissions is Yes in the global environment; the project is
		/// skipped either way.
		/// </summary>
		private static void LogProjectLocked(GTCreoProjectDto prj)
		{
			if (GTGlobals.SystemEnv.LogNoProjectPermissions != GTYesNo.Yes)
			{
				return;
			}

			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, GTProjectLogger.GenerateHeader(prj.TxtProjectName));
			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, "Project is is locked.");
			GTProjectLogger.GetInstance().LogProjectToFile(prj.IntProjectId, GTProjectType.Creo, prj.TxtProjectName);
		}

		private static void LogProjectNoPermission(GTCreoProjectDto prj)
		{
			if (GTGlobals.SystemEnv.LogNoProjectPermissions != GTYesNo.Yes)
			{
				return;
			}

			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, GTProjectLogger.GenerateHeader(prj.TxtProjectName));
			GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, $"User {Environment.UserName} has no permission for project.");
			// Group and member details are written only when gardenor:debug is given on the
			// command line.
			if (GTGlobals.CmdArgs.ContainsKey("gardenor:debug"))
			{
				List<GTTblProjectGroupDto> groupsForProject = GTDataBase.GetInstance().GetProjectGroupForProject(prj.IntProjectId);
				GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, "\tProject uses project groups.");
				if (!groupsForProject.Any())
				{
					GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, "\t\tNot added to a projectgroup.");
				}
				else
				{
					foreach (GTTblProjectGroupDto g in groupsForProject)
					{
						GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, $"\t\tGroup {g.TxtProjectGroupName}.");
						PrintUsersInGroup(prj, g);
					}
				}
			}

			GTProjectLogger.GetInstance().LogProjectToFile(prj.IntProjectId, GTProjectType.Creo, prj.TxtProjectName);
		}

		/// <summary>
		/// Locked groups are reported without members; otherwise each member name is listed,
		/// indented one level below the group line.
		/// </summary>
		private static void PrintUsersInGroup(GTCreoProjectDto prj, GTTblProjectGroupDto g)
		{
			if (g.BlnLocked == GTYesNo.Yes)
			{
				GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, "\t\t\tGroup is locked.");
				return;
			}

			List<GTTblUserDto> groupUsers = GTDataBase.GetInstance().GetUsersForProjectGroup(g);
			if (!groupUsers.Any())
			{
				GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, "\t\t\tNo members.");
			}
			else
			{
				foreach (GTTblUserDto u in groupUsers)
				{
					GTProjectLogger.GetInstance().AddMessage(prj.IntProjectId, GTProjectType.Creo, $"\t\t\t{u.TxtUserName}");
				}
			}
		}

		/// <summary>
		/// In admin mode no installation is searched: the definition comes from the project's type
		/// and release, falling back to Parametric and Creo7 when reading them throws. Otherwise a
		/// path id of "0" detects the release from the folder, using the project folder or else the
		/// environment folder; any other path id uses the registry.
		/// </summary>
		private GTGenericCreoAppDefinition SearchDefinition(GTCreoProjectDto prj, GTTblSystemEnvDto mergedSysEnv)
		{
			if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
			{
				var creoType = GTCreoAppId.Parametric;
				var releaseId = GTProePathId.Creo7;
				try
				{
					creoType = prj.GetCreoType();
					releaseId = prj.GetCreoRelease();
				}

				// if the project is invalid it consists only of the version number, which is the general - Ui number.
				catch { }
				return EmptyDefinition(releaseId, creoType);
			}

			string proePath = prj.TxtProeDir.IsEmpty() ? mergedSysEnv.ProeDir : prj.TxtProeDir;
			return prj.TxtProePathId == "0" ? CheckPath(proePath, prj.GetCreoType()) : GetFromRegistry(prj);
		}

		/// <summary>
		/// Climbs parent folders until one contains xtop.exe. At the drive root GetParent returns
		/// null, reading FullName throws, and null is returned, so CheckPath keeps the folder it
		/// was given.
		/// </summary>
		private static string SearchProeRoot(string proeDir)
		{
			while (!CheckXTopExists(GeneratePathToXtop(proeDir)))
			{
				try
				{
					proeDir = Directory.GetParent(proeDir).FullName;
				}
				catch
				{
					return null;
				}
			}

			return proeDir;
		}
	}
}
