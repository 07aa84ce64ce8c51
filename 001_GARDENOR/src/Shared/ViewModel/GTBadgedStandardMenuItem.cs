/*
 * Standard menu item with a badge text and a badge colour for views to bind.
 */
using System.Windows.Media;

namespace Shared.ViewModel
{
	public class GTBadgedStandardMenuItem : GTStandardMenuItem
	{
		public string BadgeValue { get; set; }

		public SolidColorBrush BadgeColor { get; set; }
	}
}
