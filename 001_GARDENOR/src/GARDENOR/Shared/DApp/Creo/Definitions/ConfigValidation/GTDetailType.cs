/*
 * Kind of config detail, numbered 0 to 5 in declaration order.
 */
namespace GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation {
   public enum GTDetailType {
      ConfigPro,
      ConfigSup,
      PreStartBatch,
      StartBatch,
      StopBatch,
      EnvironmentSetting
   }
}
