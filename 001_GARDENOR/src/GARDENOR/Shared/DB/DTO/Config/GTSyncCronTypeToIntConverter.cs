/*
 * Stores GTSyncCronType as its int value; GTIntToSyncCronTypeConverter reads it back and defaults
 * undefined numbers to Interval.
 */
using AutoMapper;
using Shared.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTSyncCronTypeToIntConverter : ITypeConverter<GTSyncCronType, int>
    {
        public int Convert(GTSyncCronType source, int destination, ResolutionContext context)
        {
            return (int) source;
        }
    }
}
