/*
 * Name and process name, differing only in letter case.
 */
namespace GARDENOR.Shared.DApp.Illustrate {
   public static class GTIllustrateConsts {
      public const string Name = "Illustrate";
      public const string ProcessName = "illustrate";
   }
}
