/*
 * Concrete main window view model that fills the menus inherited from the base class. It adds one
 * navigation entry to the start page and two option entries that run commands to open help and the
 * support page. Menu texts and tooltips hold resource key names produced by nameof, not translated
 * text. The window title joins a fixed product name with the version of the assembly that contains
 * this class.
 */
using System;
using System.Diagnostics;
using GT_Material_Browser.ViewModel.Base;
using MahApps.Metro.Controls.Dialogs;

namespace RENNELIO.ViewModel
{
    /// <summary>
    ///     Beinhaltet alle Menu Items und deren Pages und ViewModels
    /// </summary>
    internal class GTMainViewModel : GTAbstractMainViewModel
    {
        /// <summary>
        ///     Konstruktur
        /// </summary>
        /// <param name="dialogCoordinator"></param>
        public GTMainViewModel(IDialogCoordinator dialogCoordinator)
          : base(dialogCoordinator)
        {
            // Init Menu
            Menu.Add(new GTMenuItem
                         {
                             Icon = new MahApps.Metro.IconPacks.PackIconMaterial { Kind = MahApps.Metro.IconPacks.PackIconMaterialKind.HomeOutline },
                             Text = nameof(Resources.Resources.Menu_Home),
                             Tooltip = nameof(Resources.Resources.Menu_Home_Tooltip),
                             NavigationDestination = new Uri("UI/GTStartPage.xaml", UriKind.RelativeOrAbsolute)
                         });

            // Init Options
            GTDelegateCommand cmdHelp = new GTDelegateCommand(OnOpenHelp);
            // Option entries run a command instead of navigating to a page.
            OptionsMenu.Add(new GTMenuItem
                                {
                                    Icon = new MahApps.Metro.IconPacks.PackIconMaterial { Kind = MahApps.Metro.IconPacks.PackIconMaterialKind.HelpCircle },
                                    Text = nameof(Resources.Resources.Menu_OpenHelp),
                                    Tooltip = nameof(Resources.Resources.Menu_OpenHelp_Tooltip),
                                    Command = cmdHelp
                                });

            GTDelegateCommand cmdSupport = new GTDelegateCommand(OnOpenSupport);
            // Same pattern as the help entry, with its own command.
            OptionsMenu.Add(new GTMenuItem
                                {
                                    Icon = new MahApps.Metro.IconPacks.PackIconMaterial { Kind = MahApps.Metro.IconPacks.PackIconMaterialKind.Lifebuoy },
                                    Text = nameof(Resources.Resources.Menu_OpenSupport),
                                    Tooltip = nameof(Resources.Resources.Menu_OpenSupport_Tooltip),
                                    Command = cmdSupport
                                });

            // Title of window
            WindowTitle = string.Format("{0} {1}", "GENIUS TOOLS Material Browser", typeof(GTMainViewModel).Assembly.GetName().Version);
        }

        /// <summary>
        /// Delegates to GTHelp; it is static because it uses no instance state.
        /// </summary>
        private static void OnOpenHelp()
        {
            GTHelp.StartHelp();
        }

        private static void OnOpenSupport()
        {
            // Passes the support web address to Process.Start, which hands it to the system to
            // open.
            Process.Start("https://www.vendor-support.example/de/services/technischer-support/themenuebersicht.html");
        }
    }
}
