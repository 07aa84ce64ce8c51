/*
 * Reads a nullable stored number into RenneLioFileLocation, the reverse of
 * RenneLioFileLocationToIntConverter, and never throws.
 */
using System;
using AutoMapper;
using Api.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTIntToUiFileLocationConverter : ITypeConverter<int?, RenneLioFileLocation>
    {
        public RenneLioFileLocation Convert(int? source, RenneLioFileLocation destination, ResolutionContext context)
        {
            if (source == null)
            {
                // Null means no own setting and is read as Inherit.
                return RenneLioFileLocation.Inherit;
            }
            
            if (Enum.IsDefined(typeof(RenneLioFileLocation), source))
                return (RenneLioFileLocation) source;
            
            // A number that names no member also becomes Inherit, so unknown data is read as
            // inherited.
            return RenneLioFileLocation.Inherit;
        }
    }
}
