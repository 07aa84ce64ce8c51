using System.Collections.Generic;

namespace GARDENOR.Shared.DApp.Creo.License
{
    public class GTAddPtcLicenseContextMessage
    {
        /// <summary>
        /// the base license like "pfly4"
        /// </summary>
        public List<string> BaseLics { get; }

        /// <summary>
        /// the license options like "manufacturing-igs"
        /// </summary>
        public List<string> Features { get; }

        /// <summary>
        /// license resources file like [License_dir]/license.res
        /// </summary>
        public string LicRes { get; }

        /// <summary>
        /// path to the executable of pflstatus
        /// </summary>
        public string PfPlStatusExe { get; }

        /// <summary>
        /// the server string (port@host) or license file
        /// </summary>
        public string Server { get; }

        /// <summary>
        /// the timeout
        /// </summary>
        public int Timeout { get; }

        public GTAddPtcLicenseContextMessage(string server, List<string> baseLics, List<string> features, string pfplStatusExe, string licRes, int timeout)
        {
            // Trim throws on a null server string.
            Server = server.Trim();
            Features = features;
            BaseLics = baseLics;
            PfPlStatusExe = pfplStatusExe;
            LicRes = licRes;
            Timeout = timeout;
        }
    }

    /// <summary>
    /// Carries no data; its type alone is the message.
    /// </summary>
    public class GTLicStatusMightChanged
    {

    }

    public class GTResetPtcLicenseContext
    {
        public bool Force { get; }
        public GTResetPtcLicenseContext(bool force = false)
        {
            // Defaults to false when no argument is given.
            Force = force;
        }
    }
}
