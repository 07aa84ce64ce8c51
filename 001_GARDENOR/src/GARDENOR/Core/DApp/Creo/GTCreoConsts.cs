/*
 * File names, name parts and the process name for this application. The class is internal, so only
 * its own assembly can use them.
 */
namespace GARDENOR.Core.DApp.Creo {
   internal static class GTCreoConsts {
      public const string AdminUiSuffix = "_admin_customization.ui";
      public const string ConfigUiPrefix = "creo_";
      public const string Cpro = "config.pro";
      public const string Csup = "config.sup";
      public const string CustomizationUiSuffix = "_customization.ui";
      public const string ProcessName = "xtop";
   }
}
