/*
 * Same fields as GTTblCustomProjectGroupAssociation, except that PrjType is typed as GTProjectType
 * instead of an int.
 */
using GARDENOR.Shared.DApp.Generic;

namespace Shared.DB.Model
{
    public class GTTblCustomProjectGroupAssociationDto
    {
        public long CpgId { get; set; }

        public long IntId { get; set; }

        public int Pos { get; set; }

        public long PrjId { get; set; }

        public GTProjectType PrjType { get; set; }
    }
}
