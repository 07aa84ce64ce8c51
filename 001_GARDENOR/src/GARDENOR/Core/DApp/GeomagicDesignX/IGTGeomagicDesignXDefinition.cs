/*
 * Definition contract with a read-only version string and install path, plus executable, execution
 * directory and install directory getters.
 */
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.GeomagicDesignX {
   public interface IGTGeomagicDesignXDefinition : IGTAppDefinition {
      string GeomagicDesignXVersion { get; }
      string InstallPath { get; }

      string GetExecFile();
      string GetExecutionDir();

      string GetInstallDir();
   }
}
