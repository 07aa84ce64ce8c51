/*
 * Writes GTPtcBackupLicServerBehavior as a long; the nullable result is never null, even for
 * Inherited.
 */
using AutoMapper;
using Api.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTPtcBackupLicServerBehaviorToLongConverter : ITypeConverter<GTPtcBackupLicServerBehavior, long?>
    {
        public long? Convert(GTPtcBackupLicServerBehavior source, long? destination, ResolutionContext context)
        {
            return (long)source;
        }
    }
}
