/*
 * Definition contract with one read-only install path and the usual executable, execution
 * directory and install directory getters.
 */
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.MathCad {
   public interface IGTMathCadDefinition : IGTAppDefinition {
      string InstallPath { get; }

      string GetExecFile();
      string GetExecutionDir();

      string GetInstallDir();
   }
}
