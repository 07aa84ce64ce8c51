/*
 * Carries the settings of one Creo project on top of GTGenericProjectDto. The language, release
 * and application type are stored as decimal strings of enum values, and each Get/Set pair
 * converts between that text and the enums GTCreoLangId, GTProePathId and GTCreoAppId.
 */
using Api.Enums.SUT;
using Shared.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO
{
    public class GTCreoProjectDto : GTGenericProjectDto
    {
        public bool BlnHidden { get; set; }
        public bool BlnLocked { get; set; }
        public GTYesNo BlnToolbox { get; set; }
        public bool BlnUseGroups { get; set; }
        public string CreoAgentHome { get; set; }
        public int? DefaultLicBorrowDuration { get; set; }
        public string ExternStartCmd { get; set; }
        public string ExternStartCmdArgs { get; set; }
        public string HighestShipCode { get; set; }
        public long IntProjectId { get; set; }
        public string LowestShipCode { get; set; }
        public int? MaxLicBorrowDuration { get; set; }
        public GTPsfAggregationType PsfAggregationType { get; set; }
        public long? PtcDefaultLicServer { get; set; }
        public GTPtcLicServerBehavior PtcDefaultLicServerBehavior { get; set; }
        public string PtcWfCache { get; set; }
        public string PtcWfRoot { get; set; }
        public int SortPos { get; set; }
        public GTYesNo SutAutoReg { get; set; }
        public GTYesNo SutAutoRen { get; set; }
        public string SutDtoolsUserDir { get; set; }
        public GTYesNo SutSyncProekeys { get; set; }
        public string SutWcContext { get; set; }
        public GTSutWcContextType SutWcContextType { get; set; }
        public GTYesNo SutWcSetOnline { get; set; }
        public string SutWcSrvName { get; set; }
        public string SutWcSrvUrl { get; set; }
        public string SutWcWs { get; set; }
        public GTYesNo SyncBeforeProjectStart { get; set; }
        public virtual GTYesNo TbxAdmin { get; set; }
        public string TbxConfig { get; set; }
        public GTTbxSearchMode TbxSearchMode { get; set; }
        public string TxtApplProiName { get; set; }
        public virtual string TxtApplprojectdir { get; set; }
        public string TxtComment { get; set; }
        public string TxtCreoappid { get; set; }
        public string TxtLangId { get; set; }
        public string TxtProeDir { get; set; }
        public string TxtProeKey { get; set; }
        public string TxtProePathId { get; set; }
        public string TxtProeUserDir { get; set; }
        public string TxtProjectImage { get; set; }
        public string TxtProjectName { get; set; }
        public virtual string TxtSutData { get; set; }
        public string TxtToolboxConfigFileName { get; set; }
        public int? UseExternStart { get; set; }

        /// <summary>
        /// MemberwiseClone gives a shallow copy. Every member declared here is a value type or an
        /// immutable string, so editing the clone's own properties does not touch the source.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }

        public GTCreoLangId GetCreoLang()
        {
            // A null TxtLangId maps to enum value 0. Any other text must parse as an int or
            // int.Parse throws, so an empty string is not treated like null.
            return (GTCreoLangId)(TxtLangId == null ? 0 : int.Parse(TxtLangId));
        }

        public GTProePathId GetCreoRelease()
        {
            // Unlike GetCreoLang there is no null fallback. A null TxtProePathId makes int.Parse
            // throw ArgumentNullException, and non-numeric text throws FormatException.
            return (GTProePathId)int.Parse(TxtProePathId);
        }

        public GTCreoAppId GetCreoType()
        {
            // Same conversion as GetCreoRelease, with the same exceptions for a null or
            // non-numeric TxtCreoappid.
            return (GTCreoAppId)int.Parse(TxtCreoappid);
        }

        public void SetCreoLang(GTCreoLangId langId)
        {
            // Stores the enum's underlying integer as text, so a value of 2 becomes "2", which
            // GetCreoLang parses back to the same enum value.
            TxtLangId = (int)langId + "";
        }

        public void SetCreoRelease(GTProePathId creoType)
        {
            // Writes the integer form that GetCreoRelease parses back.
            TxtProePathId = (int)creoType + "";
        }

        public void SetCreoType(GTCreoAppId id)
        {
            // Counterpart of GetCreoType, storing the integer form in TxtCreoappid.
            TxtCreoappid = (int)id + "";
        }
    }
}
