namespace Shared.DApp.Generic {
    /// <summary>
    /// Project view exposing its configuration, system environment and license context; parameters
    /// are covariant for read-only use.
    /// </summary>
    public interface IGTBasicProject<out P, out S, out Lc> : IGTGenericProject where P : IGTProjectConfiguration where S : GTSystemConfiguration where Lc : IGTLicenseContext {
        /// <summary>
        /// Get the LicenseContext
        /// </summary>
        /// <value>
        /// Instance of LicenseContext
        /// </value>
        Lc LicenseContext { get; }

        P Prj { get; }

        S SysEnv { get; }
    }
}
