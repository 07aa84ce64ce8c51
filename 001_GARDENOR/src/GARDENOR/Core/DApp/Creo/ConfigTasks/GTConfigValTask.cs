/*
 * Finds a config.val file by walking a fixed chain of folders and puts a copy of it into the Creo
 * working directory. OnDo first deletes any config.val already in the working directory, then
 * copies the file that GetConfigVal finds. Each of the two steps runs only when its own
 * system-environment flag is Yes. GetConfigVal calls SearchForConfigVal once per candidate folder
 * and stops at the first path that is not empty. Failures in the delete or the copy are logged and
 * never thrown.
 */
using System;
using System.IO;
using System.Linq;

using Shared.DApp.Generic;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.Util;

using GARDENOR.Shared.DB.DTO;

using Api.Enums.SUT;

using NLog;
using IGTBasicProject = Shared.DApp.Generic.IGTBasicProject<GARDENOR.Shared.DB.DTO.GTCreoProjectDto, GARDENOR.Shared.DB.DTO.GTTblSystemEnvDto, GARDENOR.Shared.DApp.Creo.GTCreoLicenseContext>;

namespace GARDENOR.Core.DApp.Creo.ConfigTasks
{
	internal class GTConfigValTask : GTGenericCreoTask
	{
		/// <summary>
		/// File name used both for the search in every folder and for the destination in the
		/// working directory.
		/// </summary>
		private const string ConfigVal = "config.val";
		/// <summary>
		/// Log format string; {0} receives the full path that was found.
		/// </summary>
		private const string FoundConfigVal = "Found config.val in {0}";
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Search order: the current user folder (only when units are used), then the project
		/// folder, then each unit folder, then the standard folder. The first hit wins. An empty
		/// string means nothing was found anywhere.
		/// </summary>
		public string GetConfigVal(IGTBasicProject prj)
		{
		    string configValPath;
		    if (GTGlobals.UseUnits())
		    {
		        configValPath = SearchForConfigVal(GTAppUtil.GetCurrentUserFolder(), prj.Prj.TbxSearchMode);
		        if (!configValPath.IsEmpty()) return configValPath;
		    }

		    configValPath = SearchForConfigVal(GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir), prj.Prj.TbxSearchMode);
		    if (!configValPath.IsEmpty()) return configValPath;

		    // The unit folders are walked in reverse, so a file in the last listed unit folder
		    // beats one in an earlier unit folder.
		    if (GTGlobals.UseUnits())
		        foreach (string unitFolder in GTAppUtil.GetCurrentUnitFolders().Reverse())
		        {
		            configValPath = SearchForConfigVal(unitFolder, prj.Prj.TbxSearchMode);
		            if (!configValPath.IsEmpty()) return configValPath;
		        }

		    configValPath = SearchForConfigVal(GTAppUtil.GetStandardFolder(), prj.Prj.TbxSearchMode);
		    return configValPath;
		}


        public override void OnDo(IGTBasicProject prj, GTCreoApp app)
        {
            Logger.Info("{0}", new string('-', 68));
            Logger.Info("Start creating config.val");

            string destination = Path.Combine(app.WorkingDir, ConfigVal);
            // The delete runs before the copy. File.Copy without the overwrite flag throws when
            // the target already exists, so if the delete is disabled and a config.val is present,
            // the copy fails and is only logged.
            if(prj.SysEnv.DeleteConfVal == GTYesNo.Yes) DeleteConfigVal(destination);
            else Logger.Info("Delete config.val disabled");
            if(prj.SysEnv.CopyConfVal == GTYesNo.Yes) CopyConfigVal(prj, app, destination);
            else Logger.Info("Copy config.val disabled");

            Logger.Info("Finished creating config.val");
            Logger.Info("");
        }

        private void CopyConfigVal(IGTBasicProject prj, GTCreoApp app, string destination)
        {
            Logger.Info("Start copy config.val");

            string valPath = GetConfigVal(prj);
            if (valPath.IsEmpty())
            {
                Logger.Info("Found no config.val");
                return;
            }

            Logger.Info("Copy {0} to {1}", ConfigVal, app.WorkingDir);

            try
            {
                // A failure here, such as an existing destination, is logged at Info level with
                // the details at Debug level, and the task carries on.
                File.Copy(valPath, destination);
            }
            catch (Exception ex)
            {
                Logger.Info("Error copying config.val {0}", ex.Message);
                Logger.Debug(ex);
            }
        }

        /// <summary>
        /// Returns quietly when there is no file. A failed delete is logged, and the "Finished"
        /// line is still written afterwards.
        /// </summary>
        private static void DeleteConfigVal(string destination)
        {
            if (!File.Exists(destination)) return;

            Logger.Info("Start deleting config.val");

            try
            {
                File.Delete(destination);
            }
            catch (Exception ex)
            {
                Logger.Info("Error deleting config.val {0}", ex.Message);
                Logger.Debug(ex);
            }

            Logger.Info("Finished deleting config.val");
        }

		/// <summary>
		/// Checks "&lt;folder&gt;\SEARCHMODE\config.val" only when search mode is Yes. Otherwise,
		/// or when that file is missing, it falls through to the project-folder candidate.
		/// </summary>
		private static string SearchForConfigVal(string folder, GTTbxSearchMode tbxSearchMode)
		{
			string file = Path.Combine(folder, "SEARCHMODE", ConfigVal);
			if (tbxSearchMode == GTTbxSearchMode.Yes && File.Exists(file))
			{
				Logger.Info(FoundConfigVal, file);
				return file;
			}

			// This second candidate is checked whatever the search mode is, using the project
			// folder derived from the given folder.
			file = Path.Combine(GTAppUtil.GetProjectFolder(folder), ConfigVal);
			if (File.Exists(file))
			{
				Logger.Info(FoundConfigVal, file);
				return file;
			}

			return string.Empty;
		}
	}
}
