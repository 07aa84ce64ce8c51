/*
 * Holds the extra name/value parameters of one system environment record, reloaded from the
 * database by FetchData and followed by a blank row for a new entry. OnSave and OnDelete find a
 * row by its IntSystemEnvAddId and keep the list in step with the database.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.Extensions;

namespace GARDENOR.ViewModel
{
    public class GTEnvSettingsViewModel : ObservableCollection<GTTblSystemEnvAddDto>
    {
        public GTEnvSettingsViewModel()
        {
            FetchData(1L);
        }

        public void FetchData(long systemEnvId)
        {
            Clear();
            foreach (GTTblSystemEnvAddDto item in GTDataBase.GetInstance().GetEnvSettings(systemEnvId))
            {
                Add(item);
            }
            Add(new GTTblSystemEnvAddDto
            {
                IntSystemEnvId = systemEnvId,
                TxtParam = "",
                TxtParamValue = ""
            });
        }

        public GTTblSystemEnvAddDto OnSave(long id, string key, string value)
        {
            var val = this.First(x => x.IntSystemEnvAddId == id);
            // Checks the row's current name, before key is copied in; a row that still has no name
            // is not saved and null is returned.
            if (val.TxtParam.IsEmpty()) return null; 
            val.TxtParamValue = value;
            val.TxtParam = key;
            val.IntSystemEnvAddId = GTDataBase.GetInstance().SaveEnvSetting(val).IntSystemEnvAddId;
            // When the saved row had id 0, a fresh blank row is appended for the next entry.
            if (id == 0) Add(new GTTblSystemEnvAddDto
            {
                IntSystemEnvId = val.IntSystemEnvId,
                TxtParam = "",
                TxtParamValue = ""
            });
            return val;
        }

        internal void OnDelete(long id)
        {
            var val = this.First(x => x.IntSystemEnvAddId == id);
            // The row leaves the list only when the database reports that the delete succeeded.
            if (GTDataBase.GetInstance().DeleteEnvSetting(val)) Remove(val);
        }
    }
}
