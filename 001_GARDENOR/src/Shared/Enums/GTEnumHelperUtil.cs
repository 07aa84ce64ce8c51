/*
 * Reads the values of custom attributes placed on enum members. Most public methods name an
 * attribute type and delegate to a private generic helper. That helper finds the member's field by
 * its ToString name and returns the first attribute's value as a string or an integer.
 * GetDefinitionAttribute does the same lookup inline for an attribute whose value is a Type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Shared.Enums.Attributes;

namespace Shared.Enums
{
    public static class GTEnumHelperUtil
    {
        public static string GetDisplayNameAttribute(this Enum value)
        {
            return GTStringEnumHelper<GTDisplayNameAttribute>.GetStringAttributeValue(value);
        }

        public static string GetExecAttribute(this Enum value)
        {
            return GTStringEnumHelper<GTExecAttribute>.GetStringAttributeValue(value);
        }

        public static string GetAppStatusVoterAttribute(this Enum value)
        {
            return GTStringEnumHelper<GTAppStatusVoterAttribute>.GetStringAttributeValue(value);
        }

        /// <summary>
        /// Not an extension method: the enum value must be passed as an ordinary argument. The same
        /// holds for GetValidReleasesAttribute.
        /// </summary>
        public static string GetCreoLangCmdArg(Enum value)
        {
            return GTStringEnumHelper<GTCreoLangCmdArgAttribute>.GetStringAttributeValue(value);
        }

        public static int GetDefaultSortPos(this Enum value)
        {
            return GTStringEnumHelper<GTDefaultSortPos>.GetIntAttributeValue(value);
        }

        public static Type GetDefinitionAttribute(this Enum value)
        {
            Type type = null;
            var enumType = value.GetType();
            var fieldInfo = enumType.GetField(value.ToString());

            // Returns null when the member has no GTAppDefinitionAttribute.
            if (fieldInfo.GetCustomAttributes(typeof(GTAppDefinitionAttribute), false) is GTAppDefinitionAttribute[] attribs && attribs.Length > 0)
                type = attribs[0].Value;

            return type;
        }

        public static IEnumerable<string> GetValidReleasesAttribute(Enum value)
        {
            // A missing attribute becomes an empty string and therefore an empty sequence. "R1,
            // R2,R3" gives R1, R2 and R3, but a space before a comma is kept.
            var temp = GTStringEnumHelper<GTValidReleasesAttribute>.GetStringAttributeValue(value) ?? "";
            return temp.Replace(", ", ",").Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string GetApplicationTypeAttribute(this Enum value)
        {
            return GTStringEnumHelper<GTApplicationTypeAttribute>.GetStringAttributeValue(value);
        }

        public static string GetStringAttribute(this Enum value)
        {
            return GTStringEnumHelper<GTStringAttribute>.GetStringAttributeValue(value);
        }
        public static string GetIsoThreeLetterCode(this Enum value)
        {
            return GTStringEnumHelper<GTIsoThreeLetterCode>.GetStringAttributeValue(value);
        }
        
        internal static bool IsDeprecated(this Enum value)
        {
            // False when the attribute is absent or was built with false, because neither case
            // stores "DEPRECATED".
            return GTStringEnumHelper<GTDeprecationTypeAttribute>.GetStringAttributeValue(value) == "DEPRECATED";
        }

        /// <summary>
        /// The constraint lets the helper read Value from any GTGenericAttribute subtype through
        /// one generic path.
        /// </summary>
        private static class GTStringEnumHelper<T> where T : GTGenericAttribute
        {
            public static int GetIntAttributeValue(Enum value)
            {
                var intValue = 0;
                var enumType = value.GetType();
                var fieldInfo = enumType.GetField(value.ToString());

                // Gives 0 when the attribute is absent. The cast requires the stored value to be a
                // boxed int.
                if (fieldInfo.GetCustomAttributes(typeof(T), false) is T[] attribs && attribs.Length > 0)
                    intValue = (int)attribs[0].Value;

                return intValue;
            }

            public static string GetStringAttributeValue(Enum value)
            {
                string stringValue = null;
                var enumType = value.GetType();
                var fieldInfo = enumType.GetField(value.ToString());

                // A value with no named member, such as an undefined number or a combination of
                // flags, has no matching field, so the result is null.
                if (fieldInfo == null)
                    return null;

                // GetCustomAttributes(Type, bool) returns an array of the requested type, so the
                // pattern match succeeds when attributes exist. Only the first attribute is used,
                // and a null Value also gives null.
                if (fieldInfo.GetCustomAttributes(typeof(T), false) is T[] attribs && attribs.Length > 0)
                    stringValue = attribs[0].Value?.ToString();

                return stringValue;
            }
        }
    }
}
