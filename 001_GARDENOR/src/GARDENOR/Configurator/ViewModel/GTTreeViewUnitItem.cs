/*
 * Builds the configurator's unit tree as nested view-model nodes, each holding a Parent link and
 * an observable list of Children. All three public constructors pass through the private one.
 * Every node not flagged as new loads its children from the database by its own Id, and each child
 * does the same, so constructing one node loads its whole stored subtree recursively.
 */
using GongSolutions.Wpf.DragDrop;
using Shared.DB.DTO;
using Shared.Extensions;
using Shared.ViewModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GARDENOR.Shared.DB;

namespace GARDENOR.Configurator.ViewModel {
    public class GTTreeViewUnitItem : GTBindableBaseNoValidation {
        private bool _expanded;
        private string _name;

        public ObservableCollection<GTTreeViewUnitItem> Children { get; set; }

        public bool Expanded {
            get => _expanded;
            set => SetProperty(ref _expanded, value);
        }

        public long Id { get; set; }
        public Visibility IsVisible { get; set; }

        public string Name {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public GTTreeViewUnitItem Parent { get; set; }
        public long UnitId { get; set; }

        // New
        public GTTreeViewUnitItem(GTConfigGroup oldItem, GTTreeViewUnitItem parent, bool newItem)
            : this(oldItem.Name, -1, oldItem.Id, parent, newItem) {
            // Nodes built from a GTConfigGroup always get Id -1 and take the group's Id as UnitId;
            // they open expanded.
            Expanded = true;
        }

        // Copy
        public GTTreeViewUnitItem(GTTreeViewUnitItem oldItem, GTTreeViewUnitItem parent)
            : this(oldItem.Name, oldItem.Id, oldItem.UnitId, parent, false) {
        }

        // Tree Item
        public GTTreeViewUnitItem(GTTreeViewUnitItemDto treeItem, GTTreeViewUnitItem parent)
            : this(treeItem.Unit.TxtUnitName, treeItem.IntId, treeItem.Unit.IntId, parent, false) {
        }

        private GTTreeViewUnitItem(string name, long id, long unitId, GTTreeViewUnitItem parent, bool newItem) {
            Name = name;
            Id = id;
            Parent = parent;
            UnitId = unitId;
            Children = [];

            // A new node has no stored children yet, so the database lookup is skipped and
            // Children stays empty.
            if (newItem) {
                return;
            }

            // Children are looked up by this node's tree Id, not its UnitId; e.g. a root with Id
            // -1 asks for GetChildUnits(-1).
            var childrenDtos = GTDataBase.GetInstance().GetChildUnits(Id).ToList();

            var childItems = childrenDtos.Select(child => new GTTreeViewUnitItem(child, this));
            foreach (var child in childItems) {
                Children.Add(child);
            }
        }
    }
}
