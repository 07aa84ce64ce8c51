/*
 * Writes RenneLioFileLocation as its number, so the nullable result is never null and Inherit
 * round-trips as a number.
 */
using AutoMapper;
using Api.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class RenneLioFileLocationToIntConverter : ITypeConverter<RenneLioFileLocation, int?>
    {
        public int? Convert(RenneLioFileLocation source, int? destination, ResolutionContext context)
        {
            return (int) source;
        }
    }
}
