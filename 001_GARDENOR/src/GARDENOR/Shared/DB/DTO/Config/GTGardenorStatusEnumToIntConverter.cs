using AutoMapper;
using Shared.DB.Enums;

namespace GARDENOR.Shared.DB.DTO.Config
{
    /// <summary>
    /// Stores the status as its numeric value; reversed by GTIntToGardenorStatusConverter.
    /// </summary>
    public class GTGardenorStatusEnumToIntConverter : ITypeConverter<GTGardenorStatus, int>
    {
        public int Convert(GTGardenorStatus source, int destination, ResolutionContext context)
        {
            return (int) source;
        }
    }
}
