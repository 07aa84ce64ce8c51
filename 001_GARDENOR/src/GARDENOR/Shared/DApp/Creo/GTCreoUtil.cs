/*
 * Two helpers for starting Creo: one builds the name of a customization UI file, the other picks a
 * writable working directory and adds a warning to the shared message bag for each fallback.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared.DB.DTO;
using Shared.DApp.Generic;
using Shared.Extensions;
using Shared.Util;

namespace GARDENOR.Shared.DApp.Creo
{
    internal static class GTCreoUtil
    {
        /// <summary>
        /// With appType "x" this gives "creo_x_admin_customization.ui" when isAdmin is true, which
        /// is the default, and "creo_x_customization.ui" otherwise.
        /// </summary>
        public static string GenerateUiFileName(string appType, bool isAdmin = true)
        {
            return isAdmin ? "creo_" + appType + "_admin_customization.ui" : "creo_" + appType + "_customization.ui";
        }
        
        
        /// <summary>
        /// The emptiness test runs on the raw TxtProeUserDir; only a non-empty value is resolved
        /// through app.ResolveSetting. Every failed check ends in the user home directory, with a
        /// warning added to logMessages.
        /// </summary>
        public static string GetWorkingDirectory(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto,GTCreoLicenseContext> prj,GTCreoApp app, ConcurrentBag<string> logMessages)
        {
            string result = prj.Prj.TxtProeUserDir;
            if (result.IsEmpty())
            {
                if (GTFileUtil.HasWriteAccessToFolder(Environment.CurrentDirectory))
                {
                    // A writable current directory is still refused when it lies on a network
                    // drive.
                    if (GTDriveUtil.GetPathDriveType(Environment.CurrentDirectory) != DriveType.Network)
                        return Environment.CurrentDirectory;
                    logMessages.Add("Warn: Can not start from UNC path " + Environment.CurrentDirectory + " fall back to user home " + GTAppUtil.GetUserHome());
                    return GTAppUtil.GetUserHome();
                }
                logMessages.Add("Warn: No write permissions under " + Environment.CurrentDirectory + " fall back to user home " + GTAppUtil.GetUserHome());
                return GTAppUtil.GetUserHome();
            }
            result = app.ResolveSetting(prj.Prj.TxtProeUserDir);
            if (GTFileUtil.HasWriteAccessToFolder(result))
                return result;
            logMessages.Add("Warn: No write permissions under " + result + " fall back to user home " + GTAppUtil.GetUserHome());
            return GTAppUtil.GetUserHome();
        }
    }
}
