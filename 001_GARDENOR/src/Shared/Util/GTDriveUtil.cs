/*
 * Classifies a path by drive type, treating UNC paths as network and matching others against
 * mounted drive roots, and checks whether a host answers one ping, with any error reported as
 * false.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace Shared.Util
{
    public static class GTDriveUtil
    {
        public static DriveType GetPathDriveType(this string path)
        {
            if (path.StartsWith(@"\\"))
                return DriveType.Network;
            // Drive names look like C:\ and are matched case-insensitively as a prefix; no match
            // gives Unknown.
            var result = DriveInfo.GetDrives().FirstOrDefault(i => path.StartsWith(i.Name, StringComparison.OrdinalIgnoreCase));
            return result?.DriveType ?? DriveType.Unknown;
        }

        public static bool HostExists(string networkName)
        {
            var ping = new Ping();
            try
            {
                var result = ping.Send(networkName);
                return result != null && result.Status == IPStatus.Success;

            }
            catch
            {
                return false;
            }
            finally
            {
                // Disposed in finally so the Ping is released on success, failure and exception
                // alike.
                ping.Dispose();
            }
        }
    }
}
