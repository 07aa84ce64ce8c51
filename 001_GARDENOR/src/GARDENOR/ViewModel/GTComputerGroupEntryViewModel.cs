/*
 * Keeps an observable list of computer entries in step with the database. Each load clears the
 * list and refills it from one query, and each remove, delete or save calls the database and then
 * changes the list. The _isInit flag is false while a load runs, and OnSave skips the database
 * while it is false.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.DTO;
using Shared.DB.Enums;

namespace GARDENOR.ViewModel
{
    public class GTComputerGroupEntryViewModel : ObservableCollection<GTSimpleGroupEntryDto>
    {
        private bool _isInit;

        public void FetchNamedComputerGroupsEntries(long id)
        {
            _isInit = false;
            FillList(GTDataBase.GetInstance().GetNamedComputerGroupsEntriesAsList(id));
            _isInit = true;
        }

        public void OnRemoveComputerFromGroup(long cid, long rid, GTAccessGroupType type)
        {
            if (type == GTAccessGroupType.Computergroup)
                GTDataBase.GetInstance().RemoveComputerFromGroup(cid);
            else
                GTDataBase.GetInstance().RemoveComputerFromRole(cid, rid);
            // First throws InvalidOperationException when no entry has this id, and here that
            // happens after the database removal has already run.
            var dto = this.First(x => x.Id == cid);
            Remove(dto);
        }

        internal void FetchComputerGroupsEntries(long id)
        {
            _isInit = false;
            FillList(GTDataBase.GetInstance().GetComputerGroupsEntriesAsList(id));
            _isInit = true;
        }

        internal void LoadAllComputers(bool addEmpty)
        {
            _isInit = false;
            FillList(GTDataBase.GetInstance().GetAllComputerAsList());
            if (addEmpty)
                Add(new GTSimpleGroupEntryDto("", GTGroupType.Computer, -1));
            _isInit = true;
        }

        internal void OnDelete(long id)
        {
            // The entry is looked up before deleting, so an unknown id throws before the database
            // is touched.
            var dto = this.First(x => x.Id == id);
            GTDataBase.GetInstance().DeleteComputer(id);
            Remove(dto);
        }

        internal GTSimpleGroupEntryDto OnSave(long id)
        {
            var dto = this.First(x => x.Id == id);
            // While a load is running, the entry is returned unsaved.
            if (!_isInit)
                return dto;
            dto = GTDataBase.GetInstance().SaveComputer(dto);
            // Saving with id 0 appends a fresh blank entry built with 0, so the list again ends
            // with a blank entry.
            if (id == 0)
                Add(new GTSimpleGroupEntryDto("", GTGroupType.Computer, 0));
            return dto;
        }

        private void FillList(IEnumerable<GTSimpleGroupEntryDto> entries)
        {
            Clear();
            foreach (var entry in entries)
            {
                Add(entry);
            }
        }
    }
}
