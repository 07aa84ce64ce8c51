/*
 * Field attributes for enum members. One attaches a Type, read by GetDefinitionAttribute. The
 * other stores "DEPRECATED" for true and an empty string for false, which IsDeprecated compares.
 */
using System;

namespace Shared.Enums.Attributes
{

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GTAppDefinitionAttribute : Attribute
    {
        public Type Value { get; }

        public GTAppDefinitionAttribute(Type value)
        {
            Value = value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GTDeprecationTypeAttribute : GTGenericAttribute
    {
        public GTDeprecationTypeAttribute(bool value)
            : base(value ? "DEPRECATED": string.Empty)
        {}
    }
}
