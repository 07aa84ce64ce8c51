/*
 * Holds one constant, Name, whose value is Apps rather than FreeStyle.
 */
namespace GARDENOR.Shared.DApp.FreeStyle {
   public static class GTFreeStyleConsts {
      public const string Name = "Apps";
   }
}
