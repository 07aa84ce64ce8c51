/*
 * Holds the top-level nodes of the unit tree and acts as the drag-and-drop target for it. Reload
 * replaces the contents with a single root node, whose constructor pulls the stored tree from the
 * database. DragOver decides whether a drag may land on a node. Drop applies the change in memory
 * and then saves the whole tree. RemoveFromTree detaches a nested node and deletes it from
 * storage. Dropped tree nodes are the same instances as in the drag source, so a move changes
 * their Parent and Children in place.
 */
using GARDENOR.Shared.DB;
using GalaSoft.MvvmLight.Ioc;
using GongSolutions.Wpf.DragDrop;
using Shared.ViewModel;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace GARDENOR.Configurator.ViewModel {
    [SuppressMessage("Reliability", "CA2213", MessageId = "Base will be disposed.")]
    public class GTUnitTreeViewModel : ObservableCollection<GTTreeViewUnitItem>, IDropTarget {
        public GTUnitTreeViewModel() {
            Reload();
        }

        public void DragOver(IDropInfo dropInfo) {
            var target = dropInfo.TargetItem as GTTreeViewUnitItem;

            if (target == null) {
                dropInfo.Effects = DragDropEffects.None;
                return;
            }


            // Rejects dragged nodes with Id zero or below, such as the root and nodes created from
            // a dropped group, which both get Id -1.
            if (dropInfo.Data is GTTreeViewUnitItem { Id: <= 0 }) {
                dropInfo.Effects = DragDropEffects.None;
                return;
            }

            if (dropInfo.Data is GTTreeViewUnitItem sourceItem) {
                //Parent cannot move to child!
                if (sourceItem == target) {
                    dropInfo.Effects = DragDropEffects.None;
                    return;
                }

                // Stops a node from being dropped anywhere inside its own subtree.
                if (!CheckRootCanBeReached(sourceItem, target)) {
                    dropInfo.Effects = DragDropEffects.None;
                    return;
                }

                //Item cannot moved to same folder or to a child!
                if (!CheckMove(sourceItem, target)) {
                    dropInfo.Effects = DragDropEffects.None;
                    return;
                }
            }

            // Dont add child to child!
            if (dropInfo.Data is GTConfigGroup configUnitDto) {
                // A group cannot be added under a node that already represents the same unit.
                if (target.UnitId == configUnitDto.Id) {
                    dropInfo.Effects = DragDropEffects.None;
                    return;
                }

                // Duplicate check
                var item = target.Children.FirstOrDefault(x => x.UnitId == configUnitDto.Id);
                // Only the target's direct children are checked, so the same unit may still appear
                // deeper or elsewhere in the tree.
                if (item != null) {
                    dropInfo.Effects = DragDropEffects.None;
                    return;
                }
            }

            // Reached only when no rule above rejected the drop; data of any other type also falls
            // through to here.
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
            dropInfo.Effects = DragDropEffects.Move;
        }

        /// <summary>
        /// Applies the drop without repeating DragOver's checks, then persists the full tree with
        /// SaveMultiUnitTree.
        /// </summary>
        public void Drop(IDropInfo dropInfo) {
            if (dropInfo.TargetItem is not GTTreeViewUnitItem target) {
                return;
            }

            // Dragable items
            if (dropInfo.Data is GTConfigGroup addConfigDto) {
                // Passing true as newItem skips the database child lookup, so the added node
                // starts empty and expanded.
                target.Children.Add(new GTTreeViewUnitItem(addConfigDto, target, true));
            }

            // Dropable items
            if (dropInfo.Data is GTTreeViewUnitItem item) {
                (dropInfo.DragInfo.SourceCollection as ListCollectionView)?.Remove(item);

                // Removing through the source ListCollectionView takes the node out of the
                // collection it was dragged from; after that it is added under the target and
                // re-parented.
                target.Children.Add(item);
                item.Parent = target;
            }

            GTDataBase.GetInstance().SaveMultiUnitTree(this);
        }

        public void Reload() {
            Clear();
            // The root is built from a placeholder group named Standard; because newItem is false,
            // its constructor loads the stored tree beneath it.
            Add(new GTTreeViewUnitItem(new GTConfigGroup(-1, "Standard", string.Empty, 1, global::Shared.DB.Enums.GTConfigType.Global, false, string.Empty), null, false));
        }

        public void RemoveFromTree(GTTreeViewUnitItem itemToRemove) {
            // Find parent item
            var thisItemContained = Contains(itemToRemove);
            // Top-level nodes are left in place; only nested nodes are removed.
            if (thisItemContained) {
                return;
            }

            // Searches each top-level subtree for the node's parent and stops after the first
            // match; if no parent is found, nothing is removed or deleted.
            foreach (var item in Items) {
                var parentItem = SearchForParentItem(item, itemToRemove);
                if (parentItem == null) {
                    continue;
                }

                parentItem.Children.Remove(itemToRemove);
                GARDENOR.Shared.DB.GTDataBase.GetInstance().RemoveFromMultiUnitTree(itemToRemove);

                break;
            }
        }

        /// <summary>
        /// Rejects a move when the target is the same unit as the item or already has a direct
        /// child of that unit.
        /// </summary>
        private static bool CheckMove(GTTreeViewUnitItem item, GTTreeViewUnitItem parent) {
            return
                parent.UnitId != item.UnitId &&
                !parent.Children.Select(x => x.UnitId).Contains(item.UnitId);
        }

        // Checks, if root of source is part of target's root, for self and child targeting
        private static bool CheckRootCanBeReached(GTTreeViewUnitItem item, GTTreeViewUnitItem target) {
            // Walks the target's ancestors from its parent upward, leaving out the topmost node
            // because the loop stops at a node with no parent. E.g. with Standard > A (Id 5) > B,
            // dragging A onto B gives copy = A, whose Id 5 matches, so the method returns false.
            for (var copy = target.Parent; copy?.Parent != null; copy = copy.Parent) {
                if (item.Id == copy.Id) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Depth-first search that returns the first node whose Children contains the item, or null
        /// if none does.
        /// </summary>
        private GTTreeViewUnitItem SearchForParentItem(GTTreeViewUnitItem parent, GTTreeViewUnitItem itemToSearch) {
            if (parent.Children.Contains(itemToSearch)) {
                return parent;
            }

            // Search children
            foreach (var item in parent.Children) {
                var parentItem = SearchForParentItem(item, itemToSearch);
                if (parentItem != null) {
                    return parentItem;
                }
            }

            return null;
        }
    }
}
