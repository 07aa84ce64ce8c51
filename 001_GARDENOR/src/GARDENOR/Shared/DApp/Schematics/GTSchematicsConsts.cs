/*
 * Name and process name; the process name is lower case.
 */
namespace GARDENOR.Shared.DApp.Schematics {
   public static class GTSchematicsConsts {
      public const string Name = "Schematics";
      public const string ProcessName = "creoschematics";
   }
}
