/*
 * Holds the ordered list of configuration areas and adds or removes three of them when switching
 * between the global view and a special group. The multi-unit area starts outside the list, while
 * the detail and license-server areas start inside it.
 */
using System.Collections.ObjectModel;

namespace GARDENOR.ViewModel
{
    public class GTConfigAreaViewModel : ObservableCollection<GTConfigArea>
    {
        private readonly GTConfigArea _detailArea;
        private readonly GTConfigArea _licServer;
        private readonly GTConfigArea _multiUnit;

        public GTConfigAreaViewModel()
        {
            _detailArea = new GTConfigArea("Config_Area_Detail");
            _multiUnit = new GTConfigArea("Config_Area_MultiUnit");
            _licServer = new GTConfigArea("Config_Area_GARDENORLicServer");
            Add(_detailArea);
            Add(new GTConfigArea("Config_Area_Client"));
            Add(new GTConfigArea("Config_Area_EnvAdd"));
            Add(new GTConfigArea("Config_Area_Sync"));
            Add(_licServer);
            Add(new GTConfigArea("Config_Area_Net"));
            Add(new GTConfigArea("Config_Area_Creo"));
            Add(new GTConfigArea("Config_Area_Wt"));
        }

		public void SwitchToGlobal()
        {
            Remove(_detailArea);
            AddLicServer();
        }

        public void SwitchToSpecialGroup()
        {
            if(Contains(_multiUnit)) Remove(_multiUnit);
            AddDetail();
            Remove(_licServer);
        }

        private void AddDetail()
		{
            if(!Contains(_detailArea))
                Insert(0, _detailArea);
		}

		private void AddLicServer()
		{
			if(!Contains(_multiUnit))
				Insert(0, _multiUnit);

			// Index 3 depends on the earlier steps. After SwitchToSpecialGroup and then
			// SwitchToGlobal, the list reads MultiUnit, Client, EnvAdd, LicServer, Sync, so the
			// license server now sits before Sync instead of after it.
			if (!Contains(_licServer))
                Insert(3, _licServer);
        }
	}
}
