/*
 * Field attribute that stores a string on an enum member, read back by GetAppStatusVoterAttribute.
 */
using System;

namespace Shared.Enums.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GTAppStatusVoterAttribute : GTGenericAttribute
    {
        public GTAppStatusVoterAttribute(string value)
            : base(value)
        {
        }
    }
}
