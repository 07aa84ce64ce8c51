/*
 * Names of environment variables, kept as string constants so every use spells them the same way.
 * Most carry the GARDENOR_ prefix, and several directory names come in pairs with an _ESCAPED
 * twin. Because these are const fields, their text is copied into each assembly that uses them at
 * compile time, so changing a value means rebuilding those assemblies.
 */
namespace GARDENOR.Shared.Const {
   public static class GTEnvNames {
      /// <summary>
      /// The constant name and the variable name differ here; scripts see only
      /// GARDENOR_PROJECT_DIR.
      /// </summary>
      public const string ApplProjectDir = "GARDENOR_PROJECT_DIR";
      /// <summary>
      /// The two LW names differ only in CFG versus NET; a third, GARDENOR_USER_LW, appears further
      /// down.
      /// </summary>
      public const string GardenorCfgLw = "GARDENOR_CFG_LW";
      public const string GardenorNetLw = "GARDENOR_NET_LW";

      /// <summary>
      /// The constant is spelled Gtsdata, but the variable it names is GARDENOR_DATA.
      /// </summary>
      public const string Gtsdata = "GARDENOR_DATA";

      /// <summary>
      /// Each _ESCAPED name is its base name plus the _ESCAPED suffix and is a separate variable,
      /// so rename both together to keep the pair matched.
      /// </summary>
      public const string GtsdataEscaped = "GARDENOR_DATA_ESCAPED";

      //zur Verfügung gestellte Umgebungsvariablen
      public const string Gtsmc = "GARDENOR_MC";

      public const string GardenorProerelease = "GARDENOR_PROERELEASE";

      /// <summary>
      /// The root, server, main server and serveronly directories each have a plain name and an
      /// escaped name.
      /// </summary>
      public const string GardenorRootDir = "GARDENOR_ROOT_DIR";
      public const string GardenorRootDirEscaped = "GARDENOR_ROOT_DIR_ESCAPED";

      public const string GardenorServerDir = "GARDENOR_SERVER_DIR";
      public const string GardenorServerDirEscaped = "GARDENOR_SERVER_DIR_ESCAPED";
      public const string GardenorMainServerDir = "GARDENOR_MAIN_SERVER_DIR";
      public const string GardenorMainServerDirEscaped = "GARDENOR_MAIN_SERVER_DIR_ESCAPED";

      public const string GardenorServeronlyDir = "GARDENOR_SERVERONLY_DIR";
      public const string GardenorServeronlyDirEscaped = "GARDENOR_SERVERONLY_DIR_ESCAPED";

      /// <summary>
      /// Three user name variants (plain, short and long), each under its own variable.
      /// </summary>
      public const string GardenorUser = "GARDENOR_USER";
      public const string GardenorUserShort = "GARDENOR_USERSHORT";
      public const string GardenorUserLong = "GARDENOR_USERLONG";

      /// <summary>
      /// HOMEDRV is one of the names without the GARDENOR_ prefix.
      /// </summary>
      public const string HomeDrv = "HOMEDRV";

      public const string GardenorDataLib = "GARDENOR_DATA_LIB";
      public const string GardenorVersion = "GARDENOR_VERSION";

      /// <summary>
      /// Sync mode and last sync are kept under two separate names.
      /// </summary>
      public const string GardenorSyncMode = "GARDENOR_SYNC_MODE";
      public const string GardenorSyncLast = "GARDENOR_SYNC_LAST";

      public const string GardenorEnvName = "GARDENOR_ENV_NAME";

      public const string GardenorPlotConfigDir = "GARDENOR_PLOT_CONFIG_DIR";
      public const string GardenorPlotConfigDirEscaped = "GARDENOR_PLOT_CONFIG_DIR_ESCAPED";

      public const string GardenorPlotFileDir = "GARDENOR_PLOT_FILE_DIR";

      public const string GardenorTrailDir = "GARDENOR_TRAIL_DIR";
      public const string GardenorTrailDirEscaped = "GARDENOR_TRAIL_DIR_ESCAPED";

      public const string GardenorUserLw = "GARDENOR_USER_LW";

      /// <summary>
      /// The Wc names run together without underscores after GARDENOR_, as in GARDENOR_WCSRVURL,
      /// unlike most names here.
      /// </summary>
      public const string GardenorWcContext = "GARDENOR_WCCONTEXT";
      public const string GardenorWcSrvName = "GARDENOR_WCSRVNAME";
      public const string GardenorWcSrvUrl = "GARDENOR_WCSRVURL";
      public const string GardenorWcContextType = "GARDENOR_WCCONTEXTTYPE";
      /// <summary>
      /// The constant is spelled GardeNorWcWs with a capital N, yet its value is GARDENOR_WCWS, in
      /// the same style as its neighbours.
      /// </summary>
      public const string GardeNorWcWs = "GARDENOR_WCWS";

      public const string GardenorUserConfigDir = "GARDENOR_USER_CONFIG_DIR";
      public const string GardenorUserConfigDirEscaped = "GARDENOR_USER_CONFIG_DIR_ESCAPED";

      public const string GardenorProjectName = "GARDENOR_PROJECT_NAME";
      public const string GardenorProedatecode = "GARDENOR_PROEDATECODE";

      /// <summary>
      /// Six names describe the unit. Only the directory has an escaped twin, and
      /// GARDENOR_UNIT_DIR_NAME is a separate name, not an escaped form.
      /// </summary>
      public const string GardenorUnitName = "GARDENOR_UNIT_NAME";
      public const string GardenorUnitDir = "GARDENOR_UNIT_DIR";
      public const string GardenorUnitUsed = "GARDENOR_UNIT_USED";
      public const string GardenorUnitTags = "GARDENOR_UNIT_TAGS";
      public const string GardenorUnitDirEscaped = "GARDENOR_UNIT_DIR_ESCAPED";
      public const string GardenorUnitDirName = "GARDENOR_UNIT_DIR_NAME";

      public const string GardenorComputerGroup = "GARDENOR_COMPUTER_GROUP";
      public const string GardenorUserGroup = "GARDENOR_USER_GROUP";

      /// <summary>
      /// This variable does not use the GARDENOR_ prefix.
      /// </summary>
      public const string GardenorUserConfigPro = "USER_CONFIGPRO";

      /// <summary>
      /// PRO_MACHINE_TYPE, LANG and MC have no GARDENOR_ prefix.
      /// </summary>
      public const string ProMachineType = "PRO_MACHINE_TYPE";
      ////Datei mc.dat aus dem Installationsverzeichnis von Creo
      public const string Lang = "LANG";
      public const string Mc = "MC";

      //Creoli Variablen
      public const string CreoCommonFiles = "CREO_COMMON_FILES";
      /// <summary>
      /// These names are given without the GARDENOR prefix and must match exactly the spelling the
      /// tool expects.
      /// </summary>
      public const string PtcWfRoot = "PTC_WF_ROOT";
      public const string PtcWfCache = "PTC_WF_CACHE";
      public const string ProDirectory = "PRO_DIRECTORY";
      public const string ProeDir = "PROE_DIR";
      public const string ProLang = "PRO_LANG";

      public const string CreoappDirectory = "CREOAPP_DIRECTORY";

      //Licensing
      public const string ProeStdKey = "PROE_STD_KEY";
      /// <summary>
      /// PROE_USER_DIR shares the PROE_ stem with PROE_DIR and PROE_STD_KEY.
      /// </summary>
      public const string ProeUserDir = "PROE_USER_DIR";

      public const string CreoAgentHome = "CREO_AGENT_HOME";
      public const string IntralinkDir = "INTRALINK_DIR";
      
      /// <summary>
      /// The names from here on use GT prefixes, not GARDENOR ones.
      /// </summary>
      public const string Gtfcadmin = "GTFC_ADMIN";

      /// <summary>
      /// Unlike GTFC_ADMIN, these two share a GT_LIC_ stem: one names the server, the other the
      /// timeout.
      /// </summary>
      public const string GtLicServer = "GT_LIC_SERVER";
      public const string GtLicTimeout = "GT_LIC_TIMEOUT";
   }
}
