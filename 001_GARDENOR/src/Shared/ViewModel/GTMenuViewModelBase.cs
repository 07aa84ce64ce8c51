/*
 * Menu base class: each subclass instance shows the same two static menu collections and has its
 * own selected page index.
 */
using System.Collections.ObjectModel;
using MahApps.Metro.Controls;

namespace Shared.ViewModel
{
    public abstract class GTMenuViewModelBase : GTBindableBaseNoValidation
    {
        /// <summary>
        /// Static, so items added through one view model appear in the menus of all of them.
        /// </summary>
        private static readonly ObservableCollection<GTMenuItem> AppMenu = new ObservableCollection<GTMenuItem>();

        private static readonly ObservableCollection<HamburgerMenuItem> AppOptionsMenu =
            new ObservableCollection<HamburgerMenuItem>();

        private int _selectedPage;

        protected GTMenuViewModelBase()
        {
        }

        public ObservableCollection<GTMenuItem> Menu => AppMenu;

        public ObservableCollection<HamburgerMenuItem> OptionsMenu => AppOptionsMenu;

        public int SelectedPage
        {
            get => _selectedPage;
            set
            {
                // Negative values are dropped, so -1, which a list uses for "nothing selected",
                // keeps the previous page and raises no change.
                if (value < 0)
                {
                    return;
                }

                SetProperty(ref _selectedPage, value);
            }
        }
    }
}
