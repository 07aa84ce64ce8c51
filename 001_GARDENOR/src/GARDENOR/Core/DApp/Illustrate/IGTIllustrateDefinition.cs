/*
 * Definition contract with read-only executable, version and install path strings, plus
 * executable, execution directory and install directory getters.
 */
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.Illustrate {
   public interface IGTIllustrateDefinition : IGTAppDefinition {
      string Executable { get; }
      string IllustrateVersion { get; }
      string InstallPath { get; }

      string GetExecFile();
      string GetExecutionDir();

      string GetInstallDir();
   }
}
