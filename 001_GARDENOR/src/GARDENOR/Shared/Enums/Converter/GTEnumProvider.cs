/*
 * Lists the members of an enum type for binding, leaving out those IsDeprecated reports; one
 * variant also keeps only members whose integer value is below 13.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Enums;

namespace GARDENOR.Shared.Enums.Converter
{
    internal static class GTEnumProvider
    {
        public static IEnumerable<Enum> GetValuesOldCreo(Type enumType)
        {
            // A member with value 12 is kept and one with value 13 is dropped, even if neither is
            // deprecated.
            return new List<Enum>(Enum.GetValues(enumType).Cast<Enum>()).Where(x => !x.IsDeprecated() && (int) (object) x < 13);
        }

        public static IEnumerable<Enum> GetValuesWithoutDepreciated(Type enumType)
        {
            return new List<Enum>(Enum.GetValues(enumType).Cast<Enum>()).Where(x => !x.IsDeprecated());
        }
    }
}
