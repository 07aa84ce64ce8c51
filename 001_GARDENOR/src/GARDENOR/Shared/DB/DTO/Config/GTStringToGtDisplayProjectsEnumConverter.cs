/*
 * Parses the text codes written by GTDisplayProjectsEumToStringConverter back into
 * GTDisplayProjects.
 */
using AutoMapper;
using Api.Enums.SUT;
using Shared.Extensions;

namespace GARDENOR.Shared.DB.DTO.Config
{
    public class GTStringToGtDisplayProjectsEnumConverter : ITypeConverter<string, GTDisplayProjects>
    {
        public GTDisplayProjects Convert(string source, GTDisplayProjects destination, ResolutionContext context)
        {
            // Empty text is the stored form of Inherit, so it is handled before the switch.
            if (source.IsEmpty()) return GTDisplayProjects.Inherit;

            switch (source)
            {
                
                case "0":
                    return GTDisplayProjects.No;
                case "1":
                    return GTDisplayProjects.Yes;
                case "2":
                    return GTDisplayProjects.Deactivated;
                case "3":
                    return GTDisplayProjects.Withwarnings;
            }

            // Unknown text such as "4" or "yes" falls back to Inherit and does not fail.
            return GTDisplayProjects.Inherit;
        }
    }
}
