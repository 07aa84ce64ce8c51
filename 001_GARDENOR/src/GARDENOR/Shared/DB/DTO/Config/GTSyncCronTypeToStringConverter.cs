/*
 * Writes GTSyncCronType as the decimal text of its number, for string destinations.
 */
using AutoMapper;
using Shared.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTSyncCronTypeToStringConverter : ITypeConverter<GTSyncCronType, string>
    {
        public string Convert(GTSyncCronType source, string destination, ResolutionContext context)
        {
            return ((int) source).ToString();
        }
    }
}
