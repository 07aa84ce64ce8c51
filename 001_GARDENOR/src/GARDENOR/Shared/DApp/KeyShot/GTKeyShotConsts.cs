/*
 * Name and process name; the process name is all lower case.
 */
namespace GARDENOR.Shared.DApp.KeyShot {
   public static class GTKeyShotConsts {
      public const string Name = "KeyShot";
      public const string ProcessName = "keyshot";
   }
}
