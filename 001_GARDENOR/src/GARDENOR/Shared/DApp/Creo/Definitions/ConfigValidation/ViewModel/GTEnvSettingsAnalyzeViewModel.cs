using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GARDENOR.Core;
using GARDENOR.Core.DApp.Creo;
using Shared.ViewModel;

namespace GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation.ViewModel
{
    /// <summary>
    /// Puts the environment this program runs with (Left) beside the environment the project
    /// starts Creo with (Right). Both lists hold one row per variable name, in the same order, so
    /// a variable missing on one side shows there with an empty value.
    /// </summary>
    public class GTEnvSettingsAnalyzeViewModel : GTBindableBaseNoValidation
    {
        public ObservableCollection<GTEnvironmentSettingCompare> Left { get; } = new ObservableCollection<GTEnvironmentSettingCompare>();

        public ObservableCollection<GTEnvironmentSettingCompare> Right { get; } = new ObservableCollection<GTEnvironmentSettingCompare>();

        /// <summary>
        /// The registry is not needed here: both sides come from the running program and the
        /// project itself.
        /// </summary>
        public GTEnvSettingsAnalyzeViewModel(GTProjectRegistry registry, GTCreoProject prj)
        {
            var gardenor = ToDictionary(Environment.GetEnvironmentVariables());
            // The project's StringDictionary keeps its names in lower case, so names are matched
            // ignoring case.
            var project = ToDictionary(prj.App.GetEnvSettings());

            foreach (var key in gardenor.Keys.Union(project.Keys, StringComparer.OrdinalIgnoreCase).OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
            {
                var hasLeft = gardenor.TryGetValue(key, out var left);
                var hasRight = project.TryGetValue(key, out var right);
                var isEquals = hasLeft && hasRight && string.Equals(left, right, StringComparison.Ordinal);
                Left.Add(new GTEnvironmentSettingCompare(key, left ?? string.Empty, isEquals));
                Right.Add(new GTEnvironmentSettingCompare(key, right ?? string.Empty, isEquals));
            }
        }

        private static Dictionary<string, string> ToDictionary(IEnumerable entries)
        {
            var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (DictionaryEntry entry in entries)
                dict[entry.Key.ToString()] = entry.Value?.ToString() ?? string.Empty;
            return dict;
        }
    }
}
