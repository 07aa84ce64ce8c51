/*
 * Lists the extra environment settings of one project, with a blank entry at the end for adding a
 * new one. Saves and deletes go to the database first, and the list changes only after that call.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.Extensions;


namespace GARDENOR.ViewModel
{
    public class GTPrjEnvSettingsViewModel : ObservableCollection<GTTblProjectEnvAddDto>
    {
        public void FetchData(long prjId)
        {
            Clear();
            foreach (var dto in GTDataBase.GetInstance().GetPrjEnvSettings(prjId))
            {
                Add(dto);
            }

            Add(new GTTblProjectEnvAddDto {IntProjectId = prjId, TxtParam = "", TxtParamValue = ""});
        }

        public GTTblProjectEnvAddDto OnSave(long id)
        {
            var entry = this.First(x => x.IntProjectEnvAddId == id);
            // An entry whose parameter name is empty is not saved, and null is returned.
            if (entry.TxtParam.IsEmpty())
                return null;
            // Only the new id is copied back from the saved record; the listed object stays the
            // same.
            entry.IntProjectEnvAddId = GTDataBase.GetInstance().SavePrjEnvAddSetting(entry).IntProjectEnvAddId;
            if (id == 0)
                Add(new GTTblProjectEnvAddDto {IntProjectId = entry.IntProjectId, TxtParam = "", TxtParamValue = ""});
            return entry;
        }

        internal void OnDelete(int id)
        {
            var entry = this.First(x => x.IntProjectEnvAddId == id);
            if (GTDataBase.GetInstance().DeletePrjEnvAddSetting(entry))
                Remove(entry);
        }
    }
}
