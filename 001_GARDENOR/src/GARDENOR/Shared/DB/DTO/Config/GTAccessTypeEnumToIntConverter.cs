/*
 * AutoMapper converter that writes a GTAccessType as its numeric value; the destination argument
 * is ignored.
 */
using AutoMapper;
using Shared.DB.Enums;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTAccessTypeEnumToIntConverter : ITypeConverter<GTAccessType, int>
    {
        public int Convert(GTAccessType source, int destination, ResolutionContext context)
        {
            return (int) source;
        }
    }
}
