/*
 * Record shapes for XmlSerializer imports of computers and users; both classes map to the XML type
 * name RECORD, and the upper-case property names are used as element names.
 */
using System.Xml.Serialization;

// ReSharper disable InconsistentNaming

namespace GARDENOR.Shared.Import
{
    [XmlType("RECORD")]
    public class GTImportCmp
    {
        public string COMPUTERGROUP { get; set; }
        public string COMPUTERNAME { get; set; }
        public string DESCRIPTION { get; set; }
    }

    [XmlType("RECORD")]
    public class GTImportUsr
    {
        public string ALIAS { get; set; }
        public string ALIASLONG { get; set; }
        public string ALIASSHORT { get; set; }
        public string DESCRIPTION { get; set; }
        public string EMAIL { get; set; }
        public string USERGROUP { get; set; }
        public string USERNAME { get; set; }
    }
}
