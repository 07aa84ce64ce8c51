/*
 * Writes GTTbxSearchMode as the text codes "0" to "3", the inverse of
 * GTStringToTbxSearchModeEnumConverter.
 */
using AutoMapper;
using Api.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    public class GTTbxSearchModeEnumToStringConverter : ITypeConverter<GTTbxSearchMode, string>
    {
        public string Convert(GTTbxSearchMode source, string destination, ResolutionContext context)
        {
            switch (source)
            {
                case GTTbxSearchMode.Inherit:
                    // Inherit gets "0" here, unlike GTDisplayProjects and GTYesNo, whose Inherit
                    // is written as empty text.
                    return "0";
                case GTTbxSearchMode.Yes:
                    return "1";
                case GTTbxSearchMode.No:
                    return "2";
                case GTTbxSearchMode.NoNoregister:
                    return "3";
            }

            // Any value outside the switch is written as "0" and so reads back as Inherit.
            return "0";
        }
    }
}
