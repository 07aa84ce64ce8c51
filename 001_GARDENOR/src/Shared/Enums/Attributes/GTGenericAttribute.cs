/*
 * Base for attributes whose single value GTEnumHelperUtil reads back as a string or an integer.
 */
using System;

namespace Shared.Enums.Attributes
{
    public abstract class GTGenericAttribute : Attribute
    {
        public object Value
        {
            get;
        }

        protected GTGenericAttribute(object value)
        {
            Value = value;
        }
    }
}
