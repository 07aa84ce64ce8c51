/*
 * Field attribute that stores a string on an enum member, read back by GetExecAttribute.
 */
using System;

namespace Shared.Enums.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GTExecAttribute : GTGenericAttribute
    {
        public GTExecAttribute(string value)
            : base(value)
        {
        }
    }
}
