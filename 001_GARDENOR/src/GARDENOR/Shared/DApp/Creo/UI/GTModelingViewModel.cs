/*
 * View model for the modeling information view. Its constructor takes a concrete GTModelingApp
 * rather than any IGTBaseApp and passes it to the shared base.
 */
using GARDENOR.Core.DApp.CoCreate;
using GARDENOR.Shared.DApp.CoCreate.UI;
using Shared.Extensions;

namespace GARDENOR.Shared.DApp.Creo.UI
{
	public class GTModelingViewModel : GTGenericCoCreateViewModel
	{
		public GTModelingViewModel(GTModelingApp app, string userConfigDir) : base(app, userConfigDir)
		{

		}

		public override int SortPos { get; set; }

		public override void FetchData(long id)
		{

		}

	}
}
