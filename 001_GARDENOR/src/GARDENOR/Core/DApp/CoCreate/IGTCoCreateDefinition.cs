/*
 * Adds one member to IGTAppDefinition: GetExecFile, which returns the executable file as a string.
 */
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.CoCreate {
   public interface IGTCoCreateDefinition : IGTAppDefinition {
      string GetExecFile();
   }
}
