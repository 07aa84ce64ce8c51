/*
 * Writes a GTConfigFileLocation as its number, so the nullable result is never null, even for
 * Inherit.
 */
using AutoMapper;
using Api.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTConfigFileLocationToIntConverter : ITypeConverter<GTConfigFileLocation, int?>
    {
        public int? Convert(GTConfigFileLocation source, int? destination, ResolutionContext context)
        {
            return (int) source;
        }
    }
}
