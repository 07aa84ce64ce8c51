/*
 * Finds every file matching gt_*.ui in a fixed sequence of folders and passes their full paths on
 * in two ways. GetConfigs returns them as one inner list, and OnDo sets them on the app as the
 * semicolon-separated GT_UI_FILES setting. Both call SearchAllFiles, which visits the standard
 * folder, the unit folders when units are in use, the project folder, the current user folder,
 * user data and the optional user config directory, each with its SEARCHMODE subfolder where one
 * is searched. Matches are appended in visiting order and duplicates are not removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using CreoApp.DApp.Creo;
using Shared.DApp.Generic;
using Shared.Extensions;
using Shared.Util;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DB.DTO;

namespace GARDENOR.Core.DApp.Creo.ConfigTasks
{
	/// <summary>
	/// Executed when creo is started
	/// </summary>
	internal class GTCreoDynamicUiTask : GTGenericCreoTask
	{
		/// <summary>
		/// Constant for search mode
		/// </summary>
		private const string Searchmode = "SEARCHMODE";

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Get config
		/// </summary>
		public List<List<string>> GetConfigs(
			IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj)
		{
			// The outer list only ever holds the single list of paths added below.
			var ret = new List<List<string>>(1);
			var files = new List<FileInfo>();
			SearchAllFiles(prj, files);
			var lst = new List<string>(files.Count);
			lst.AddRange(files.Select(fileInfo => fileInfo.FullName));
			ret.Add(lst);

			return ret;
		}

		/// <summary>
		/// On do
		/// </summary>
		public override void OnDo(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj,
			GTCreoApp app)
		{
			var newEnv = string.Empty;
			var files = new List<FileInfo>();
			SearchAllFiles(prj, files);
			// Builds "a.ui;b.ui;" and the trailing separator is trimmed below; with no files the
			// string stays empty, so the setting is not written at all.
			newEnv = files.Aggregate(newEnv, (current, fileInfo) => current + fileInfo.FullName + ";");

			Logger.Debug("Set GT_UI_FILES " + newEnv.TrimEnd(';'));
			if (!newEnv.IsEmpty())
				app.SetEnvSetting("GT_UI_FILES", newEnv.TrimEnd(';'));
		}

		/// <summary>
		/// The call order fixes the order of paths in the result, so files from later folders
		/// (project, user, config dir) come after standard and unit files.
		/// </summary>
		private static void SearchAllFiles(
			IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj,
			List<FileInfo> files)
		{
			// Standard
			var standardDirInfo = new DirectoryInfo(GTAppUtil.GetStandardFolder());
			SearchFolder(standardDirInfo, files);

			var standardSearchDir = new DirectoryInfo(Path.Combine(GTAppUtil.GetStandardFolder(), Searchmode));
			SearchFolder(standardSearchDir, files);

			// A failure while reading unit folders is only logged; the remaining unit folders are
			// skipped but the project and user folders are still searched.
			if (GTGlobals.UseUnits())
			{
				try
				{
					// All reversed unit base folders are searched before any of their SEARCHMODE
					// subfolders.
					foreach (var dirInfo in
					         GTAppUtil.GetCurrentUnitFolders().Reverse()
						         .Select(unitFolder => new DirectoryInfo(unitFolder)))
						SearchFolder(dirInfo, files);

					foreach (var standardSearchUnitDir in
					         GTAppUtil.GetCurrentUnitFolders().Reverse()
						         .Select(unitFolder => new DirectoryInfo(Path.Combine(unitFolder, Searchmode))))
						SearchFolder(standardSearchUnitDir, files);
				}
				catch (Exception e)
				{
					Logger.Debug(e);
				}
			}

			// Project

			// Project Dir
			var projectInfo = new DirectoryInfo(
				GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir));
			SearchFolder(projectInfo, files);

			var projSearchDir = new DirectoryInfo(
				Path.Combine(GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir), Searchmode));
			SearchFolder(projSearchDir, files);

			// Unit
			var userInfo = new DirectoryInfo(GTAppUtil.GetCurrentUserFolder());
			SearchFolder(userInfo, files);

			var searchUserDir = new DirectoryInfo(Path.Combine(GTAppUtil.GetCurrentUserFolder(), Searchmode));
			SearchFolder(searchUserDir, files);

			// User
			var userData = new DirectoryInfo(GTAppUtil.GetUserData());
			SearchFolder(userData, files);

			if (!prj.SysEnv.UserConfigDir.IsEmpty())
				SearchFolder(new DirectoryInfo(prj.SysEnv.UserConfigDir), files);
		}

		private static void SearchFolder(DirectoryInfo dirInfo, List<FileInfo> fileInfos)
		{
			// Missing folders are skipped silently; GetFiles with a pattern looks only at the top
			// directory, not subfolders.
			if (!GTFileUtil.DirectoryExists(dirInfo.FullName)) return;
			var searchWithStarsInName = dirInfo.GetFiles("gt_*.ui");
			foreach (var file in searchWithStarsInName)
				Logger.Info("Found ui file " + file.FullName + " in " + dirInfo.Name);

			fileInfos.AddRange(searchWithStarsInName);
		}
	}
}
