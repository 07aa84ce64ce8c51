/*
 * Parses the stored text codes "2", "3" and "4" into the Projekt, Produkt and Bibliothek members
 * of GTSutWcContextType; all other text means Inherit.
 */
using AutoMapper;
using Api.Enums.SUT;
using Shared.Extensions;

namespace GARDENOR.Shared.DB.DTO.Config
{
    public class GTStringToGtSutWcContextTypeEnumConverter : ITypeConverter<string, GTSutWcContextType>
    {
        public GTSutWcContextType Convert(string source, GTSutWcContextType destination, ResolutionContext context)
        {
            if (source.IsEmpty()) return GTSutWcContextType.Inherit;

            switch (source)
            {
                case "2":
                    return GTSutWcContextType.Projekt;
                case "3":
                    return GTSutWcContextType.Produkt;
                case "4":
                    return GTSutWcContextType.Bibliothek;
            }

            // "0", which GTSutWcContextTypeEumToStringConverter writes for Inherit, ends up here
            // along with any unknown text.
            return GTSutWcContextType.Inherit;
        }
    }
}
