using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GARDENOR.Shared.DApp.Creo.App;

namespace GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation
{
    /// <summary>
    /// The config options whose key is set more than once over all config files of a project,
    /// sorted by key (ignoring case) and otherwise in the order the files are appended.
    /// </summary>
    public class GTDuplicationViewModel : ObservableCollection<GTPtcConfigOption>
    {
        public GTDuplicationViewModel(IEnumerable<GTPtcConfigOption> options)
        {
            foreach (var option in options.GroupBy(x => x.Key, StringComparer.OrdinalIgnoreCase)
                                          .Where(x => x.Count() > 1)
                                          .OrderBy(x => x.Key, StringComparer.OrdinalIgnoreCase)
                                          .SelectMany(x => x))
                Add(option);
        }
    }
}
