/*
 * Maps GTDisplayProjects to the text codes "0" to "3", the inverse of
 * GTStringToGtDisplayProjectsEnumConverter.
 */
using AutoMapper;
using Api.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    public class GTDisplayProjectsEumToStringConverter : ITypeConverter<GTDisplayProjects, string>
    {
        public string Convert(GTDisplayProjects source, string destination, ResolutionContext context)
        {
            switch (source)
            {
                case GTDisplayProjects.No:
                    return "0";
                case GTDisplayProjects.Yes:
                    return "1";
                case GTDisplayProjects.Deactivated:
                    return "2";
                case GTDisplayProjects.Withwarnings:
                    return "3";
                case GTDisplayProjects.Inherit:
                    // Inherit is stored as empty text, which the reverse converter reads back as
                    // Inherit.
                    return "";
            }

            // A value outside the switch, such as a cast number with no member, is also written as
            // empty text.
            return "";
        }
    }
}
