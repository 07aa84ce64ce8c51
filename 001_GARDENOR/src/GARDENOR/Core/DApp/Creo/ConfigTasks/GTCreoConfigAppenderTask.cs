/*
 * Builds the Creo config.pro on top of the shared config-appender base, supplying the file-name
 * predicates that pick ".pro" sources. OnValidate chooses TargetConfigFile from the configured
 * location (user home, Creo text folder or start folder). It then runs the base search-and-analyze
 * step and sends its collected messages to the project log. OnBeforeDo and OnDo both read
 * TargetConfigFile, so OnValidate has to run before them. OnBeforeDo creates the target folder and
 * collects exclude files. OnDo gathers config files from the project folder and writes config.pro
 * only when copying is enabled and no file exists at the target yet.
 */
using System;
using System.Collections.Concurrent;
using System.IO;

using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Enums.SUT;
using Shared.Util;

using Api.Enums.SUT;

using CreoApp.DApp.Creo;

using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.ConfigTasks;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.Logging;

using IGTBasicProject = Shared.DApp.Generic.IGTBasicProject<GARDENOR.Shared.DB.DTO.GTCreoProjectDto, GARDENOR.Shared.DB.DTO.GTTblSystemEnvDto, GARDENOR.Shared.DApp.Creo.GTCreoLicenseContext>;

namespace GARDENOR.Core.DApp.Creo.ConfigTasks
{
	internal class GTCreoConfigAppenderTask : GTAbstractConfigAppender
	{
		/// <summary>
		/// Hands the two static predicates defined at the end of the class to the base appender.
		/// </summary>
		public GTCreoConfigAppenderTask() : base(SearchFunction, SearchTagFunction) { }

		public override void OnBeforeDo(IGTBasicProject prj, GTCreoApp app)
		{
			// Uses the folder of the target chosen in OnValidate. The folder is created only when
			// copying config.pro is enabled and the folder is missing.
			string dir = Path.GetDirectoryName(TargetConfigFile);
			if (prj.SysEnv.CopyConfigPro == GTYesNo.Yes && !GTFileUtil.DirectoryExists(dir) && dir != null)
				Directory.CreateDirectory(dir);
			SearchExcludeFiles(prj);
		}

        public override void OnDo(IGTBasicProject prj, GTCreoApp app)
		{
			Logger.Info("{0}", new string('-', 68));

			Logger.Info("Start creating config.pro");

			string folder = GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir);

            // The project must be a GTCreoProject at runtime, otherwise this cast throws.
            SearchConfigFiles((GTCreoProject)prj, folder);
            prj.SendProgressDetail("Creating config");

            if (prj.SysEnv.CopyConfigPro == GTYesNo.Yes)
            {
                Logger.Info("Copy config.pro enabled");
                // An existing config.pro at the target is never overwritten; the file is skipped
                // and only logged.
                if (!File.Exists(TargetConfigFile))
                {
                    Logger.Info("Writing config.pro");
                    // The config.sup task passes false here, so this flag is the one difference
                    // between the two writers.
                    WriteConfigFile(prj, app, true);
                }
                else
                {
                    Logger.Info("Skip copy config.pro to {0}, found already a config.pro {1}", Path.GetDirectoryName(TargetConfigFile), TargetConfigFile);
                }
            }
            else
            {
                Logger.Info("Copy config.pro disabled");
            }

			Logger.Info("Finished creating config.pro");
			Logger.Info("");
		}

        public override void OnValidate(IGTBasicProject prj, GTCreoApp app)
        {
            // Messages are collected here and handed to the project logger in the finally block,
            // so they are recorded even when validation fails.
            var logMessages = new ConcurrentBag<string>
            {
                "**********",
                "\tStart calculate config.pro"
            };

            try
            {
                //Location
                if (prj.SysEnv.ConfigFileLocation == GTConfigFileLocation.Usr)
                {
                    logMessages.Add("\tTarget of config.pro: Userhome");
                    TargetConfigFile = app.ResolveSetting(Path.Combine(GTAppUtil.GetUserHome(), "config.pro"));
                }
                else if (prj.SysEnv.ConfigFileLocation == GTConfigFileLocation.Txt)
                {
                    logMessages.Add("\tTarget of config.pro: Creo Text");
                    TargetConfigFile = app.ResolveSetting(Path.Combine(app.AppDefinition.GetTextDir(), "config.pro"));
                }
                else
                {
                    logMessages.Add("\tTarget of config.pro: Start folder");
                    // Only a null TxtProeUserDir falls back to the current directory; an empty
                    // string does not.
                    TargetConfigFile = app.ResolveSetting(Path.Combine(prj.Prj.TxtProeUserDir ?? Environment.CurrentDirectory, "config.pro"));
                }

                var configDir = GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir);
                logMessages.Add("\t\tLocation " + TargetConfigFile);
                SearchAndAnalyze(prj, app, logMessages, configDir, true);

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Any failure is logged and rethrown as validation error ERR-3, with the original
                // message appended.
                throw new GTValidationException("ERR-3",
                    "Error during config file handling " + ex.Message, GTErrorObject.GTSeverity.Error);
            }
            finally
            {
                logMessages.Add("\tFinished calculate config.pro");
                logMessages.Add("**********");
                GTProjectLogger.GetInstance().AddMessage(prj.Prj.IntProjectId, GTProjectType.Creo, logMessages);
            }
        }

		/// <summary>
		/// Delegates to the base's typed matcher with the "pro" type.
		/// </summary>
		private static bool SearchFunction(string x, GTTagList tagList)
			=> TypedSearchFunction(x, tagList, "pro");

		/// <summary>
		/// Matches by the part after the last backslash, or the whole string when there is none,
		/// since -1 + 1 = 0. For example, "C:\cfg\config_a.pro" matches, while
		/// "C:\cfg\my_config.pro" does not.
		/// </summary>
		private static bool SearchTagFunction(string x)
			=> x.Substring(x.LastIndexOf("\\", StringComparison.Ordinal) + 1).StartsWith("config_") && x.EndsWith(".pro");
	}
}
