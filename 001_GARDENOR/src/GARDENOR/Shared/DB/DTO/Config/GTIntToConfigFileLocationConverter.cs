/*
 * Reads a nullable stored number back into GTConfigFileLocation without ever throwing: missing and
 * unrecognised values both become Inherit.
 */
using System;
using AutoMapper;
using Api.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTIntToConfigFileLocationConverter : ITypeConverter<int?, GTConfigFileLocation>
    {
        public GTConfigFileLocation Convert(int? source, GTConfigFileLocation destination, ResolutionContext context)
        {
            if (source == null)
            {
                // A null column means no own setting, so the value inherits.
                return GTConfigFileLocation.Inherit;
            }

            if (Enum.IsDefined(typeof(GTConfigFileLocation), source))
                return (GTConfigFileLocation) source;
            
            // A number with no defined member falls back to Inherit and does not throw.
            return GTConfigFileLocation.Inherit;
        }
    }
}
