/*
 * Stores GTYesNo as a nullable short flag, the inverse of GTShortToYesNoEnumConverter.
 */
using AutoMapper;
using Shared.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTYesNoEnumToShortConverter : ITypeConverter<GTYesNo, short?>
    {
        public short? Convert(GTYesNo source, short? destination, ResolutionContext context)
        {
            switch (source)
            {
                case GTYesNo.Yes:
                    return 1;
                case GTYesNo.No:
                    return 0;
            }

            // Inherit, or any other value, becomes null, which the reverse converter reads as
            // Inherit again.
            return null;
        }
    }
}
