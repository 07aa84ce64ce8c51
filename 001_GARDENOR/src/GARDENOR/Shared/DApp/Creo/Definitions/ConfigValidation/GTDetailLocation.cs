/*
 * Source of a config detail, from Standard through UserServer, numbered 0 to 4.
 */
namespace GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation {
   public enum GTDetailLocation {
      Standard,
      Unit,
      Project,
      User,
      UserServer
   }
}
