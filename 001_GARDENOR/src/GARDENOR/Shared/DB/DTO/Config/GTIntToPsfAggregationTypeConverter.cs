/*
 * Casts a stored int to GTPsfAggregationType, the reverse of GTPsfAggregationTypeToIntConverter.
 */
using System;
using AutoMapper;
using Api.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTIntToPsfAggregationTypeConverter : ITypeConverter<int, GTPsfAggregationType>
    {
        public GTPsfAggregationType Convert(int source, GTPsfAggregationType destination, ResolutionContext context)
        {
            try
            {
                // No Enum.IsDefined check is made here, so a number with no named member passes
                // through as that numeric value.
                return (GTPsfAggregationType) source;
            }
            catch (Exception e)
            {
                return GTPsfAggregationType.Additiv;
            }
        }
    }
}
