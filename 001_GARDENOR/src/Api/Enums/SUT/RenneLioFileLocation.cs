/*
 * File location choice. Inherit is 0 and the default, and AppData displays as PTC_WF_ROOT.
 */
using Shared.Enums.Attributes;

namespace Api.Enums.SUT {
   public enum RenneLioFileLocation {
      [GTDisplayName("")] Inherit = 0,
      [GTDisplayName("PTC_WF_ROOT")] AppData = 1, 
      [GTDisplayName("Start")] Start = 2
   }
}
