/*
 * Writes GTPsfAggregationType as its int value for storage; GTIntToPsfAggregationTypeConverter
 * reads it back.
 */
using AutoMapper;
using Api.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTPsfAggregationTypeToIntConverter : ITypeConverter<GTPsfAggregationType, int>
    {
        public int Convert(GTPsfAggregationType source, int destination, ResolutionContext context)
        {
            return (int)source;
        }
    }
}
