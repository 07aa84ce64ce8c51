/*
 * Two field attributes that each attach a Type to an enum member. Neither derives from
 * GTGenericAttribute, so the generic helper in GTEnumHelperUtil cannot read them.
 */
using System;

namespace Shared.Enums.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GTProjectTypeAttribute : Attribute
    {
        public Type Value
        {
            get;
        }

        public GTProjectTypeAttribute(Type value)
        {
            Value = value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GTProjectCreatorAttribute : Attribute
    {
        public Type Value
        {
            get;
        }

        public GTProjectCreatorAttribute(Type value)
        {
            Value = value;
        }
    }
}
