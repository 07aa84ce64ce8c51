/*
 * Outcome of a config check; Ok is 0 and the default value.
 */
namespace GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation {
   public enum GTConfigValidationResult {
      Ok,
      KeyNotFound,
      ValueNotFound
   }
}
