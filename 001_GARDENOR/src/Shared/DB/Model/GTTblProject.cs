/*
 * Maps one row of the TblPROJECT table to an object through data annotation attributes, with
 * IntProjectId as the primary key. The class holds only auto-properties, with no logic and no
 * navigation properties. Related rows such as rights, environment additions and user or computer
 * detail links live in separate entities that carry an IntProjectId value, so any join has to be
 * written by the caller. Nullable properties let a column be empty, while the non-nullable int and
 * Int64 properties always hold a value.
 */
namespace Shared.DB.Model
{

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("TblPROJECT")]
    public class GTTblProject
    {
        public Int16? BlnHidden { get; set; }

        public Int16? BlnLocked { get; set; }

        public Int16? BlnToolbox { get; set; }

        public Int16? BlnUseGroups { get; set; }

        public string CreoAgentHome { get; set; }

        public int? DefaultLicBorrowDuration { get; set; }

        public string ExternStartCmd { get; set; }

        public string ExternStartCmdArgs { get; set; }

        public string HighestShipCode { get; set; }

        /// <summary>
        /// This is the only key. Other entities refer to a project through plain IntProjectId
        /// values, not object references.
        /// </summary>
        [Key]
        public Int64 IntProjectId { get; set; }

        public string LowestShipCode { get; set; }

        public int? MaxLicBorrowDuration { get; set; }

        public int PsfAggregationType { get; set; }

        public Int64? PtcDefaultLicServer { get; set; }

        public Int64? PtcDefaultLicServerBehavior { get; set; }

        public string PtcWfCache { get; set; }

        public string PtcWfRoot { get; set; }

        public int SortPos { get; set; }

        /// <summary>
        /// StringLength(1) limits these columns to a single character.
        /// </summary>
        [StringLength(1)]
        public string SutAutoReg { get; set; }

        [StringLength(1)]
        public string SutAutoRen { get; set; }

        public string SutDtoolsUserDir { get; set; }

        public Int16? SutSyncProekeys { get; set; }

        /// <summary>
        /// A newly constructed instance starts with 2 unless the caller sets another value; a row
        /// read from the database replaces it with the stored value.
        /// </summary>
        public int SyncBeforeProjectStart { get; set; } = 2;

        public string SutWcContext { get; set; }

        public string SutWcContextType { get; set; }

        [StringLength(1)]
        public string SutWcSetOnline { get; set; }

        public string SutWcSrvName { get; set; }

        public string SutWcSrvUrl { get; set; }

        public string SutWcWs { get; set; }

        [StringLength(1)]
        public string TbxAdmin { get; set; }

        public string TbxConfig { get; set; }

        [StringLength(1)]
        public string TbxSearchMode { get; set; }

        public string TxtApplProiName { get; set; }

        public string TxtApplprojectdir { get; set; }

        public string TxtComment { get; set; }

        /// <summary>
        /// These three columns are limited to two characters each.
        /// </summary>
        [StringLength(2)]
        public string TxtCreoappid { get; set; }

        [StringLength(2)]
        public string TxtLangId { get; set; }

        public string TxtProeDir { get; set; }

        public string TxtProeKey { get; set; }

        [StringLength(2)]
        public string TxtProePathId { get; set; }

        public string TxtProeUserDir { get; set; }

        public string TxtProjectImage { get; set; }

        public string TxtProjectName { get; set; }

        public string TxtSutData { get; set; }

        public string TxtToolboxConfigFileName { get; set; }

        public int? UseExternStart { get; set; }
    }
}
