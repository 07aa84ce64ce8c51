/*
 * Name is KeyShot, the same text as GTKeyShotConsts.Name, not KeyVR.
 */
namespace GARDENOR.Shared.DApp.KeyVR {
   public static class GTKeyVrConsts {
      public const string Name = "KeyShot";
      public const string ProcessName = "keyVR";
   }
}
