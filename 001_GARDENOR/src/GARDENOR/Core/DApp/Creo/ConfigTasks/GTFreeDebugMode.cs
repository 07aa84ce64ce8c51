/*
 * Only in the CreoDebug app state, builds logger.cfg.debug in the temp folder, or in the user home
 * when the temp folder is null. The base class receives the two name filters, which match
 * logger.cfg*.debug files. OnBeforeDo calls SearchExcludeFiles and OnDo calls SearchConfigFiles
 * and WriteConfigFile. The ANALYSEWF log_dir_path line is then appended to the result.
 */
using System;
using System.IO;
using CreoApp.DApp.Creo;
using Shared.AppStatus;
using Shared.DApp.Generic;
using Shared.Util;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DApp.Creo.ConfigTasks;

namespace GARDENOR.Core.DApp.Creo.ConfigTasks
{
	/// <summary>
	/// Debug mode
	/// </summary>
	internal class GTFreeDebugMode : GTAbstractConfigAppender
	{
		/// <summary>
		/// Starts with a newline so the directive lands on its own line after the written content;
		/// %HOME% is written literally into the file.
		/// </summary>
		private const string Analysef = "\nlog_dir_path %HOME%\\ANALYSEWF";

		public GTFreeDebugMode() : base(SearchFunction, SearchTagFunction)
		{
		}

		public override void OnBeforeDo(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj,
			GTCreoApp app)
		{
			if (!GTGlobals.AppStatus.Contains(GTAppStates.CreoDebug)) return;
			SearchExcludeFiles(prj);
		}

		public override void OnDo(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj,
			GTCreoApp app)
		{
			if (!GTGlobals.AppStatus.Contains(GTAppStates.CreoDebug)) return;

			// Any existing target is deleted first so this run starts without an earlier file at
			// that path.
			TargetConfigFile = app.ResolveSetting(
				Path.Combine(GTAppUtil.GetTempFolder() ?? GTAppUtil.GetUserHome(), "logger.cfg.debug"));
			if (File.Exists(TargetConfigFile))
				File.Delete(TargetConfigFile);

			Logger.Info("{0}", new string('-', 68));
			Logger.Info("Start creating logger.cfg.debug");

			var projectInfo = GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir);

			// The cast throws InvalidCastException if prj is not a GTCreoProject.
			SearchConfigFiles((GTCreoProject) prj, projectInfo);

			prj.SendProgressDetail("Creating logger.cfg.debug");
			WriteConfigFile(prj, app, false);
			File.AppendAllText(TargetConfigFile, Analysef);

			Logger.Info("Finished creating logger.cfg.debug");
			Logger.Info(string.Empty);
		}

		public override void OnValidate(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj,
			GTCreoApp app)
		{
		}

		/// <summary>
		/// Tests the part after the last backslash for a case-insensitive "logger.cfg" prefix and
		/// the whole path for a case-sensitive ".debug" suffix: "C:\p\LOGGER.cfg.x.debug" matches,
		/// "C:\p\logger.cfg" does not. With no backslash, LastIndexOf gives -1 and the whole string
		/// is tested.
		/// </summary>
		private static bool SearchFunction(string x, GTTagList tagList)
		{
			return x.Substring(x.LastIndexOf("\\", StringComparison.Ordinal) + 1).StartsWith("logger.cfg",
				       StringComparison.OrdinalIgnoreCase) &&
			       x.EndsWith(".debug");
		}

		/// <summary>
		/// The same file-name test as SearchFunction, for the tag search.
		/// </summary>
		private static bool SearchTagFunction(string x)
		{
			return x.Substring(x.LastIndexOf("\\", StringComparison.Ordinal) + 1).StartsWith("logger.cfg",
				       StringComparison.OrdinalIgnoreCase) &&
			       x.EndsWith(".debug");
		}
	}
}
