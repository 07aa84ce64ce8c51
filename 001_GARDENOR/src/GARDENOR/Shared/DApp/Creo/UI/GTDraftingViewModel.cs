/*
 * View model for the drafting information view. It hands the app and the user config folder to the
 * GTGenericCoCreateViewModel base.
 */
using GARDENOR.Shared.DApp.CoCreate.UI;
using Shared.DApp;

namespace GARDENOR.Shared.DApp.Creo.UI
{
	public class GTDraftingViewModel : GTGenericCoCreateViewModel
	{
		public GTDraftingViewModel(IGTBaseApp app, string userConfigDir) : base(app, userConfigDir)
		{

		}

		public override int SortPos { get; set; }

		public override void FetchData(long id)
		{

		}
	}
}
