/*
 * AutoMapper converter that stores a GTAccessGroupType as its underlying number;
 * GTIntToAccessGroupTypeEnumConverter turns it back and rejects undefined numbers.
 */
using AutoMapper;
using Shared.DB.Enums;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTAccessGroupTypeEnumToIntConverter : ITypeConverter<GTAccessGroupType, int>
    {
        public int Convert(GTAccessGroupType source, int destination, ResolutionContext context)
        {
            return (int) source;
        }
    }
}
