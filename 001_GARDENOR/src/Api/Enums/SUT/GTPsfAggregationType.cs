/*
 * Aggregation mode with three members: Inherit is 0 and the default, then Additiv is 1 and Replace
 * is 2.
 */
using Api.Enums.SUT;
using Shared.Enums.Attributes;

namespace Api.Enums.SUT {
   public enum GTPsfAggregationType {
      [GTDisplayName("")] Inherit,
      [GTDisplayName("Creo_Psf_Aggregation_Additiv")] Additiv,
      [GTDisplayName("Creo_Psf_Aggregation_Replace")] Replace
   }
}
