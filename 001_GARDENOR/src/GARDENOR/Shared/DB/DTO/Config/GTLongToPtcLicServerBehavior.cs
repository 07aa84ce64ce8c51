/*
 * Reads a nullable long column into GTPtcLicServerBehavior, the reverse of
 * GTPtcLicServerBehaviorToLongConverter.
 */
using System;
using AutoMapper;
using Api.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTLongToPtcLicServerBehavior : ITypeConverter<long?, GTPtcLicServerBehavior>
    {
        public GTPtcLicServerBehavior Convert(long? source, GTPtcLicServerBehavior destination, ResolutionContext context)
        {
            if (source == null)
            {
                // Null is read as Inherited. The forward converter always writes a number, so
                // Inherited round-trips as its numeric value and never as null.
                return GTPtcLicServerBehavior.Inherited;
            }

            try
            {
                return (GTPtcLicServerBehavior)source;
            }
            catch (Exception e)
            {
                return GTPtcLicServerBehavior.Inherited;
            }
        }
    }
}
