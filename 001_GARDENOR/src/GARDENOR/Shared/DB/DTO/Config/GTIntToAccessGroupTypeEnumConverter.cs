/*
 * Strictly turns a stored number back into GTAccessGroupType, the reverse of
 * GTAccessGroupTypeEnumToIntConverter.
 */
using System;
using AutoMapper;
using Shared.DB.Enums;

namespace GARDENOR.Shared.DB.DTO.Config
{
    public class GTIntToAccessGroupTypeEnumConverter : ITypeConverter<int, GTAccessGroupType>
    {
        public GTAccessGroupType Convert(int source, GTAccessGroupType destination, ResolutionContext context)
        {
            if (Enum.IsDefined(typeof(GTAccessGroupType), source))
                return (GTAccessGroupType) source;
            // Undefined numbers are not clamped: a number such as 99 with no member throws
            // ArgumentOutOfRangeException carrying the value, and the mapping fails.
            throw new ArgumentOutOfRangeException(nameof(source), source, null);
        }
    }
}
