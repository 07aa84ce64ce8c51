/*
 * Icon menu entry with translation keys and a navigation target. Its two visibility properties are
 * fixed, so bound views always show the backup icon and collapse the image.
 */
using System;
using System.Windows;
using MahApps.Metro.Controls;
using Shared.ViewModel.MenuItem;

namespace Shared.ViewModel
{
	public class GTMenuItem : HamburgerMenuIconItem, IGTMenuItem
	{
		public Boolean IsNavigation => NavigationDestination != null;

		public String LabelLangKey { get; set; }
		public Uri NavigationDestination { get; set; }
		public String ToolTipLangKey { get; set; }

		public Visibility VisibilityBackupIcon => Visibility.Visible;
		public Visibility VisibilityImage => Visibility.Collapsed;
	}
}
