/*
 * Turns a stored int into GTSyncCronType, the reverse of GTSyncCronTypeToIntConverter.
 */
using System;
using AutoMapper;
using Shared.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTIntToSyncCronTypeConverter : ITypeConverter<int, GTSyncCronType>
    {
        public GTSyncCronType Convert(int source, GTSyncCronType destination, ResolutionContext context)
        {
            if (Enum.IsDefined(typeof(GTSyncCronType), source))
                return (GTSyncCronType) source;
            // Undefined numbers default to Interval and not to an inherit value, unlike the
            // location converters.
            return GTSyncCronType.Interval;
        }
    }
}
