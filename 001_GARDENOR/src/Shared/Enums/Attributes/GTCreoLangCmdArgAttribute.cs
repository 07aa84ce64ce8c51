/*
 * Field attribute that stores a string on an enum member, read back by GetCreoLangCmdArg.
 */
using System;

namespace Shared.Enums.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GTCreoLangCmdArgAttribute : GTGenericAttribute
    {
        public GTCreoLangCmdArgAttribute(string value)
            : base(value)
        {
        }
    }
}
