/*
 * Reads a nullable short flag into GTYesNo: null is Inherit and 1 is Yes.
 */
using AutoMapper;
using Shared.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    public class GTShortToYesNoEnumConverter : ITypeConverter<short?, GTYesNo>
    {
        public GTYesNo Convert(short? source, GTYesNo destination, ResolutionContext context)
        {
            if (source == null) return GTYesNo.Inherit;
            // Every other number, including 0, 2 or -1, reads as No.
            return source == 1 ? GTYesNo.Yes : GTYesNo.No;
        }
    }
}
