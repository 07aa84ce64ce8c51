/*
 * Holds three enums whose members carry attribute metadata: display names, strings, command-line
 * values, executable names, ISO codes and release lists. GTConfigFileLocation names the locations
 * Text, Home and Start, with Inherit as its zero value. GTCreoAppId lists five Creo applications
 * with their executable and allowed releases. GTCreoLangId lists languages with the string and
 * command-line value for each.
 */
using Shared.Enums.Attributes;

namespace Api.Enums.SUT
{
    public enum GTConfigFileLocation
    {
        /// <summary>
        /// Inherit is the zero value, so a default-initialized field of this type holds Inherit;
        /// its display name is empty. Txt, Usr and Start follow implicitly as 1, 2 and 3.
        /// </summary>
        [GTDisplayName("")]
        Inherit = 0,

        [GTDisplayName("Text")]
        Txt,

        [GTDisplayName("Home")]
        Usr,

        [GTDisplayName("Start")]
        Start
    }

    /// <summary>
    /// Values are set explicitly from 0 to 4, so reordering the members leaves each integer
    /// unchanged.
    /// </summary>
    public enum GTCreoAppId
    {
        /// <summary>
        /// All five members use the same GTCreoProjectCreator type. GTValidReleases takes one
        /// string separated by comma and space; Parametric lists Creo2 to Creo8.
        /// </summary>
        [GTString("Creo Parametric")]
        [GTProjectCreator( typeof( GARDENOR.Shared.DApp.Creo.GTCreoProjectCreator ) )]
        [GTDisplayName("Creo Parametric")]
        [GTApplicationType("parametric")]
        [GTExec("parametric.exe")]
        [GTValidReleases("Creo2, Creo3, Creo4, Creo5, Creo6, Creo7, Creo8")]
        Parametric = 0,

        /// <summary>
        /// The remaining members follow Parametric's attribute pattern, but their release lists
        /// stop at Creo7.
        /// </summary>
        [GTString("Creo Direct")]
        [GTProjectCreator( typeof( GARDENOR.Shared.DApp.Creo.GTCreoProjectCreator ) )]
        [GTDisplayName("Creo Direct")]
        [GTApplicationType("direct")]
        [GTExec("direct.exe")]
        [GTValidReleases("Creo2, Creo3, Creo4, Creo5, Creo6, Creo7")]
        Direct = 1,

        [GTString("Creo Simulate")]
        [GTProjectCreator( typeof( GARDENOR.Shared.DApp.Creo.GTCreoProjectCreator ) )]
        [GTDisplayName("Creo Simulate")]
        [GTApplicationType("simulate")]
        [GTExec("simulate.exe")]
        [GTValidReleases("Creo2, Creo3, Creo4, Creo5, Creo6, Creo7")]
        Simulate = 2,

        [GTString("Creo Layout")]
        [GTProjectCreator( typeof( GARDENOR.Shared.DApp.Creo.GTCreoProjectCreator ) )]
        [GTDisplayName("Creo Layout")]
        [GTApplicationType("layout")]
        [GTExec("layout.exe")]
        [GTValidReleases("Creo2, Creo3, Creo4, Creo5, Creo6, Creo7")]
        Layout = 3,

        [GTString("Creo Options Modeler")]
        [GTProjectCreator( typeof( GARDENOR.Shared.DApp.Creo.GTCreoProjectCreator ) )]
        [GTDisplayName("Creo Options Modeler")]
        [GTApplicationType("optionsmodeler")]
        [GTExec("optionsmodeler.exe")]
        [GTValidReleases("Creo2, Creo3, Creo4, Creo5, Creo6, Creo7")]
        OptionsModeler = 4
    }

    /// <summary>
    /// Members after None get implicit values, so System is 1 and Portuguese is 12. Inserting a
    /// member in the middle shifts every later value.
    /// </summary>
    public enum GTCreoLangId
    {
        /// <summary>
        /// None carries empty strings for every attribute and is the zero default.
        /// </summary>
        [GTString("")]
        [GTDisplayName("Creo_Lang_Empty")]
        [GTIsoThreeLetterCode("")]
        [GTCreoLangCmdArg( "" )]
        None = 0,

        /// <summary>
        /// System has a command-line value but an empty ISO code.
        /// </summary>
        [GTString( "system" )]
        [GTDisplayName("Creo_Lang_System")]
        [GTIsoThreeLetterCode("")]
        [GTCreoLangCmdArg( "system" )]
        System,

        /// <summary>
        /// English's GTString is "c", unlike the lowercase language names the other languages use.
        /// </summary>
        [GTString( "c" )]
        [GTDisplayName("Creo_Lang_English")]
        [GTIsoThreeLetterCode("eng")]
        [GTCreoLangCmdArg( "EN" )]
        English,

        /// <summary>
        /// A slash in the ISO code holds two three-letter codes, here "ger" and "deu"; France does
        /// the same with "fra" and "fre".
        /// </summary>
        [GTString( "german" )]
        [GTDisplayName("Creo_Lang_German")]
        [GTIsoThreeLetterCode("ger/deu")]
        [GTCreoLangCmdArg( "DE" )]
        German,

        [GTString( "italian" )]
        [GTDisplayName("Creo_Lang_Italian")]
        [GTIsoThreeLetterCode("ita")]
        [GTCreoLangCmdArg( "IT" )]
        Italian,

        [GTString( "french" )]
        [GTDisplayName("Creo_Lang_French")]
        [GTIsoThreeLetterCode("fra/fre")]
        [GTCreoLangCmdArg( "FR" )]
        France,

        [GTString( "spanish" )]
        [GTDisplayName("Creo_Lang_Spanish")]
        [GTIsoThreeLetterCode("spa")]
        [GTCreoLangCmdArg( "ES" )]
        Spanish,

        [GTString( "japanese" )]
        [GTDisplayName("Creo_Lang_Japanese")]
        [GTIsoThreeLetterCode("jpn")]
        [GTCreoLangCmdArg( "JA" )]
        Japanise,

        /// <summary>
        /// The two Chinese members carry the ISO codes "chi" and "zho" and the underscored
        /// command-line values ZH_CN and ZH_TW.
        /// </summary>
        [GTString( "chs" )]
        [GTDisplayName("Creo_Lang_Chinese_Simplified")]
        [GTIsoThreeLetterCode("chi")]
        [GTCreoLangCmdArg( "ZH_CN" )]
        ChinesiseSimple,

        [GTString( "cht" )]
        [GTDisplayName("Creo_Lang_Chinese_Traditional")]
        [GTIsoThreeLetterCode("zho")]
        [GTCreoLangCmdArg( "ZH_TW" )]
        Chinesise,

        [GTString( "korean" )]
        [GTDisplayName("Creo_Lang_Korean")]
        [GTIsoThreeLetterCode("kor")]
        [GTCreoLangCmdArg( "KO" )]
        Corean,

        [GTString( "russian" )]
        [GTDisplayName("Creo_Lang_Russian")]
        [GTIsoThreeLetterCode("rus")]
        [GTCreoLangCmdArg( "RU" )]
        Russian,

        [GTString( "portuguese" )]
        [GTDisplayName("Creo_Lang_Brazilian_Portuguese")]
        [GTIsoThreeLetterCode("por")]
        Portuguese
    }
}
