/*
 * Two license server setting enums, and both start with Inherited at 0.
 * GTPtcBackupLicServerBehavior carries no display names, while each GTPtcLicServerBehavior member
 * maps to a Creo_Lic_Server_ key.
 */
using Shared.Enums.Attributes;

namespace Api.Enums.SUT {
   public enum GTPtcBackupLicServerBehavior {
      Inherited,
      UseAlways,
      UseIfNotReachable,
      Never
   }

   public enum GTPtcLicServerBehavior {
      [GTDisplayName("Creo_Lic_Server_Inherited")] Inherited, 
      [GTDisplayName("Creo_Lic_Server_Overwrite")] Overwrite, 
      [GTDisplayName("Creo_Lic_Server_Prepend")] Prepend, 
      [GTDisplayName("Creo_Lic_Server_Append")] Append, 
      [GTDisplayName("Creo_Lic_Server_UseFromPsf")] UseFromPsf
   }
}
