/*
 * Code-behind that shows three toolkit lists side by side: the project list, the text list and the
 * global list. Each list is bound to its own view.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using GARDENOR.ViewModel;

namespace GARDENOR.Shared.DApp.Creo.UI.Starter
{
	public partial class GTConfigTkName
	{
		public GTConfigTkName(IEnumerable<GTToolKitViewModel> prjModel, IEnumerable<GTToolKitViewModel> txtModel, IEnumerable<GTToolKitViewModel> globalModel)
		{
			InitializeComponent();
#pragma warning disable 612
			TkView.ItemsSource = prjModel;
			TkTxtView.ItemsSource = txtModel;
			TkDataView.ItemsSource = globalModel;
		}
	}
}
