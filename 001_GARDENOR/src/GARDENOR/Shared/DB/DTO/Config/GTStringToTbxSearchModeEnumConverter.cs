/*
 * Parses the codes written by GTTbxSearchModeEnumToStringConverter: "1" is Yes, "2" is No and "3"
 * is NoNoregister, while empty, "0" or unknown text is Inherit.
 */
using AutoMapper;
using Api.Enums.SUT;
using Shared.Extensions;

namespace GARDENOR.Shared.DB.DTO.Config
{
    public class GTStringToTbxSearchModeEnumConverter : ITypeConverter<string, GTTbxSearchMode>
    {
        public GTTbxSearchMode Convert(string source, GTTbxSearchMode destination, ResolutionContext context)
        {
            if (source.IsEmpty()) return GTTbxSearchMode.Inherit;

            switch (source)
            {
                // "0" is listed explicitly because the reverse converter writes Inherit as "0" and
                // not as empty text.
                case "0":
                    return GTTbxSearchMode.Inherit;
                case "1":
                    return GTTbxSearchMode.Yes;
                case "2":
                    return GTTbxSearchMode.No;
                case "3":
                    return GTTbxSearchMode.NoNoregister;
            }

            return GTTbxSearchMode.Inherit;
        }
    }
}
