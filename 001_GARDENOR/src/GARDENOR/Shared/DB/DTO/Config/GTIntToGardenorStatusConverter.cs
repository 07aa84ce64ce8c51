/*
 * Turns a stored integer into a GTGardenorStatus and accepts only numbers that name a defined
 * member.
 */
using System;
using AutoMapper;
using Shared.DB.Enums;

namespace GARDENOR.Shared.DB.DTO.Config
{
    /// <summary>
    /// Strict reverse of GTGardenorStatusEnumToIntConverter.
    /// </summary>
    public class GTIntToGardenorStatusConverter : ITypeConverter<int, GTGardenorStatus>
    {
        public GTGardenorStatus Convert(int source, GTGardenorStatus destination, ResolutionContext context)
        {
            if (Enum.IsDefined(typeof(GTGardenorStatus), source))
                return (GTGardenorStatus) source;
            // Any other number throws ArgumentOutOfRangeException carrying the value, so the whole
            // mapping fails.
            throw new ArgumentOutOfRangeException(nameof(source), source, null);
        }
    }
}
