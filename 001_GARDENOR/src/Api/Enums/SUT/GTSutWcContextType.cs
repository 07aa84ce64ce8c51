/*
 * Context types with explicit values 0, 2, 3 and 4. No member holds 1, so casting 1 gives an
 * unnamed value.
 */
using Api.Enums.SUT;
using Shared.Enums.Attributes;

namespace Api.Enums.SUT {
   public enum GTSutWcContextType { 
      [GTDisplayName("")] Inherit = 0, 
      [GTDisplayName("Creo_Windchill_Project")] Projekt = 2, 
      [GTDisplayName("Creo_Windchill_Product")] Produkt = 3, 
      [GTDisplayName("Creo_Windchill_Library")] Bibliothek = 4
   }
}
