/*
 * Stores GTPsfSyncType as the decimal text of its number; GTStringToPsfKeySncEnumConverter parses
 * that text back.
 */
using AutoMapper;
using Api.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTPsfKeySyncToStringConverter : ITypeConverter<GTPsfSyncType, string>
    {
        public string Convert(GTPsfSyncType source, string destination, ResolutionContext context)
        {
            return ((int) source).ToString();
        }
    }
}
