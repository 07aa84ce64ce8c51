namespace Shared {
    /// <summary>
    /// Switch names passed on the command line. Most carry the "gardenor:" prefix; Project and ProjectUi
    /// are the bare forms of ProjectGardenor and ProjectUiGardenor, so parsers that accept both must check
    /// each pair.
    /// </summary>
    public static class GTCommandArgs  {

        public const string LicServer = "gardenor:licServer";
        public const string AdminGardenor = "gardenor:admin";
        public const string Home = "gardenor:home";
        public const string Temp = "gardenor:temp";

        public const string NoChecksumCheck = "gardenor:noChecksum";
        public const string LicDebug = "gardenor:licDebug";
        public const string NoSync = "gardenor:noSync";
        public const string NoGui = "gardenor:noGui";

        public const string Lang = "gardenor:lang";
        /// <summary>
        /// CreoLang and GardenorLang are short switches distinct from Lang; the values differ only in
        /// case-sensitive letters, so comparisons must keep case.
        /// </summary>
        public const string CreoLang = "gardenor:L";
        public const string GardenorLang = "gardenor:CL";

        public const string GardenorDebug = "gardenor:debug";
        public const string Project = "p";
        public const string ProjectGardenor = "gardenor:p";
        public const string Worker = "gardenor:worker";
        public const string ProjectUiGardenor = "gardenor:pui";
        public const string ProjectUi = "pui";
        public const string NoProjectAutostart = "gardenor:noProjectAutostart";
        public const string Expcfg = "gardenor:expcfg";

        public const string NetworkTimeout = "gardenor:networkTimeout";
        public const string Hotline = "gardenor:hotline";

        public const string Appdata = "gardenor:appdata";
        public const string GardenorLicTimeout = "gardenor:licTimeout";
        public const string RestartDelay = "gardenor:restartDelay";
        public const string Db = "gardenor:db";
        public const string AllowLocalSync = "gardenor:allowLocalSync";
        public const string Inneose509 = "gardenor:inneose509";
        public const string StartMinimized = "gardenor:minimized";
        public const string WorkingDir = "gardenor:workingDir";
        public const string DevMode4992 = "gardenor:devMode4992";


    }
}
