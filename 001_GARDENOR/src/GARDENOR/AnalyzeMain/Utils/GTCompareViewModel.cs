using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GARDENOR.Core;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.App;
using Shared.ViewModel;

namespace GARDENOR.AnalyzeMain.Utils
{
    /// <summary>
    /// Puts the config options of a project (Left) beside those of another Creo project of the
    /// registry (Right). Both lists get one row per option occurrence, matched by key, so row n of
    /// Left and row n of Right belong together; a side without the occurrence gets an empty row.
    /// </summary>
    public class GTCompareViewModel : GTBindableBaseNoValidation
    {
        private readonly GTCreoProject _prj;
        private GTCreoProject _selectedProject;

        public ObservableCollection<GTPtcConfigOption> Left { get; } = new ObservableCollection<GTPtcConfigOption>();

        public List<GTCreoProject> Projects { get; }

        public ObservableCollection<GTPtcConfigOption> Right { get; } = new ObservableCollection<GTPtcConfigOption>();

        /// <summary>
        /// The project compared with; choosing another one rebuilds both lists.
        /// </summary>
        public GTCreoProject SelectedProject
        {
            get => _selectedProject;
            set
            {
                if (SetProperty(ref _selectedProject, value)) Compare();
            }
        }

        public GTCompareViewModel(GTProjectRegistry registry, GTCreoProject prj)
        {
            _prj = prj;
            Projects = registry.OfType<GTCreoProject>().Where(x => x != prj).ToList();
            Compare();
        }

        private static Dictionary<string, List<GTPtcConfigOption>> ByKey(IEnumerable<GTPtcConfigOption> options) =>
            options.GroupBy(x => x.Key, StringComparer.OrdinalIgnoreCase)
                   .ToDictionary(x => x.Key, x => x.ToList(), StringComparer.OrdinalIgnoreCase);

        private void Compare()
        {
            Left.Clear();
            Right.Clear();
            var left = ByKey(_prj.Model.GetConfigData());
            var right = ByKey(_selectedProject?.Model.GetConfigData() ?? Enumerable.Empty<GTPtcConfigOption>());

            foreach (var key in left.Keys.Union(right.Keys, StringComparer.OrdinalIgnoreCase).OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
            {
                left.TryGetValue(key, out var leftOptions);
                right.TryGetValue(key, out var rightOptions);
                leftOptions = leftOptions ?? new List<GTPtcConfigOption>();
                rightOptions = rightOptions ?? new List<GTPtcConfigOption>();

                for (var i = 0; i < Math.Max(leftOptions.Count, rightOptions.Count); i++)
                {
                    var l = i < leftOptions.Count ? leftOptions[i] : null;
                    var r = i < rightOptions.Count ? rightOptions[i] : null;
                    // Values are compared trimmed and ignoring case; a missing side never equals.
                    var isEquals = l != null && r != null &&
                                   string.Equals(l.Value?.Trim(), r.Value?.Trim(), StringComparison.OrdinalIgnoreCase);
                    // Copies, so the project's own options keep their IsEquals.
                    Left.Add(Copy(l, key, isEquals));
                    Right.Add(Copy(r, key, isEquals));
                }
            }
        }

        private static GTPtcConfigOption Copy(GTPtcConfigOption option, string key, bool isEquals) =>
            new GTPtcConfigOption(option?.I ?? 0, option?.Key ?? key, option?.Value ?? string.Empty, option?.Path ?? string.Empty)
            {
                IsEquals = isEquals
            };
    }
}
