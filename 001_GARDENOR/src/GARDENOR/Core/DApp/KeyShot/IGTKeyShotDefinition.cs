/*
 * Definition contract with eight read-only strings covering bin, resource and release data, plus
 * three getters. LiveLinkPort and LiveLinkMaxPort are strings too, so any numeric use must parse
 * them.
 */
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.KeyShot {
   public interface IGTKeyShotDefinition : IGTAppDefinition {
      string BinFolder { get; }
      string BinName { get; }
      string CurrentVersion { get; }
      string LiveLinkMaxPort { get; }
      string LiveLinkPort { get; }
      string Release { get; }
      string ResourceFolder { get; }
      string Resources { get; }
      string GetExecFile();
      string GetExecutionDir();

      string GetInstallDir();
   }
}
