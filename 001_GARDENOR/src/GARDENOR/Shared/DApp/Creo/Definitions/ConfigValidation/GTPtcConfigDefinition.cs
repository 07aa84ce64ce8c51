/*
 * Holds one option's name, its allowed values and its default, parsed from the comma-separated
 * text of one database row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation
{
    public class GTPtcConfigDefinition
    {
        public string DefaultValue { get; }
        public string Name { get; }
        public List<string> Values { get; }
        public GTPtcConfigDefinition(string name, string values, string defaultValue)
        {
            Name = name;
            // Empty entries, as in "a,,b", are dropped, but entries are not trimmed.
            Values = values.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
            DefaultValue = defaultValue;
        }
    }
}
