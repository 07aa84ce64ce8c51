/*
 * Reads a nullable long column into GTPtcBackupLicServerBehavior, the reverse of
 * GTPtcBackupLicServerBehaviorToLongConverter.
 */
using System;
using AutoMapper;
using Api.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTIntToPtcBackupLicServerBehaviorConverter : ITypeConverter<long?, GTPtcBackupLicServerBehavior>
    {
        public GTPtcBackupLicServerBehavior Convert(long? source, GTPtcBackupLicServerBehavior destination, ResolutionContext context)
        {
            if (source == null)
            {
                // A null column maps to Inherited, the same member the catch below returns.
                return GTPtcBackupLicServerBehavior.Inherited;
            }
            
            try
            {
                // The long is cast directly with no defined-member check, so an unnamed number
                // such as 42 yields an enum holding 42.
                return (GTPtcBackupLicServerBehavior)source;
            }
            catch (Exception e)

            {
                return GTPtcBackupLicServerBehavior.Inherited;
            }
            
        }
    }
}
