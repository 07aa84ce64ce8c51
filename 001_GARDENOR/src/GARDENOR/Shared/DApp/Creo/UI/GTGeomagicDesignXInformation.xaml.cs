/*
 * Code-behind for the GTGeomagicDesignXInformation view; it only loads the XAML.
 */
using System.Windows;

namespace GARDENOR.Shared.DApp.Creo.UI
{
	public partial class GTGeomagicDesignXInformation
	{
		public GTGeomagicDesignXInformation()
		{
			InitializeComponent();
		}

	}
}
