/*
 * Writes GTSutWcContextType as the text codes read by GTStringToGtSutWcContextTypeEnumConverter:
 * Projekt is "2", Produkt "3" and Bibliothek "4".
 */
using System;
using AutoMapper;
using Api.Enums.SUT;
using Shared.Extensions;

namespace GARDENOR.Shared.DB.DTO.Config
{
    public class GTSutWcContextTypeEumToStringConverter : ITypeConverter<GTSutWcContextType, string>
    {
        public string Convert(GTSutWcContextType source, string destination, ResolutionContext context)
        {
            try
            {
                switch (source)
                {
                    case GTSutWcContextType.Bibliothek:
                        return "4";
                    case GTSutWcContextType.Produkt:
                        return "3";
                    case GTSutWcContextType.Projekt:
                        return "2";
                    case GTSutWcContextType.Inherit:
                        // Inherit is stored as "0"; the reverse converter does not list "0" but
                        // still reads it back as Inherit through its default.
                        return "0";
                }
            }
            catch (Exception e)
            {
                return "0";
            }

            // Values outside the switch are also written as "0", so they are read back as Inherit.
            return "0";
        }
    }
}
