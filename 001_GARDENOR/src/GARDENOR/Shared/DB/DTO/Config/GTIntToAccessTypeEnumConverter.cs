/*
 * Reverse of GTAccessTypeEnumToIntConverter; a defined number casts straight to its member.
 */
using System;
using AutoMapper;
using Shared.DB.Enums;

namespace GARDENOR.Shared.DB.DTO.Config
{
    public class GTIntToAccessTypeEnumConverter : ITypeConverter<int, GTAccessType>
    {
        public GTAccessType Convert(int source, GTAccessType destination, ResolutionContext context)
        {
            if (Enum.IsDefined(typeof(GTAccessType), source))
                return (GTAccessType) source;
            // Any other number throws ArgumentOutOfRangeException with the offending value, so bad
            // stored data stops the mapping and yields no unnamed enum value.
            throw new ArgumentOutOfRangeException(nameof(source), source, null);
        }
    }
}
