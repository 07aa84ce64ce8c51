/*
 * Builds a pipe address that is distinct per executable and app type by hashing the executable
 * joined with the app type through AsMd5Hash.
 */
using System.ServiceModel;
using GARDENOR.Shared.Util;
using Shared.Extensions;
using Shared.Util;
using Timer = System.Timers.Timer;

namespace GARDENOR.Comm
{
    public static class GTCommUtil
    {
        public const string RemoteEndPoint = "remote";

        public static string GenerateNamedPipe(string appType)
        {
            try
            {
                return "net.pipe://localhost/GARDENOR-" + (GTAppUtil.GetExecutable() + "-" + appType).AsMd5Hash();
            }
            catch
            {
                // Any failure yields one fixed address, shared by every app type.
                return "net.pipe://localhost/GARDENOR-empty";
            }
        }
    }
}
