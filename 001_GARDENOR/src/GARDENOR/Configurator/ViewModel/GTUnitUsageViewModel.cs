/*
 * Lists every place in the unit tree where a node's name matches a given group name, each written
 * as a path of names joined by " / " from the top-level node down. Reload fetches the
 * GTUnitTreeViewModel from SimpleIoc and reloads it from the database before walking it, so that
 * instance's contents are rebuilt as well.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;

namespace GARDENOR.Configurator.ViewModel {
    public class GTUnitUsageViewModel : ObservableCollection<string> {
        public GTUnitUsageViewModel(global::Shared.ViewModel.IGTConfigGroup configGroup) {
            Reload(configGroup.Name);
        }

        public void Reload(string name) {
            Clear();
            var vm = SimpleIoc.Default.GetInstance<GTUnitTreeViewModel>();
            vm.Reload();
            foreach (var item in vm) {
                TreeToPaths(item, name);
            }
        }

        /// <summary>
        /// Each match adds its own entry, so a name used in two branches gives two paths; e.g.
        /// searching Standard &gt; A &gt; B for B gives "Standard / A / B". The comparison is exact
        /// and case-sensitive.
        /// </summary>
        private void SearchForGroupName(GTTreeViewUnitItem item, string needle, IList<string> path) {
            if (string.Equals(item.Name, needle)) {
                var path2 = new List<string>(path) { item.Name };
                Add(ToPath(path2));
            }

            foreach (var child in item.Children) {
                var path2 = new List<string>(path) { item.Name };
                SearchForGroupName(child, needle, path2);
            }
        }

        private static string ToPath(IEnumerable<string> paths) {
            return string.Join(" / ", paths);
        }

        private void TreeToPaths(GTTreeViewUnitItem item, string needle) {
            if (string.Equals(item.Name, needle)) {
                Add(ToPath(new List<string> { item.Name }));
            }

            foreach (var child in item.Children) {
                var path2 = new List<string> { item.Name };
                SearchForGroupName(child, needle, path2);
            }
        }
    }
}
