namespace Shared.DApp.Generic {
    /// <summary>
    /// Tells whether an application version is available for use.
    /// </summary>
    public interface IGTActivatorContext {

        #region Methods

        /// <summary>
        /// Returns Availability of the App Version
        /// </summary>
        /// <returns>
        /// true|false
        /// </returns>
        bool IsActive();


        #endregion

    }
}
