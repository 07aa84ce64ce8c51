namespace Shared.DApp.Generic {
    /// <summary>
    /// License information for one application feature.
    /// </summary>
    public interface IGTLicenseContext {
        /// <summary>
        /// Get the Name of the licensed feature
        /// </summary>
        /// <value>
        /// Name of the Feature
        /// </value>
        string ApplicationName { get; }

        #region Methods

        /// <summary>
        /// Returns the Name of the licensed feature
        /// </summary>
        /// <returns>
        /// string withe the feature name
        /// </returns>
        string GetFeature();


        /// <summary>
        /// Returns the version of the licensed feature
        /// </summary>
        /// <returns>string version</returns>
        string GetVersion();


        /// <summary>
        /// Returns the Status if the user has a student / education license
        /// </summary>
        /// <returns>return bool</returns>
        bool HasEducationLicense();

        /// <summary>
        /// Returns the Status if the application is under license control
        /// </summary>
        /// <returns>return bool (true is under control)</returns>
        bool IsUnderLicenseControl();

        /// <summary>
        /// Asks the context to move to an education license; the result tells whether it did.
        /// </summary>
        bool SwitchToEducation();

        #endregion

    }
}
