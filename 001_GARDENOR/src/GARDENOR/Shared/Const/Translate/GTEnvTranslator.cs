/*
 * Translates environment variable names between the current and the legacy naming through a fixed
 * table filled in the constructor; GetOldName is a key lookup, while GetNewName searches the
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace GARDENOR.Shared.Const.Translate
{
    /// <summary>
    /// Maps current names (keys) to legacy names (values), e.g. GARDENOR_ROOT_DIR to SUT_ROOT_DIR.
    /// Add throws on a duplicate key.
    /// </summary>
    [Serializable]
    class GTEnvTranslator : Dictionary<string, string>
    {
        /// <summary>
        /// All 22 pairs are added here, so one repeated key would make every construction throw.
        /// </summary>
        public GTEnvTranslator()
        {
            Add("GARDENOR_PROERELEASE", "SUT_PROERELEASE");
            Add("GARDENOR_ROOT_DIR", "SUT_ROOT_DIR");
            Add("GARDENOR_MC", "SUTMC");
            Add("GARDENOR_DATA", "SUTDATA");
            Add("GARDENOR_CFG_LW", "STOOLS_CFG_LW");
            Add("GTFC_ADMIN", "TBXADMIN");
            Add("GARDENOR_PROJECT_DIR", "APPL_PROJECT_DIR");
            Add("GARDENOR_USER", "STOOLS_USER");
            Add("GARDENOR_USERLONG", "STOOLS_USER_LONG");
            Add("GARDENOR_USERSHORT", "STOOLS_USER_SHORT");
            Add("GARDENOR_PLOT_CONFIG_DIR", "PLOT_CONFIG_DIR");
            Add("GARDENOR_PLOT_FILE_DIR", "PLOT_FILE_DIR");
            Add("GARDENOR_TRAIL_DIR", "TRAIL_DIR");
            Add("GARDENOR_USER_LW", "USER_LW");
            Add("GARDENOR_WCSRVNAME", "SUT_WCSRVNAME");
            Add("GARDENOR_WCCONTEXTTYPE", "SUT_WCCONTEXTTYPE");
            Add("GARDENOR_WCWS", "SUT_WCWS");
            Add("GARDENOR_WCSRVURL", "SUT_WCSRVURL");
            Add("GARDENOR_WCCONTEXT", "SUT_WCCONTEXT");
            Add("GARDENOR_PROJECT_NAME", "SUT_PROJECT_NAME");
            Add("GARDENOR_PROEDATECODE", "SUT_PROEDATECODE");
            Add("GARDENOR_USER_CONFIG_DIR", "USER_CONFIG_DIR");
        }

        /// <summary>
        /// Used by binary deserialization; the entries come from the serialized data, not from the
        /// table above.
        /// </summary>
        protected GTEnvTranslator(SerializationInfo serializationInfo,
            StreamingContext streamingContext) :
                base(serializationInfo, streamingContext)
        { }

        /// <summary>
        /// Gets the new name.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <returns></returns>
        public string GetNewName(string oldValue)
        {
            // Scans the values twice, once in ContainsValue and once in FirstOrDefault. A legacy
            // name maps back to its key, e.g. "SUTMC" gives "GARDENOR_MC", while a name not in the
            // table, e.g. "PATH", comes back unchanged.
            return ContainsValue(oldValue) ? this.FirstOrDefault(x => x.Value == oldValue).Key : oldValue;
        }

        public string GetOldName(string newValue)
        {
            // An unknown key leaves res null, so callers get null rather than their input back,
            // unlike GetNewName.
            TryGetValue(newValue, out string res);
            return res;
        }
    }
}
