/*
 * Lists two fixed translated entries, function access and project access, and swaps the detail
 * control according to the clicked entry's group type. When the language changes, the list is
 * rebuilt and the earlier selection index restored. On unload the help browser is disposed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

using GARDENOR.Configurator.UI.Controls;
using GARDENOR.ViewModel;

using Shared.DApp.Generic;
using Shared.DB;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.i18n;
using Shared.Messages;
using Shared.ViewModel;

namespace GARDENOR.Configurator.UI
{
	/// <inheritdoc />
	public partial class GTRightsManagement
	{
		private readonly GTGroupViewModel _types = new();

		public GTRightsManagement()
		{
			InitializeComponent();

			Init(HelpBrowser);

			Messenger.Default.Register<GTLangChangedMessage>(this, ReloadLang);

			Types.ItemsSource = _types;

			// Both entries share the arguments 1, auto group and no creator; only the group type
			// differs, and that type picks the detail control.
			_types.Add(new GTProjectGroup(GTLangUtil.GetTranslation("Access_Right_Function_Access"), 1,
				isAutoGroup: true, creator: null, GTGroupType.Project));
			_types.Add(new GTProjectGroup(GTLangUtil.GetTranslation("Access_Right_Project_Access"), 1,
				isAutoGroup: true, creator: null, GTGroupType.Unit));
			// The function access detail matches the initial selection at index 0.
			DetailsArea.Content = new GTUserRightsDetail();
			Types.SelectedIndex = 0;
		}

		private void OnPrjGroupTypeFocused(object sender, MouseButtonEventArgs e)
		{
			if (sender is not ContentControl cc)
				return;

			GTProjectGroup row = (GTProjectGroup)cc.DataContext;
			GTGroupType groupType = row.GroupType;

			if (groupType == GTGroupType.Unit)
				DetailsArea.Content = new GTProjectGroupDetails();
			else
				DetailsArea.Content = new GTUserRightsDetail();
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			Dispose(true);
		}

		private void ReloadLang(GTLangChangedMessage obj)
		{
			// The index is saved before Clear and restored after both entries are added back in
			// the same order, so it points at the same type; the detail control is not replaced.
			int si = Types.SelectedIndex;
			_types.Clear();
			_types.Add(new GTProjectGroup(GTLangUtil.GetTranslation("Access_Right_Function_Access"), 1,
				isAutoGroup: true, creator: null, GTGroupType.Project));
			_types.Add(new GTProjectGroup(GTLangUtil.GetTranslation("Access_Right_Project_Access"), 1,
				isAutoGroup: true, creator: null, GTGroupType.Unit));
			Types.SelectedIndex = si;
		}
	}
}
