/*
 * Prepares Creo's configuration files before start, in two phases that share instance fields.
 * OnValidate copies .psf key files and matching .bat launchers into the app's text directory, then
 * computes the paths of config.pro in the start and text directories and of config.sup, and throws
 * GTValidationException "ERR-4" when a file marked for deletion is not writable. OnBeforeDo reads
 * those stored paths and deletes each file whose system-environment flag is Yes. When a delete
 * fails in GUI mode, it asks the user whether to abort the start. OnValidate must therefore run
 * first on the same instance, or the path fields are still null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NLog;
using CreoApp.DApp.Creo;
using Shared.AppStatus;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Enums;
using Shared.Extensions;
using Shared.Messages;
using Shared.Util;
using MahApps.Metro.Controls.Dialogs;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Logging;
using File = System.IO.File;

namespace GARDENOR.Core.DApp.Creo.ConfigTasks
{
	/// <summary>
	/// Handles files on creo start
	/// </summary>
	internal class GTCreoFileHandlerTask : GTGenericCreoTask
	{
		private const string Err4 = "ERR-4";
		private const string DeletingFileLog = "Deleting {0}";
		private const string DeletingFileSkippedLog = "Skip deleting {0}";

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Computed once when the type is initialised, from the user home folder.
		/// </summary>
		private static readonly string UserHomeCpro = Path.Combine(GTAppUtil.GetUserHome(), "config.pro");
		private string _startDirCpro;
		private GTTblSystemEnvDto _sysEnv;
		private string _txtDirCpro;
		private string _txtDirCsup;

		public override void OnBeforeDo(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj,
			GTCreoApp app)
		{
			// Keeps the environment stored by OnValidate if present, so both phases check the same
			// flags.
			if (_sysEnv == null)
				_sysEnv = prj.SysEnv;

			if (_sysEnv.DelConfigProInHome == global::Shared.Enums.SUT.GTYesNo.Yes && File.Exists(UserHomeCpro))
			{
				Logger.Info(DeletingFileLog, UserHomeCpro);
				// A failed delete only prompts in GUI mode; otherwise the start continues with the
				// file left in place. Answering yes sets app.UserAbort; answering no continues.
				if (!GTFileUtil.Delete(UserHomeCpro, true, false) && GTGlobals.AppStatus.Contains(GTAppStates.Gui))
					Messenger.Default.Send(new GTAskUserMessage("Creo_Error_Ask_User",
						"Creo_Error_Delete_UserConfigPro", MessageDialogStyle.AffirmativeAndNegative, ret =>
						{
							if (ret != MessageDialogResult.Affirmative) return;
							app.UserAbort = true;
							Logger.Warn("Creo start aboarted by user.");
							Logger.Warn("{0} could not be deleted", UserHomeCpro);
						}, GTAskUserMessage.YesNoDialogSettings));
			}
			else
			{
				Logger.Info(DeletingFileSkippedLog, UserHomeCpro);
			}

			if (_sysEnv.DelConfigProInStart == global::Shared.Enums.SUT.GTYesNo.Yes && File.Exists(_startDirCpro))
			{
				Logger.Info(DeletingFileLog, _startDirCpro);

				if (!GTFileUtil.Delete(_startDirCpro, true, false) && GTGlobals.AppStatus.Contains(GTAppStates.Gui))
					Messenger.Default.Send(new GTAskUserMessage("Creo_Error_Ask_User",
						"Creo_Error_Delete_StartConfigPro", MessageDialogStyle.AffirmativeAndNegative, ret =>
						{
							if (ret != MessageDialogResult.Affirmative) return;
							app.UserAbort = true;
							Logger.Warn("Creo start aboarted by user.");
							Logger.Warn("{0} could not be deleted", _startDirCpro);
						}, GTAskUserMessage.YesNoDialogSettings));
			}
			else
			{
				Logger.Info(DeletingFileSkippedLog, _startDirCpro);
			}

			// Unlike the other three files, this one is only deleted in GUI mode; otherwise it is
			// logged as skipped.
			if (_sysEnv.DelConfigProInText == global::Shared.Enums.SUT.GTYesNo.Yes && File.Exists(_txtDirCpro) &&
			    GTGlobals.AppStatus.Contains(GTAppStates.Gui))
			{
				Logger.Info(DeletingFileLog, _txtDirCpro);

				if (!GTFileUtil.Delete(_txtDirCpro, true, false) && GTGlobals.AppStatus.Contains(GTAppStates.Gui))
					Messenger.Default.Send(new GTAskUserMessage("Creo_Error_Ask_User",
						"Creo_Error_Delete_TxTConfigPro", MessageDialogStyle.AffirmativeAndNegative, ret =>
						{
							if (ret != MessageDialogResult.Affirmative) return;
							app.UserAbort = true;
							Logger.Warn("Creo start aboarted by user.");
							Logger.Warn("{0} could not be deleted", _txtDirCpro);
						}, GTAskUserMessage.YesNoDialogSettings));
			}
			else
			{
				Logger.Info(DeletingFileSkippedLog, _txtDirCpro);
			}

			if (_sysEnv.DelConfigSupInText == global::Shared.Enums.SUT.GTYesNo.Yes && File.Exists(_txtDirCsup))
			{
				Logger.Info(DeletingFileLog, _txtDirCsup);

				if (!GTFileUtil.Delete(_txtDirCsup, true, false) && GTGlobals.AppStatus.Contains(GTAppStates.Gui))
					Messenger.Default.Send(new GTAskUserMessage("Creo_Error_Ask_User",
						"Creo_Error_Delete_TxTConfigSup", MessageDialogStyle.AffirmativeAndNegative, ret =>
						{
							if (ret != MessageDialogResult.Affirmative) return;
							app.UserAbort = true;
							Logger.Warn("Creo start aboarted by user.");
							Logger.Warn("{0} could not be deleted", _txtDirCsup);
						}, GTAskUserMessage.YesNoDialogSettings));
			}
			else
			{
				Logger.Info(DeletingFileSkippedLog, _txtDirCsup);
			}
		}

		/// <summary>
		/// Only logs a separator and reports progress; an exception from progress reporting is
		/// logged rather than propagated.
		/// </summary>
		public override void OnDo(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj,
			GTCreoApp app)
		{
			try
			{
				Logger.Info("{0}", new string('-', 68));
				prj.SendProgressDetail("Copy config");
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}
			finally
			{
				Logger.Info(string.Empty);
			}
		}

		/// <summary>
		/// On validate
		/// </summary>
		/// <exception cref="GTValidationException"></exception>
		public override void OnValidate(
			IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app)
		{
			// A ConcurrentBag does not keep insertion order, so the collected lines may reach the
			// project log in a different order than added.
			var logContent = new ConcurrentBag<string>
			{
				new string('*', 10),
				"\tStart calculate creo files"
			};
			try
			{
				// Keys are copied before any rights check, so they are already in place even if a
				// check below throws.
				CopyKey(prj, app, logContent);

				_sysEnv = prj.SysEnv;
				_txtDirCpro = Path.Combine(app.AppDefinition.GetTextDir(), "config.pro");

				_txtDirCsup = Path.Combine(app.AppDefinition.GetTextDir(), "config.sup");

				// The project's own user dir wins unless it is empty or the app runs in Admin
				// state. With no directory at all, the current directory is used; for example
				// "C:\work" gives "C:\work\config.pro" before ResolveSetting expands it.
				var startOption = !prj.Prj.TxtProeUserDir.IsEmpty() &&
				                  !GTGlobals.AppStatus.Contains(GTAppStates.Admin)
					? prj.Prj.TxtProeUserDir
					: prj.SysEnv.ProeUserDir;

				_startDirCpro = startOption.IsEmpty()
					? Path.Combine(Environment.CurrentDirectory, "config.pro")
					: Path.Combine(startOption, "config.pro");

				_startDirCpro = app.ResolveSetting(_startDirCpro);

				// Throws only when deletion is enabled, the file exists and write access is
				// missing; the "has rwx" line below is logged whenever no exception occurs,
				// including when the check was skipped.
				if (_sysEnv.DelConfigProInHome == global::Shared.Enums.SUT.GTYesNo.Yes && File.Exists(UserHomeCpro) &&
				    !GTFileUtil.HasWriteAccessToFile(UserHomeCpro, logContent))
					throw new GTValidationException(Err4, "Insufficient rights for file " + UserHomeCpro,
						GTErrorObject.GTSeverity.Error);

				logContent.Add("\t" + UserHomeCpro + " has rwx");

				if (_sysEnv.DelConfigProInStart == global::Shared.Enums.SUT.GTYesNo.Yes && File.Exists(_startDirCpro) &&
				    !GTFileUtil.HasWriteAccessToFile(_startDirCpro, logContent))
					throw new GTValidationException(Err4, "Insufficient rights for file " + _startDirCpro,
						GTErrorObject.GTSeverity.Error);

				logContent.Add("\t" + _startDirCpro + " has rwx");

				if (_sysEnv.DelConfigProInText == global::Shared.Enums.SUT.GTYesNo.Yes && File.Exists(_txtDirCpro) &&
				    !GTFileUtil.HasWriteAccessToFile(_txtDirCpro, logContent))
					throw new GTValidationException(Err4, "Insufficient rights for file " + _txtDirCpro,
						GTErrorObject.GTSeverity.Error);

				logContent.Add("\t" + _txtDirCpro + " has rwx");


				// When config.sup is to be copied, the whole text directory must be writable, not
				// a single file.
				if (prj.SysEnv.CopyConfigSup == global::Shared.Enums.SUT.GTYesNo.Yes && !GTFileUtil.HasWriteAccessToFolder(
					    app.AppDefinition.GetTextDir(), logContent))
					throw new GTValidationException(Err4, "Insufficient rights for file " + app.AppDefinition.GetTextDir(),
						GTErrorObject.GTSeverity.Error);

				logContent.Add("\t" + app.AppDefinition.GetTextDir() + " has rwx");

				logContent.Add("\tFinished calculate creo files");
				logContent.Add(new string('*', 10));
			}
			finally
			{
				// Runs in finally, so the collected lines are logged even when a validation
				// exception is thrown.
				GTProjectLogger.GetInstance()
					.AddMessage(prj.Prj.IntProjectId, GTProjectType.Creo, logContent);
			}
		}


		/// <summary>
		/// Copies every eligible .psf file from the standard folder, then the reversed unit
		/// folders, the project folder and, with units, the user folder. Destinations share the
		/// file name, so a later folder overwrites an earlier one: key.psf in both standard and
		/// project ends up as the project copy.
		/// </summary>
		private static void CopyAllPsfKeys(
			IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app,
			ConcurrentBag<string> logMessages)
		{
			logMessages.Add("Sync all psf files");
			//look into standard folder
			DoCopyAllPsfKeys(app, logMessages, SearchPsfKeys(GTAppUtil.GetStandardFolder()));

			if (GTGlobals.UseUnits())
			{
				// Look into unit folders
				foreach (var folder in GTAppUtil.GetCurrentUnitFolders().Reverse())
					DoCopyAllPsfKeys(app, logMessages, SearchPsfKeys(folder));
			}

			// look into new project folder
			DoCopyAllPsfKeys(app, logMessages, SearchPsfKeys(GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir)));

			//look into curr environment folder
			if (GTGlobals.UseUnits())
				DoCopyAllPsfKeys(app, logMessages, SearchPsfKeys(GTAppUtil.GetCurrentUserFolder()));
		}

		/// <summary>
		/// Syncing only happens when enabled and the text directory is writable. With the
		/// project-key-only option, every key in PsfKeyList is copied if the user must define a key
		/// but has none; otherwise only TxtProeKey is copied. Without that option, all keys are
		/// synced. The casts throw InvalidCastException if prj is not a GTCreoProject.
		/// </summary>
		private static void CopyKey(
			IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app,
			ConcurrentBag<string> logMessages)
		{
			if (prj.Prj.SutSyncProekeys == global::Shared.Enums.SUT.GTYesNo.Yes &&
			    GTFileUtil.HasWriteAccessToFolder(app.AppDefinition.GetTextDir()))
			{
				logMessages.Add("Sync psf files is enabled");
				if (prj.SysEnv.SutOnlyProjectkey == global::Shared.Enums.SUT.GTYesNo.Yes)
					if (((GTCreoProject) prj).UserMustDefine && prj.Prj.TxtProeKey.IsEmpty())
						foreach (var psfKeyUsageDto in ((GTCreoProject) prj).PsfKeyList)
							CopyProjectKeyOnly(psfKeyUsageDto.PsfKey, prj.Prj.TxtApplprojectdir, app, logMessages);
					else
						CopyProjectKeyOnly(prj.Prj.TxtProeKey, prj.Prj.TxtApplprojectdir, app, logMessages);
				else
					CopyAllPsfKeys(prj, app, logMessages);
			}
			else
			{
				// The permission error is logged only when syncing was requested; in both cases
				// the sync is reported as disabled.
				if (prj.Prj.SutSyncProekeys == global::Shared.Enums.SUT.GTYesNo.Yes &&
				    !GTFileUtil.HasWriteAccessToFolder(app.AppDefinition.GetTextDir()))
					logMessages.Add("Error: Missing Write Permission in " + app.AppDefinition.GetTextDir());

				logMessages.Add("Sync psf files is disabled");
			}
		}

		/// <summary>
		/// Same folder precedence as CopyAllPsfKeys but for one named key; a null name is logged
		/// and nothing is copied, and each missing source is logged as not found.
		/// </summary>
		private static void CopyProjectKeyOnly(string psf, string applDir, GTCreoApp app,
			ConcurrentBag<string> logMessages)
		{
			if (psf == null)
			{
				logMessages.Add("No PSF found.");
				return;
			}

			logMessages.Add("Sync only " + psf);
			var psfPathStandard = Path.Combine(GTAppUtil.GetStandardFolder(), psf);
			var psfPathNewProject = Path.Combine(GTAppUtil.GetProjectFolder(applDir), psf);

			DoCopyPsfKey(app, logMessages, psf, psfPathStandard);

			if (GTGlobals.UseUnits())
				foreach (var folder in GTAppUtil.GetCurrentUnitFolders().Reverse())
					DoCopyPsfKey(app, logMessages, psf, Path.Combine(folder, psf));


			DoCopyPsfKey(app, logMessages, psf, psfPathNewProject);
			if (GTGlobals.UseUnits())
				DoCopyPsfKey(app, logMessages, psf, Path.Combine(GTAppUtil.GetCurrentUserFolder(), psf));
		}

		private static void CopyPsfAndCreateBat(GTCreoApp app, string file, string psfFile)
		{
			var fileName = app.AppDefinition.GetPsfFile(psfFile);

			TryCopyFile(app, file, psfFile, fileName);
		}

		private static void DoCopyAllPsfKeys(GTCreoApp app, ConcurrentBag<string> logMessages,
			IEnumerable<string> files)
		{
			// A file that still fails after TryCopyFile's retries is logged and the loop moves on
			// to the next file.
			foreach (var file in files)
			{
				var psfFile = Path.GetFileName(file);

				logMessages.Add("Sync " + psfFile);

				try
				{
					CopyPsfAndCreateBat(app, file, psfFile);
				}
				catch (Exception e)
				{
					logMessages.Add($"ERROR: Can not write file {psfFile} to {app.AppDefinition.GetPsfFile(psfFile)}. Reason {e.GetBaseException()}");
					Logger.Debug(e);
				}
			}
		}

		private static void DoCopyPsfKey(GTCreoApp app, ConcurrentBag<string> logMessages, string psf, string psfPath)
		{
			if (File.Exists(psfPath))
			{
				logMessages.Add("Sync only " + psf);
				try
				{
					CopyPsfAndCreateBat(app, psfPath, psf);
				}
				catch (Exception e)
				{
					logMessages.Add($"ERROR: Can not write file {psfPath} to {app.AppDefinition.GetPsfFile(psf)}. Reason {e.GetBaseException()}");
					Logger.Debug(e);
				}
			}
			else
			{
				logMessages.Add("File " + psf + " not found");
			}
		}

		private static IEnumerable<string> SearchPsfKeys(string searchFolder)
		{
			IEnumerable<string> fileInfos;
			try
			{
				// Keeps names not starting with "_" whose path ends in ".psf", sorted by file
				// name. The list is built inside the try so that enumeration errors, such as a
				// missing folder, are caught here and give an empty result.
				fileInfos = new System.Collections.Generic.List<string>(from x in Directory.EnumerateFiles(searchFolder)
					let action = Path.GetFileName(x)
					where action?.StartsWith("_") == false && x.EndsWith(".psf")
					orderby x.Substring(x.LastIndexOf("\\", StringComparison.Ordinal) + 1)
					select x);
			}
			catch (Exception e)
			{
				Logger.Debug(e);
				fileInfos = new System.Collections.Generic.List<string>(0);
			}

			return fileInfos;
		}

		/// <summary>
		/// On any exception it waits 50 ms and retries with count + 1, rethrowing once count
		/// exceeds 10, so there are 12 attempts in total; each retry repeats the .psf copy as well.
		/// </summary>
		private static void TryCopyFile(GTCreoApp app, string file, string psfFile, string destFileName, int count = 0)
		{
			try
			{
				File.Copy(file ?? throw new InvalidOperationException(), destFileName, true);

				// The launcher is looked up beside the source: C:\std\key.psf gives
				// C:\std\key.bat, copied to the text directory as key.bat.
				var batSourceFile = Path.Combine(
					Path.GetDirectoryName(file) ?? throw new InvalidOperationException(),
					Path.GetFileNameWithoutExtension(file) + ".bat");
				var batDestFileName = Path.GetFileNameWithoutExtension(psfFile) + ".bat";

				var batDestPath = app.AppDefinition.GetPsfFile(batDestFileName);

				// A source .bat always overwrites the destination; without one, a launcher is
				// generated only when no destination .bat exists yet, so an existing one is kept.
				if (File.Exists(batSourceFile))
				{
					File.Copy(batSourceFile, batDestPath, true);
				}
				else if (!File.Exists(batDestPath))
				{
					// The generated launcher calls the app executable with the copied .psf path
					// and passes on all further arguments via %*.
					var fileContent = "\"" + app.GetExecutionFile() + "\" \"" + destFileName + "\" %*";
					var dataLines = new[]
					{
						"@echo off",
						fileContent
					};

					File.WriteAllLines(batDestPath, dataLines);
				}
			}
			catch
			{
				if (count > 10) throw;
				count++;
				Thread.Sleep(50);
				TryCopyFile(app, file, psfFile, destFileName, count);
			}
		}
	}
}
