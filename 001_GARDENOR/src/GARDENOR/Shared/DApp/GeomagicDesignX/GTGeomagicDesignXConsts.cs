/*
 * Name and process name; the process name differs from the name.
 */
namespace GARDENOR.Shared.DApp.GeomagicDesignX {
   public static class GTGeomagicDesignXConsts {
      public const string Name = "GeomagicDesignX";
      public const string ProcessName = "RapidformMain";
   }
}
