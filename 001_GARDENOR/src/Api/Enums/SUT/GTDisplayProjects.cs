/*
 * Project display states tagged with GTDisplayName keys. Inherit is set to -1, so the type's
 * default value, 0, is No rather than Inherit.
 */
using Shared.Enums.Attributes;

namespace Api.Enums.SUT {
   public enum GTDisplayProjects {
      [GTDisplayName("")] Inherit = -1,
      [GTDisplayName("Creo_Display_Project_No")] No,
      [GTDisplayName("Creo_Display_Project_Yes")] Yes,
      [GTDisplayName("Creo_Display_Project_Deactivated")] Deactivated,
      [GTDisplayName("Creo_Display_Project_With_warning")] Withwarnings
   }
}
