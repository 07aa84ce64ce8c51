/*
 * Values are set explicitly and out of declaration order. No is 0, so the type's default is No,
 * not Inherit (2).
 */
using Shared.Enums.Attributes;

namespace Api.Enums.SUT {
   public enum GTPsfSyncType {
      [GTDisplayName("")] Inherit = 2,
      [GTDisplayName("Global_Yes")] Yes = 1,
      [GTDisplayName("Creo_Psf_YesAndDelete")] YesAndDelete = 3,
      [GTDisplayName("Global_No")] No = 0
   } 
}
