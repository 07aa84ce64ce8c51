/*
 * Observable list of license servers that keeps server names unique, ignoring case, so bound views
 * refresh as entries are added.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GARDENOR.Shared.DApp.Creo.License;
using Shared.Extensions;

namespace GARDENOR.Shared.DApp.Creo.UI
{
	public class GTPtcLicServerViewModel : ObservableCollection<GTPtcLicServer>
	{
		public GTPtcLicServer AddServer(GTPtcLicServer server)
		{
			// Skips empty names and duplicates that differ only in case, so adding "srv1" when
			// "SRV1" is present does nothing. The argument is returned either way, so callers
			// cannot tell whether it was added.
			if(!server.Name.IsEmpty() && !this.Any(x=>string.Equals(x.Name, server.Name, System.StringComparison.OrdinalIgnoreCase)))
			{
				Add(server);
			}

			return server;
		}
	}
}
