/*
 * Plain icon menu entry with translation keys; it counts as navigation only when
 * NavigationDestination is set.
 */
using MahApps.Metro.Controls;
using Shared.ViewModel.MenuItem;
using System;

namespace Shared.ViewModel
{
	public class GTStandardMenuItem : HamburgerMenuIconItem, IGTMenuItem
	{
		public Boolean IsNavigation => NavigationDestination != null;

		public String LabelLangKey { get; set; }
		public Uri NavigationDestination { get; set; }
		public String ToolTipLangKey { get; set; }
	}
}
