/*
 * Holds every known application definition in a process-wide singleton, grouped by each
 * definition's concrete runtime type. StoreDefinition fills it. The lookups filter by product name
 * and order by the definitions' own comparable version and release values to pick the highest,
 * lowest or in-range entries. Type-keyed lookups return null or an empty list when the type has
 * never been stored, while name-only lookups search across all types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Extensions;
using GARDENOR.Core.DApp;

namespace GARDENOR.Core
{
    /// <summary>
    /// This Registry contains a list of all known DApp Definitions
    /// </summary>
    internal class GTAppDefinitionRegistry
    {
        private static readonly GTAppDefinitionRegistry Instance = new GTAppDefinitionRegistry();

        /// <summary>
        /// The key is definition.GetType(), so two definition classes with the same product name
        /// live in separate lists.
        /// </summary>
        private readonly Dictionary<Type, List<global::Shared.DApp.Generic.IGTAppDefinition>> _definitionStore;

        private GTAppDefinitionRegistry()
        {
            _definitionStore = new Dictionary<Type, List<global::Shared.DApp.Generic.IGTAppDefinition>>();
        }

        public List<global::Shared.DApp.Generic.IGTAppDefinition> GetAllByName(string productName)
        {
            // Unlike the other name lookups, this one ignores case and spans all stored types.
            return FindByFunction(x => string.Equals(x.GetName(), productName, StringComparison.OrdinalIgnoreCase));
        }

        public List<global::Shared.DApp.Generic.IGTAppDefinition> GetAllByName(Type type, string productName)
        {
            return _definitionStore.ContainsKey(type) ? _definitionStore[type].Where(x => x.GetName() == productName).ToList() : new List<global::Shared.DApp.Generic.IGTAppDefinition>();
        }

        public global::Shared.DApp.Generic.IGTAppDefinition GetAllByTypeAndVersion(Type type, string version)
        {
            return !_definitionStore.ContainsKey(type) ? null : _definitionStore[type].FirstOrDefault(x => x.GetVersion() == version);
        }
        public global::Shared.DApp.Generic.IGTAppDefinition GetHighestBetweenByNameAndRelease(Type type, string productName, string lowest, string highest)
        {
            // Keeps the definitions for which both IsHigherThan(lowest) and IsLowerThan(highest)
            // hold and returns the one with the greatest comparable version, or null if none
            // qualify.
            return !_definitionStore.ContainsKey(type) ? null : _definitionStore[type].Where(x => x.GetName() == productName && x.IsHigherThan(lowest) && x.IsLowerThan(highest)).OrderByDescending(x => x.GetComparableVersion()).FirstOrDefault();
        }

        public global::Shared.DApp.Generic.IGTAppDefinition GetHighestByName(string productName)
        {
            // Sorts ascending by release, then by version, and takes the last element.
            return FindByFunction(x => x.GetName() == productName).OrderBy(x => x.GetComparableRelease()).ThenBy(x => x.GetComparableVersion()).LastOrDefault();
        }

        public global::Shared.DApp.Generic.IGTAppDefinition GetHighestByNameAndRelease(Type type, string productName)
        {
            return !_definitionStore.ContainsKey(type) ? null : _definitionStore[type].Where(x => x.GetName() == productName).OrderByDescending(x => x.GetComparableVersion()).FirstOrDefault();
        }

        public global::Shared.DApp.Generic.IGTAppDefinition GetLowestByName(string productName)
        {
            // Same ascending sort as GetHighestByName, but takes the first element.
            return FindByFunction(x => x.GetName() == productName).OrderBy(x => x.GetComparableRelease()).ThenBy(x => x.GetComparableVersion()).FirstOrDefault();
        }

        public global::Shared.DApp.Generic.IGTAppDefinition GetLowestByNameAndRelease(Type type, string productName)
        {
            // Sorting by version in descending order and taking the last element yields the lowest
            // version; release is not compared here.
            return !_definitionStore.ContainsKey(type) ? null : _definitionStore[type].Where(x => x.GetName() == productName).OrderByDescending(x => x.GetComparableVersion()).LastOrDefault();
        }

        public static GTAppDefinitionRegistry GetRegistry()
        {
            return Instance;
        }

        public List<string> GetVersionRange(Type type, string productName, string lowerBound, string upperBound)
        {
            // A null lower bound, one that IsEmpty reports as empty, "highest" in any case, or "0"
            // returns every version of the product, highest first, and upperBound is not used. For
            // example, lowerBound "HIGHEST" lowers to "highest" and takes this branch.
            if ((lowerBound?.IsEmpty() ?? true) || lowerBound.ToLower() == "highest" || lowerBound == "0")
                return !_definitionStore.ContainsKey(type) ? new List<string>() : _definitionStore[type].Where(x => x.GetName() == productName).OrderByDescending(x => x.GetComparableVersion()).Select(x => x.GetVersion()).ToList();
            else
                return !_definitionStore.ContainsKey(type) ? new List<string>() : _definitionStore[type].Where(x => x.GetName() == productName && x.IsHigherThan(lowerBound) && x.IsLowerThan(upperBound)).OrderByDescending(x => x.GetComparableVersion()).Select(x => x.GetVersion()).ToList();
        }

        public void StoreDefinition(IEnumerable<global::Shared.DApp.Generic.IGTAppDefinition> definitions)
        {
            foreach (global::Shared.DApp.Generic.IGTAppDefinition definition in definitions)
            {
                // Creates the type's list the first time that type is seen; later definitions are
                // only appended, with no check for entries already stored.
                if (!_definitionStore.ContainsKey(definition.GetType())) _definitionStore[definition.GetType()] = new List<global::Shared.DApp.Generic.IGTAppDefinition>();
                _definitionStore[definition.GetType()].Add(definition);
            }
        }

        private List<global::Shared.DApp.Generic.IGTAppDefinition> FindByFunction(Func<global::Shared.DApp.Generic.IGTAppDefinition, bool> f)
        {
            List <global::Shared.DApp.Generic.IGTAppDefinition> returnList = new List<global::Shared.DApp.Generic.IGTAppDefinition>();
            // Matches are joined type by type in the order the dictionary lists its keys; the
            // highest and lowest lookups apply their own sort afterwards.
            foreach (var itemKey in _definitionStore.Keys)
            {
                returnList.AddRange(_definitionStore[itemKey].Where(f));
            }
            return returnList;
        }
    }
}
