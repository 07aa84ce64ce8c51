/*
 * Picks the app status to announce over the messenger. With sync active, it checks whether the
 * sync path points at this machine; with sync inactive, it looks at the drive type of the running
 * executable.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using GalaSoft.MvvmLight.Messaging;
using Shared.AppStatus;
using Shared.Enums.SUT;
using Shared.Messages;

namespace Shared.Util {
    public static class GTRunModeHelper {
        /// <summary>
        /// Counts the path as local when its URI host equals one of this machine's unicast
        /// addresses, when the host's first label equals the machine name, or when the host is
        /// "localhost". For example, \\host1.lan\share on a machine named HOST1 is local. The
        /// gardenor:allowLocalSync argument forces false, and any error counts as local.
        /// </summary>
        public static bool CheckIsLocal(string txtPath) {
            if (GTAbstractGlobals.CmdArgs.ContainsKey("gardenor:allowLocalSync")) return false;
            try {
                if (NetworkInterface.GetAllNetworkInterfaces().Select(netInterface => netInterface.GetIPProperties())
                                    .Any(ipProps => ipProps.UnicastAddresses.Any(a => string.Equals(new Uri(txtPath).Host, a.Address.ToString(), StringComparison.OrdinalIgnoreCase))))
                    return true;
                var host = new Uri(txtPath).Host.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0];
                return host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase) || string.Equals(new Uri(txtPath).Host, "localhost", StringComparison.OrdinalIgnoreCase);
            } catch {
                return true;
            }
        }

        public static void CheckRunMode(string txtPath, GTYesNo active) {
            if (active == GTYesNo.Yes) Messenger.Default.Send(CheckIsLocal(txtPath) ? new GTAddAppStatus(GTAppStates.Local) : new GTAddAppStatus(GTAppStates.SyncMode));
            else {
                // Network status is sent only when the executable runs from a network drive; every
                // other drive type is reported as Local.
                switch (GTAppUtil.GetExecutable().GetPathDriveType()) {
                    case System.IO.DriveType.Network:
                        Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Network));
                        break;
                    default:
                        Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Local));
                        break;
                }
            }
        }
    }
}
