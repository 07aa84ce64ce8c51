/*
 * Strategy contract that turns version strings into comparable long numbers and accepts a
 * definition through SetDefinition. It also reports paths and release data and reads definitions
 * from the registry.
 */
using System.Collections.Generic;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.CoCreate {
   public interface IGTCoCreateStrategy {
      long ConvertToComparableVersion(string version);
      long GetComparableVersion ();
      void SetDefinition(IGTCoCreateDefinition d);
      string GetExecFile();
      string GetExecutionDir();

      string GetInstallDir();

      string GetRelease();

      string GetVersion();

      IEnumerable<IGTAppDefinition> ReadRegistry();
   }
}
