/*
 * Writes GTYesNo as the text flag read by GTStringToYesNoEnumConverter: Yes is "1" and No is "0".
 */
using AutoMapper;
using Shared.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTYesNoEnumToStringConverter : ITypeConverter<GTYesNo, string>
    {
        public string Convert(GTYesNo source, string destination, ResolutionContext context)
        {
            switch (source)
            {
                case GTYesNo.Yes:
                    return "1";
                case GTYesNo.No:
                    return "0";
            }

            // Inherit and any unlisted value become empty text, which reads back as Inherit.
            return string.Empty;
        }
    }
}
