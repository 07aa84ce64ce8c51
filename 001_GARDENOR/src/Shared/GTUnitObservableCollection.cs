/*
 * Keeps the chain of selected tree-view units, where each item's index equals its unit's Level.
 * Adding an item removes those at its level and deeper and inserts it there; for example, items at
 * levels 0, 1 and 2 plus a new level 1 unit leave two items. A failed insert falls back to index
 * 0, and any other failure sends GTPersonalSettingsChanged on the UI thread.
 */
using GalaSoft.MvvmLight.Messaging;
using Shared.DB.DTO;
using Shared.Messages;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Threading;

namespace Shared;

public class GTUnitObservableCollection : ObservableCollection<GTTreeViewUnitItemDto>
{
    public void AddOrReplace(IEnumerable<GTTreeViewUnitItemDto> units)
    {
        // The list is rebuilt from scratch, and null entries are skipped.
        Clear();
        foreach (var unit in units.Where(u => u != null))
        {
            AddOrReplace(unit);
        }
    }

    public void AddOrReplace(GTTreeViewUnitItemDto u)
    {
        try
        {
            Replace(u);
        }
        catch
        {
            try
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(new GTPersonalSettingsChanged(u)));
            }
            catch
            {
                // ignored
            }
        }
    }

    public void ClearUnits()
    {
        Clear();
        Messenger.Default.Send(new GTHideUnitSelectionMsg());
    }

    private void RemoveFrom(int level)
    {
        while (Count > level)
        {
            RemoveAt(level);
        }
    }

    private void Replace(GTTreeViewUnitItemDto u)
    {
        if (u?.Unit == null)
        {
            Clear();
            return;
        }

        if (Count + 1 > u.Unit.Level)
            RemoveFrom(u.Unit.Level);
        try
        {
            InsertItem(u.Unit.Level, u);
        }
        catch
        {
            InsertItem(0, u);
        }
    }
}
