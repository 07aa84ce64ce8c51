/*
 * Hamburger icon menu entry carrying translation keys, a list of strings, an optional navigation
 * target and an attached UI object. IsNavigation is true only when a destination is set. It
 * subscribes to language-change messages, whose handler is empty.
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using Shared.Messages;
using Shared.ViewModel.MenuItem;
using System;
using System.Collections.Generic;

namespace Shared.ViewModel
{
	public class GTMenuIconItem : HamburgerMenuIconItem, IGTMenuHasUi
	{
		public GTMenuIconItem() 
		{
			Messenger.Default.Register<GTLangChangeMessage>(this, LangChanged);
		}

		public Boolean IsNavigation => NavigationDestination != null;

		public String LabelLangKey { get; set; }
		public List<String> ListToShow { get; set; }
		public Uri NavigationDestination { get; set; }
		public String ToolTipLangKey { get; set; }

		public Object Ui { get; set; }

		private void LangChanged(GTLangChangeMessage obj)
		{
		}
	}
}
