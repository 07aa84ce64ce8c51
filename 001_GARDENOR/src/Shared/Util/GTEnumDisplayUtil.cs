/*
 * Returns every value of the GTYesNo enum as an Array.
 */
using Shared.Enums.SUT;
using System;

namespace Shared.Util
{
    public static class GTEnumDisplayUtil
    {
        public static Array GetYesNoValues(long id)
        {
            return typeof(GTYesNo).GetEnumValues();
        }
    }
}
