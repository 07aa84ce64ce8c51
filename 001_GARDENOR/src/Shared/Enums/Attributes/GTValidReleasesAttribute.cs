/*
 * Field attribute that stores a comma-separated string, which GetValidReleasesAttribute splits
 * into separate entries.
 */
using System;

namespace Shared.Enums.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GTValidReleasesAttribute : GTGenericAttribute
    {
        public GTValidReleasesAttribute(string value)
            : base(value)
        {
        }
    }
}
