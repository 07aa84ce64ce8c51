/*
 * Manages Creo customization .ui files: an admin file placed in the Creo text folder and a user
 * file placed either in the start folder or in a settings folder. OnValidate derives every path
 * and file name into instance fields and checks write access, throwing ERR-4. It also records the
 * user destination on the project. OnBeforeDo deletes old .ui files in home, start and text
 * locations, each according to its own flag. OnDo copies the admin file if it is missing, then the
 * user file. The user file comes from an explicit user-config source if one is set, otherwise from
 * a folder search chain, and an existing destination is never overwritten. The later phases read
 * the fields, so OnValidate must run first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.Util;

using Api.Enums.SUT;

using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Logging;
using GARDENOR.Shared.DApp.Creo;

using NLog;
using IGTBasicProject = Shared.DApp.Generic.IGTBasicProject<GARDENOR.Shared.DB.DTO.GTCreoProjectDto, GARDENOR.Shared.DB.DTO.GTTblSystemEnvDto, GARDENOR.Shared.DApp.Creo.GTCreoLicenseContext>;

namespace GARDENOR.Core.DApp.Creo.ConfigTasks
{
	internal class GTCreoConfigUiHandlerTask : GTGenericCreoTask
	{
		/// <summary>
		/// Together with the next four constants, builds the default settings path
		/// "&lt;AppData&gt;\PTC\ProENGINEER\Wildfire\.wf\.Settings\&lt;ui file&gt;".
		/// </summary>
		private const string Ptc = "PTC";

		private const string ProEngineer = "ProENGINEER";

		private const string Wildfire = "Wildfire";

		private const string Wf = ".wf";

		private const string Settings = ".Settings";

		/// <summary>
		/// Error code used by every access failure thrown in CheckAccess.
		/// </summary>
		private const string ErrorCode = "ERR-4";

		/// <summary>
		/// All set in OnValidate; before that they are null, and File.Exists(null) returns false,
		/// so nothing is deleted.
		/// </summary>
		private string _adminConfigUiFileName, _configUiStart, _configUiHome, _configUiTxT, _userConfigUiFileName, _projectDir;

		/// <summary>
		/// Holds either _configUiStart or _configUiHome, depending on UiFileLocation.
		/// </summary>
		private string _userConfigUiDestination;

		private GTTblSystemEnvDto _sysEnv;

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Returns two single-item lists, admin first and user second, each holding a path or an
		/// empty string. The numbers 0 and 1 are only initial capacities, and each list still gets
		/// its one item.
		/// </summary>
		public List<List<string>> GetConfigs()
		{
			var uiConfigurationFileNames = new List<List<string>>(2)
			{
				new List<string>(0){SearchAdminUiFile()},
				new List<string>(1){SearchUserUiFile()}
			};
			return uiConfigurationFileNames;
		}

        public override void OnBeforeDo(IGTBasicProject prj, GTCreoApp app)
		{
			// Falls back to the project's environment when OnValidate has not stored one.
			if (_sysEnv == null) _sysEnv = prj.SysEnv;
			//Cleaning
			if (_sysEnv.DelConfigWinInHome == GTYesNo.Yes && File.Exists(_configUiHome))
			{
				Logger.Info("Deleting {0}", _configUiHome);
				GTFileUtil.Delete(_configUiHome, true, false);
			}
			else
			{
				Logger.Info("Skip deleting {0}", _configUiHome);
			}
			if (_sysEnv.DelConfigWinInStart == GTYesNo.Yes && File.Exists(_configUiStart))
			{
				Logger.Info("Deleting {0}", _configUiStart);
				GTFileUtil.Delete(_configUiStart, true, false);
			}
			else
			{
				Logger.Info("Skip deleting {0}", _configUiStart);
			}
			if (_sysEnv.DelConfigWinInText == GTYesNo.Yes && File.Exists(_configUiTxT))
			{
				Logger.Info("Deleting {0}", _configUiTxT);
				GTFileUtil.Delete(_configUiTxT, true, false);
			}
			else
			{
				Logger.Info("Skip deleting {0}", _configUiTxT);
			}
		}

        public override void OnDo(IGTBasicProject prj, GTCreoApp app)
		{
			try
			{
			    // The home path is resolved again here, although OnValidate already resolved it.
			    _configUiHome = app.ResolveSetting(_configUiHome);
				Logger.Info("{0}", new string('-', 68));

				prj.SendProgressDetail("Copy config");

				if (prj.SysEnv.CopyConfigWin != GTYesNo.Yes)
				{
					Logger.Info("Copy customization.ui disabled");
					return;
				}
				Logger.Info("Copy customization.ui enabled");

				//Admin
				string adminUiDestination = Path.Combine(app.AppDefinition.GetTextDir(), _adminConfigUiFileName);
				string adminUi = SearchAdminUiFile();
				// The admin file is copied only when it is absent at the destination, the source
				// exists and the destination is writable. An empty search result fails
				// File.Exists, so nothing is copied.
				if (!File.Exists(adminUiDestination) && File.Exists(adminUi) && GTFileUtil.HasWriteAccessToFile(adminUiDestination, null))
					TryCopyFile(adminUi, adminUiDestination);

				//User
				if (CopyUserUi(prj, app, _userConfigUiDestination))
					return;
				if (File.Exists(_userConfigUiDestination))
				{
					Logger.Info("Skipping copy ui file. File {0} exists. Do not overwrite file.", _userConfigUiDestination);
					return;
				}
				if (!GTFileUtil.HasWriteAccessToFile(_userConfigUiDestination, null))
				{
					Logger.Info("Skipping copy ui file. No rwx access for {0} .", _userConfigUiDestination);
					return;
				}
				
				// The source may be empty if the search found nothing; TryCopyFile then catches
				// the failure and logs it.
				CopyUiToUserDir(SearchUserUiFile(), _userConfigUiDestination);
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
			}
			finally
			{
				Logger.Info("");
			}
		}

        public override void OnValidate(IGTBasicProject prj, GTCreoApp app)
        {
            // For a software type value T these become "creo_T_admin_customization.ui" and
            // "creo_T_customization.ui".
            _adminConfigUiFileName = "creo_" + app.AppDefinition.GetSoftwareType() + "_admin_customization.ui";
            _userConfigUiFileName = "creo_" + app.AppDefinition.GetSoftwareType() + "_customization.ui";

            var logMessages = new ConcurrentBag<string>
            {
                "**********",
                "\tStart calculate config.ui",
                prj.SysEnv.UiFileLocation == RenneLioFileLocation.Start ? "\tDestination user config.ui Start folder" : "\tDestination user config.ui %PTC_WF_ROOT%"
            };
		    _sysEnv = prj.SysEnv;
			_projectDir = GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir);

		    // The text-folder file name uses GenerateUiFileName(..., true), whereas the home and
		    // start names pass false.
		    _configUiTxT = app.ResolveSetting(Path.Combine(app.AppDefinition.GetTextDir(), GTCreoUtil.GenerateUiFileName(app.AppDefinition.GetSoftwareType(), true)));
		    if (prj.Prj.PtcWfRoot.IsEmpty())
		        _configUiHome = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Ptc, ProEngineer, Wildfire, Wf, Settings, GTCreoUtil.GenerateUiFileName(app.AppDefinition.GetSoftwareType(),false));
		    else
            {
                try
                {
                    _configUiHome = Path.Combine(app.ResolveSetting(prj.Prj.PtcWfRoot), Settings, GTCreoUtil.GenerateUiFileName(app.AppDefinition.GetSoftwareType(), false));
                }
                catch
                {
                    _configUiHome = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Ptc, ProEngineer, Wildfire, Wf, Settings, GTCreoUtil.GenerateUiFileName(app.AppDefinition.GetSoftwareType(), false));
                }
            }
            _configUiHome = app.ResolveSetting(_configUiHome);
            // An empty or null start folder falls back to the current directory.
            _configUiStart = app.ResolveSetting(Path.Combine(prj.Prj.TxtProeUserDir.IsEmpty() ? Environment.CurrentDirectory : prj.Prj.TxtProeUserDir, GTCreoUtil.GenerateUiFileName(app.AppDefinition.GetSoftwareType(), false)));
            // Start selects the start folder; any other location value selects the home path.
            _userConfigUiDestination = prj.SysEnv.UiFileLocation == RenneLioFileLocation.Start ? _configUiStart : _configUiHome;
            ((GTCreoProject)prj).UserUiDestination = _userConfigUiDestination;

            // Throws on missing rights; the lines below then do not run, so nothing is sent to the
            // project logger.
            CheckAccess(prj, logMessages);

		    if (!File.Exists(_configUiHome))
                logMessages.Add(_configUiHome + " not found");
		    logMessages.Add("\tFinished calculate config.ui");
            logMessages.Add("**********");
            GTProjectLogger.GetInstance().AddMessage(prj.Prj.IntProjectId, GTProjectType.Creo, logMessages);
        }

		private void CheckAccess(IGTBasicProject prj, ConcurrentBag<string> logMessages)
		{
			// The home file is checked whether or not it exists, while the text-folder file is
			// checked only when present.
			if (_sysEnv.DelConfigWinInHome == GTYesNo.Yes && !GTFileUtil.HasWriteAccessToFile(_configUiHome, logMessages))
				throw new GTValidationException(ErrorCode, "Insufficient rights for file " + _configUiHome, GTErrorObject.GTSeverity.Error);
			if (_sysEnv.DelConfigWinInText == GTYesNo.Yes && File.Exists(_configUiTxT) && !GTFileUtil.HasWriteAccessToFile(_configUiTxT, logMessages))
				throw new GTValidationException(ErrorCode, "Insufficient rights for file " + _configUiTxT, GTErrorObject.GTSeverity.Error);
			if (!File.Exists(_configUiTxT))
				logMessages.Add(_configUiTxT + " not found");
			// Needs a writable home folder whenever copying and ConfigInHome are both Yes,
			// whatever UiFileLocation selects.
			if (prj.SysEnv.CopyConfigWin == GTYesNo.Yes && prj.SysEnv.ConfigInHome == GTYesNo.Yes && !GTFileUtil.HasWriteAccessToFolder(Path.GetDirectoryName(_configUiHome), logMessages, ""))
				throw new GTValidationException(ErrorCode, "Insufficient rights for file " + _configUiHome, GTErrorObject.GTSeverity.Error);
		}

		private static void CopyUiToUserDir(string uiFile, string userConfigUiDestination)
		{
			string dir = Path.GetDirectoryName(userConfigUiDestination);
			if (!GTFileUtil.DirectoryExists(dir) && dir != null)
				Directory.CreateDirectory(dir);

			TryCopyFile(uiFile, userConfigUiDestination);
		}

		/// <summary>
		/// Returns true only when UserConfigDir and UserConfigWin are both set, the resolved source
		/// exists, the destination is absent and the copy succeeds. The skip message below is also
		/// written when either setting is empty.
		/// </summary>
		private static bool CopyUserUi(IGTBasicProject prj, IGTBaseApp app,string userConfigUiDestination)
		{
			if (!prj.SysEnv.UserConfigDir.IsEmpty() && !prj.SysEnv.UserConfigWin.IsEmpty())
			{
				string source = app.ResolveSetting(Path.Combine(prj.SysEnv.UserConfigDir, prj.SysEnv.UserConfigWin));
				if (!File.Exists(source))
				{
					Logger.Info("No ui file found in {0}", source);
					return false;
				}

				Logger.Info("Found user config.ui {0}", source);
				if (!File.Exists(userConfigUiDestination))
					return TryCopyFile(source, userConfigUiDestination);
			}

			Logger.Info("Skip copy user config.ui, found config.ui in {0}", userConfigUiDestination);
			return false;
		}

		/// <summary>
		/// Same order as the config.val search: user folder (units only), project folder, unit
		/// folders in reverse, then the standard folder. Any exception yields an empty string.
		/// </summary>
		private string SearchAdminUiFile()
		{
			try
			{
				if (GTGlobals.UseUnits())
				{
                    string unitFile = Path.Combine(GTAppUtil.GetCurrentUserFolder(), _adminConfigUiFileName);
					if (File.Exists(unitFile))
						return unitFile;
				}

				string configFile = Path.Combine(_projectDir, _adminConfigUiFileName);
				if (File.Exists(configFile)) return configFile;

			    if (GTGlobals.UseUnits())
			        foreach (string unitFolder in GTAppUtil.GetCurrentUnitFolders().Reverse())
			        {
			            string file = Path.Combine(unitFolder, _adminConfigUiFileName);
			            if (File.Exists(file)) return file;
			        }

			    string standardPath = Path.Combine(GTAppUtil.GetStandardFolder(), _adminConfigUiFileName);
				return File.Exists(standardPath) ? standardPath : string.Empty;
			}
			catch
			{
				return string.Empty;
			}
		}

		private string SearchUserUiFile()
		{
			// The first step here is gated by HasAdvExtLic rather than UseUnits. This method has
			// no catch, so exceptions reach the caller.
			if (GTGlobals.HasAdvExtLic)
			{
				string unitFile = Path.Combine(GTAppUtil.GetCurrentUserFolder(), _userConfigUiFileName);
				if (File.Exists(unitFile))
					return unitFile;
			}

		    string configFile = Path.Combine(_projectDir, _userConfigUiFileName);
		    if (File.Exists(configFile)) return configFile;

		    if (GTGlobals.UseUnits())
		        foreach (string unitFolder in GTAppUtil.GetCurrentUnitFolders().Reverse())
		        {
		            string file = Path.Combine(unitFolder, _userConfigUiFileName);
		            if (File.Exists(file)) return file;
		        }

		    string standardPath = Path.Combine(GTAppUtil.GetStandardFolder(), _userConfigUiFileName);
		    return File.Exists(standardPath) ? standardPath : string.Empty;
		}

		/// <summary>
		/// Creates the target folder, copies with overwrite, and returns false on any exception
		/// after logging its base exception.
		/// </summary>
		private static bool TryCopyFile(string adminUi, string adminUiDestination)
		{
			try
			{
				string dir = Path.GetDirectoryName(adminUiDestination);
				if (dir != null) Directory.CreateDirectory(dir);

				File.Copy(adminUi, adminUiDestination, true);
				Logger.Info("Copy ui file from {0} to {1}", adminUi, adminUiDestination);
				return true;
			}
			catch (Exception ex)
			{
				Logger.Error("ERROR: Can not write file {0} to {1}. Reason {2}", adminUi, adminUiDestination, ex.GetBaseException());
				Logger.Debug(ex);
				return false;
			}
		}
	}
}
