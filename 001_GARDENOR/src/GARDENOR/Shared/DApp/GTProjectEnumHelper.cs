/*
 * Reads attributes placed on enum members to pick project-related types. GetProjectCreator builds
 * a creator from GTProjectCreatorAttribute or falls back to GTGenericProjectCreator.
 * GetProjectType returns the type named by GTProjectTypeAttribute, or null.
 */
using System;
using System.Reflection;
using GARDENOR.Shared.DApp.Generic;
using Shared.DApp.Generic;
using Shared.Enums.Attributes;

namespace GARDENOR.Shared.DApp
{
    internal static class GTProjectEnumHelper
    {

        public static IGTProjectCreator GetProjectCreator(this Enum value)
        {
            Type type = value.GetType();
            // The field is looked up by the member's name, so the value must be a named member; a
            // combined or undefined value has no matching field, and fi is then null.
            FieldInfo fi = type.GetField(value.ToString());
            
            var attributes = fi.GetCustomAttributes(typeof(GTProjectCreatorAttribute), false) as GTProjectCreatorAttribute[];
            if (attributes != null && attributes.Length > 0)
            {
                // Only the first attribute counts. Its Value type needs a public parameterless
                // constructor and must implement IGTProjectCreator, or the cast fails.
                return (IGTProjectCreator)Activator.CreateInstance(attributes[0].Value);
            }
            else
            {
                return new GTGenericProjectCreator();
            }
        }

        public static Type GetProjectType(GTProjectType value)
        {
            Type type1 = null;
            
            Type type = value.GetType();
            FieldInfo fi = type.GetField(value.ToString());
            
            var attributes = fi.GetCustomAttributes(typeof(GTProjectTypeAttribute), false) as GTProjectTypeAttribute[];
            if (attributes != null && attributes.Length > 0)
            {

                type1 = attributes[0].Value;
            }
            
            // Null when the member carries no GTProjectTypeAttribute, so callers must check before
            // using the type.
            return type1;
        }
    }
}
