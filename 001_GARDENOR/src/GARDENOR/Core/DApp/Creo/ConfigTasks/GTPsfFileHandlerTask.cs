/*
 * Writes a start file named gardenor.psf for the app, first into the app's execution directory
 * and, if that write throws, into a matching folder under the user's local VirtualStore directory.
 * OnValidate only records a write-access check in the project log and does not decide where OnDo
 * writes. WritePsfFile produces fixed text: product name, a description carrying the version of
 * the assembly that defines App, an optional ship code, the common-files path, and run lines for
 * an environment batch file, nmsd and xtop.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB.DTO;
using Shared.DApp.Generic;
using Shared.Util;
using NLog;

namespace GARDENOR.Core.DApp.Creo.ConfigTasks
{
    internal class GTPsfFileHandlerTask : GTGenericCreoTask
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public override void OnDo(
            IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app)
        {
            prj.SendProgressDetail("Copy startkey");
            Logger.Info("{0}", new string('-', 68));
            Logger.Info("Copy startkey");
            try
            {
                // Any exception from the first write, not only a denied access, sends control to
                // the VirtualStore fallback.
                try
                {
                    var gardenorPsf = Path.Combine(app.AppDefinition.GetExecutionDir(), "gardenor.psf");
                    WritePsfFile(app, gardenorPsf);
                }
                catch
                {
                    try
                    {
                        // Substring(3) drops the drive prefix, so "C:\Program Files\App" becomes
                        // "Program Files\App" and is rebuilt under
                        // LocalApplicationData\VirtualStore; a directory string shorter than three
                        // characters throws here and is logged below.
                        var gardenorPsf = Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            "VirtualStore",
                            app.AppDefinition.GetExecutionDir().Substring(3));
                        if (!GTFileUtil.DirectoryExists(gardenorPsf))
                            Directory.CreateDirectory(gardenorPsf);
                        gardenorPsf = Path.Combine(gardenorPsf, "gardenor.psf");
                        WritePsfFile(app, gardenorPsf);
                    }
                    catch (Exception e)
                    {
                        // A failed fallback is only logged and not rethrown, so the task ends
                        // without a psf file and later tasks still run.
                        Logger.Error(e);
                    }
                }
            }
            finally 
            {
                Logger.Info("");
                Logger.Info("Finished copy startkey");
            }
        }

        public override void OnValidate(
            IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app)
        {
            // The messages go to the project logger in the finally block, so they are sent even if
            // HasWriteAccessToFolder throws; that method also receives the bag and can add its own
            // lines.
            var ret = new ConcurrentBag<string>
            {
               "**********",
               $"\tChecking write access {app.AppDefinition.GetExecutionDir()}"
            };
            try
            {
                if (!GTFileUtil.HasWriteAccessToFolder(app.AppDefinition.GetExecutionDir(), ret))
                    ret.Add($"\tWarn: Can not write gardenor.psf to {app.AppDefinition.GetExecutionDir()}. Using VirtualStore instead.");
                ret.Add("\tUser has write access");
                ret.Add("\tFinished checking write access");
                ret.Add("**********");
            }
            finally
            {
                Shared.Logging.GTProjectLogger.GetInstance().AddMessage(prj.Prj.IntProjectId, GTProjectType.Creo, ret);
            }
        }

        private static void WritePsfFile(GTCreoApp app, string gardenorPsf)
        {
            Logger.Info("Writing psf file to {0}", gardenorPsf);
            // Passing false for append overwrites any existing file, and ASCII encoding turns
            // non-ASCII characters in names or paths into '?'.
            using (TextWriter textWriter = new StreamWriter(gardenorPsf, false, System.Text.Encoding.ASCII, 65536))
            {
                textWriter.WriteLine("// PTC - PSF file: gardenor");
                textWriter.WriteLine("//");
                textWriter.WriteLine("PRODUCT=" + app.AppDefinition.GetName());
                textWriter.WriteLine(string.Format("DESC=Creo - Brightline Starter {0}", typeof(App).Assembly.GetName().Version));
                // The SHIPCODE line is left out only when the value is null; an empty string still
                // writes "SHIPCODE=".
                if (app.AppDefinition.Shipcode != null)
                    textWriter.WriteLine("SHIPCODE=" + app.AppDefinition.Shipcode);
                textWriter.WriteLine("CREO_COMMON_FILES=" + app.AppDefinition.GetCommonsDirRelative());
                textWriter.WriteLine("//");
                // The %NAME% placeholders are written literally for the launcher to expand, and
                // each doubled backslash in the C# literal becomes a single one in the file.
                textWriter.WriteLine("ENV=MECH_LP=%PRO_DIRECTORY%\\mech");
                textWriter.WriteLine("ENV=MECH_HOME=%MECH_LP%\\%PRO_MACHINE_TYPE%");
                textWriter.WriteLine("RUN=\"%MECH_LP%\\install\\nt\\pro_mech_env.bat\"");
                textWriter.WriteLine(
                    "RUN=\"%PRO_DIRECTORY%\\%PRO_MACHINE_TYPE%\\nms\\nmsd.exe\" -noservice -timeout %NMSD_TIMEOUT% &");
                textWriter.WriteLine("RUN=\"%PRO_DIRECTORY%\\%PRO_MACHINE_TYPE%\\obj\\xtop.exe\"");
                textWriter.WriteLine("// USER - PSF");
                textWriter.WriteLine("// Add User specific environment or run applications below here");
            }
        }
    }
}
