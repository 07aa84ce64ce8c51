/*
 * Same shape as IGTKeyShotDefinition without the two port properties, but with an InstallDir
 * property alongside the GetInstallDir method.
 */
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.KeyVR {
   public interface IGTKeyVrDefinition : IGTAppDefinition {
      string BinFolder { get; }
      string BinName { get; }
      string CurrentVersion { get; }
      string InstallDir { get; }
      string Release { get; }
      string ResourceFolder { get; }
      string Resources { get; }
      string GetExecFile();
      string GetExecutionDir();

      string GetInstallDir();
   }
}
