/*
 * License feature keys and version strings. Both supported-version lists are comma-and-space
 * separated, and only the Parametric list includes Creo8.
 */
namespace Shared.License {
    public static class GTLicKeys {

        public const string Version = "8.0";

        public const string CreoKey = "gardenor_creo";
        public const string CreoKeyVersion = "8.0";
        public const string AdvExt = "gardenor_adv_ext";
        public const string SupportedCreoVersionsParametric = "Creo2, Creo3, Creo4, Creo5, Creo6, Creo7, Creo8";
        public const string SupportedCreoVersions = "Creo2, Creo3, Creo4, Creo5, Creo6, Creo7";
    }
}
