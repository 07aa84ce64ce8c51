/*
 * Field attributes for enum members. One stores a string, read by GetStringAttribute; the other
 * stores an integer sort position, read by GetDefaultSortPos.
 */
using System;

namespace Shared.Enums.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GTStringAttribute : GTGenericAttribute
    {
        public GTStringAttribute(string value)
            : base(value)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GTDefaultSortPos : GTGenericAttribute
    {
        public GTDefaultSortPos(int value)
            : base(value)
        {
        }
    }
}
