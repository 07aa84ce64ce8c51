/*
 * Search mode with explicit values 0 to 3. Inherit is 0 and therefore the default, and
 * NoNoregister is 3.
 */
using Api.Enums.SUT;
using Shared.Enums.Attributes;

namespace Api.Enums.SUT {
   public enum GTTbxSearchMode {
      [GTDisplayName("")] Inherit = 0,
      [GTDisplayName("Global_Yes")] Yes = 1,
      [GTDisplayName("Global_No")] No = 2,
      [GTDisplayName("Creo_Windchill_Register_No_Not_Registered")] NoNoregister = 3
   }
}
