/*
 * Icon menu entry for a drop-down, with translation keys, a list of strings and an optional
 * destination that decides IsNavigation.
 */
using MahApps.Metro.Controls;
using Shared.ViewModel.MenuItem;
using System;
using System.Collections.Generic;

namespace Shared.ViewModel
{
	public class GTMenuIconItemDropDown : HamburgerMenuIconItem, IGTMenuItem
	{
		public Boolean IsNavigation => NavigationDestination != null;

		public String LabelLangKey { get; set; }
		public List<String> ListToShow { get; set; }
		public Uri NavigationDestination { get; set; }
		public String ToolTipLangKey { get; set; }
	}
}
