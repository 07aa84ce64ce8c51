/*
 * Definition contract with read-only install path, release and Shipcode strings, plus executable,
 * execution directory and install directory getters.
 */
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.Schematics {
   public interface IGTSchematicsDefinition : IGTAppDefinition {
      string InstallPath { get; }

      string SchematicsRelease { get; }
      string Shipcode { get; }

      string GetExecFile();
      string GetExecutionDir();

      string GetInstallDir();
   }
}
