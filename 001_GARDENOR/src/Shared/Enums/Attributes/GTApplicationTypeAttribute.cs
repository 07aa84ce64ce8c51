/*
 * Field attribute that stores a string on an enum member, read by GetApplicationTypeAttribute.
 */
using System;

namespace Shared.Enums.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GTApplicationTypeAttribute : GTGenericAttribute
    {
        public GTApplicationTypeAttribute(string value)
            : base(value)
        {}
    }
}
