/*
 * Builds config.sup in the Creo text folder using the same appender base as config.pro, with
 * ".sup" predicates. OnValidate sets _isEnabled from the CopyConfigSup flag and, when it is set,
 * fixes the target and runs the base search-and-analyze step. OnBeforeDo and OnDo return at once
 * unless _isEnabled is true, so they do nothing unless OnValidate ran first with copying enabled.
 * An existing config.sup at the target is never overwritten.
 */
using System;
using System.Collections.Concurrent;
using System.IO;

using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Enums.SUT;
using Shared.Util;

using CreoApp.DApp.Creo;

using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.ConfigTasks;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.Logging;

using IGTBasicProject = Shared.DApp.Generic.IGTBasicProject<GARDENOR.Shared.DB.DTO.GTCreoProjectDto, GARDENOR.Shared.DB.DTO.GTTblSystemEnvDto, GARDENOR.Shared.DApp.Creo.GTCreoLicenseContext>;

namespace GARDENOR.Core.DApp.Creo.ConfigTasks
{
	internal class GTCreoConfigSupAppenderTask : GTAbstractConfigAppender
	{
		public GTCreoConfigSupAppenderTask() : base(SearchFunction, SearchTagFunction) { }

		/// <summary>
		/// Defaults to false. It is only set in OnValidate, and OnBeforeDo and OnDo are gated on
		/// it.
		/// </summary>
		private bool _isEnabled;

		public override void OnBeforeDo(IGTBasicProject prj, GTCreoApp app)
		{
			if (!_isEnabled)
				return;
			// Unlike the config.pro task, no target folder is created here.
			SearchExcludeFiles(prj);
		}

        public override void OnDo(IGTBasicProject prj, GTCreoApp app)
		{
			if (!_isEnabled)
				return;
			Logger.Info("{0}", new string('-', 68));

			Logger.Info("Start creating config.sup");

			string folder = GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir);

            // The project must be a GTCreoProject at runtime for this cast.
            SearchConfigFiles((GTCreoProject)prj, folder);
            prj.SendProgressDetail("Creating config");

            if (prj.SysEnv.CopyConfigSup == GTYesNo.Yes)
            {
                Logger.Info("Copy config.sup enabled");
                if (!File.Exists(TargetConfigFile))
                {
                    Logger.Info("Writing config.sup");
                    // false selects the config.sup variant of the base writer, where config.pro
                    // passes true.
                    WriteConfigFile(prj, app, false);
                }
                else
                {
                    Logger.Info("Skip copy config.sup to {0}, found already a config.sup {1}", Path.GetDirectoryName(TargetConfigFile), TargetConfigFile);
                }
            }
            else
            {
                Logger.Info("Copy config.sup disabled");
            }

			Logger.Info("Finished creating config.sup");
			Logger.Info("");
		}

        public override void OnValidate(IGTBasicProject prj, GTCreoApp app)
        {
            var logMessages = new ConcurrentBag<string>
            {
                "**********",
                "\tStart calculate config.sup"
            };

            // Set before the try, so that the disabled case still leaves a clear value for the
            // later phases.
            _isEnabled = prj.SysEnv.CopyConfigSup == GTYesNo.Yes;
            try
            {
	            if (_isEnabled)
	            {
		            logMessages.Add("Copy config.sup enabled");
		            logMessages.Add("\tTarget of config.sup: Creo Text");
		            // The target is always the Creo text folder, and unlike config.pro it is not
		            // passed through ResolveSetting.
		            TargetConfigFile = Path.Combine(app.AppDefinition.GetTextDir(), "config.sup");

		            var configDir = GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir);
		            logMessages.Add("\t\tLocation " + TargetConfigFile);
		            SearchAndAnalyze(prj, app, logMessages, configDir, false);
	            }
	            else
	            {
		            logMessages.Add("Copy config.sup disabled");
	            }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Failures are logged and rethrown as ERR-3; the finally block still sends the
                // messages.
                throw new GTValidationException("ERR-3",
                    "Error during config file handling " + ex.Message, GTErrorObject.GTSeverity.Error);
            }
            finally
            {
                logMessages.Add("\tFinished calculate config.sup");
                logMessages.Add("**********");
                GTProjectLogger.GetInstance().AddMessage(prj.Prj.IntProjectId, GTProjectType.Creo, logMessages);
            }
        }

		private static bool SearchFunction(string x, GTTagList tagList)
			=> TypedSearchFunction(x, tagList, "sup");

		/// <summary>
		/// Same rule as for config.pro, but with the ".sup" ending: "C:\x\config_a.sup" matches,
		/// while "C:\x\a_config.sup" does not.
		/// </summary>
		private static bool SearchTagFunction(string x)
			=> x.Substring(x.LastIndexOf("\\", StringComparison.Ordinal) + 1).StartsWith("config_") && x.EndsWith(".sup");
	}
}
