/*
 * Code-behind for the drafting information view; it binds the XAML to the given
 * GTDraftingViewModel.
 */
using System.Windows.Controls;

namespace GARDENOR.Shared.DApp.Creo.UI
{
	public partial class GTDraftingInformation : UserControl
	{
		public GTDraftingInformation(GTDraftingViewModel model)
		{
			InitializeComponent();
			DataContext = model;
		}
	}
}
