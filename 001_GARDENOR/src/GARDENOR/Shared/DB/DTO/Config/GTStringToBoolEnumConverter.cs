/*
 * Reads a text flag as a bool; only the exact string "1" is true.
 */
using AutoMapper;
using Shared.Extensions;

namespace GARDENOR.Shared.DB.DTO.Config
{
    internal class GTStringToBoolEnumConverter : ITypeConverter<string, bool>
    {
        public bool Convert(string source, bool destination, ResolutionContext context)
        {
            if (source.IsEmpty()) return false;

            // "0", " 1", "true" and any other text give false.
            return source == "1";
        }
    }
}
