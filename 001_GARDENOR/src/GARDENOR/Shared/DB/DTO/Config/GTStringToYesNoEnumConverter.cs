/*
 * Reads a text flag into GTYesNo: empty is Inherit and "1" is Yes.
 */
using AutoMapper;
using Shared.Enums.SUT;
using Shared.Extensions;

namespace GARDENOR.Shared.DB.DTO.Config
{
    public class GTStringToYesNoEnumConverter : ITypeConverter<string, GTYesNo>
    {
        public GTYesNo Convert(string source, GTYesNo destination, ResolutionContext context)
        {
            if (source.IsEmpty()) return GTYesNo.Inherit;
            // Any other non-empty text, such as "0" or "2", is No.
            return source == "1" ? GTYesNo.Yes : GTYesNo.No;
        }
    }
}
