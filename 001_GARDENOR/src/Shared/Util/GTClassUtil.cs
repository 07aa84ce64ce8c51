using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Shared.DApp;
using Shared.DApp.Generic.Interfaces;

namespace Shared.Util
{
    public static class GTClassUtil
    {
        /// <summary>
        ///     Gets the concrete classes assignable to the given type from all assemblies in the current domain.
        /// </summary>
        /// <param name="type">Type to search for</param>
        /// <returns>Found types</returns>
        public static IEnumerable<Type> GetClassesOfType(Type type)
        {
            // Assemblies whose types cannot be loaded contribute nothing instead of failing the
            // whole search.
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(s =>
                {
                    try
                    {
                        return s.GetTypes();
                    }
                    catch
                    {
                        return Array.Empty<Type>();
                    }
                })
                .Where(p => type.IsAssignableFrom(p) && !p.IsInterface && !p.IsAbstract);
            return types;
        }
        public static List<T> GetInstancesForProjectBuilder<T>()
        {
            var types = new List<Type>();
            // Only non-dynamic assemblies whose code base ends in gardenor.exe are scanned; CodeBase
            // would throw for dynamic ones.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()
                                                .Where(assembly => !assembly.IsDynamic && assembly.CodeBase.EndsWith("gardenor.exe", StringComparison.OrdinalIgnoreCase)))
            {
                types.AddRange(GetTypesWithHelpAttribute(assembly));
            }
            var instances = new List<T>();
            foreach (var source in types)
            {
                try
                {
                    // Requires a public parameterless constructor; failing types are logged and
                    // skipped, so the list may be shorter than the types found.
                    instances.Add((T) Activator.CreateInstance(source));
                }
                catch (Exception e)
                {
                    Logger.Error("Can not instantiate {0}. Reason {1}", source.FullName, e);
                }
            }

            return instances;
        }
        /// <summary>
        ///     Gets the classes of given generic and given type from all assemblies in the current domain.
        /// </summary>
        /// <typeparam name="T">Generic Type</typeparam>
        /// <param name="type">Type to search for</param>
        /// <returns>List of instances</returns>
        public static List<T> GetInstancesForType<T>(Type type)
        {
            var types = GetClassesOfType(type);
            var instances = new List<T>();
            foreach (var source in types)
            {
                try
                {
                    // A type that is not castable to T also lands in the catch and is only logged.
                    instances.Add((T) Activator.CreateInstance(source));
                }
                catch (Exception e)
                {
                    Logger.Error("Can not instantiate {0}. Reason {1}", source.FullName, e);
                }
            }

            return instances;
        }
        private static IEnumerable<Type> GetTypesWithHelpAttribute(Assembly assembly)
        {
            IEnumerable<Type> enumerable;
            try
            {
                // Inherited GTProjectBuilderAttribute counts too; the Where is lazy, so load
                // errors during enumeration escape this catch.
                enumerable = assembly.GetTypes().Where(
                    type => type.GetCustomAttributes(
                        typeof(GTProjectBuilderAttribute), true).Length > 0);
            }
            catch
            {
                enumerable = new List<Type>(0);
            }
            return enumerable;
        }
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
