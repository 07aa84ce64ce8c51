/*
 * Builds the navigation menu and window title for the Creo configuration analyzer window, and
 * finds the menu entry for a navigation target. The constructor queues UI-thread work that sets
 * the title and adds four entries to a static list shared by every instance. Each entry pairs an
 * icon, a translated label and a relative XAML page URI. Menu and OptionsMenu expose the static
 * lists, and GetItem and GetOptionsItem search them by URI, so lookups find entries only after the
 * queued work has run.
 */
using GalaSoft.MvvmLight.Threading;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.IconPacks;
using NLog;
using Shared.i18n;
using Shared.Util;
using Shared.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace GARDENOR.ViewModel
{
    public class GTAnalyzeCreoMainViewModel
    {
        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region ---------- Properties ----------

        /// <summary>
        /// Static, so all instances share these lists. Each constructor run appends its four items
        /// again.
        /// </summary>
        private static readonly ObservableCollection<GTMenuItem> AppMenu = new ObservableCollection<GTMenuItem>();
        private static readonly ObservableCollection<GTMenuItem> AppOptionsMenu = new ObservableCollection<GTMenuItem>();

        public ObservableCollection<GTMenuItem> Menu => AppMenu;
        public ObservableCollection<GTMenuItem> OptionsMenu => AppOptionsMenu;

        public string WindowTitle { get; protected set; }
        #endregion

        public GTAnalyzeCreoMainViewModel(IDialogCoordinator dialogCoordinator)
        {
            // CheckBeginInvokeOnUI runs the lambda at once when called on the UI thread and
            // otherwise posts it to the dispatcher. Off that thread, the menu and WindowTitle are
            // still empty when the constructor returns. It also needs DispatcherHelper.Initialize
            // to have been called first.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var treeMenu = new GTMenuItem
                {
                    Icon = new PackIconFontAwesome { Kind = PackIconFontAwesomeKind.InfoSolid },
                    Label =  GTLangUtil.GetTranslation("Project_Information"),
                    NavigationDestination = new Uri("Shared/DApp/Creo/Definitions/ConfigValidation/UI/GTProjectInformation.xaml", UriKind.RelativeOrAbsolute)
                };
                // The order of these Add calls sets the menu order: project information, project
                // comparison, option duplication, then environment variables.
                AppMenu.Add(treeMenu);
                AppMenu.Add(new GTMenuItem
                {
                    Icon = new PackIconMaterial { Kind = PackIconMaterialKind.ContentDuplicate },
                    Label = GTLangUtil.GetTranslation("Compare_Projects"),
                    NavigationDestination = new Uri("Shared/DApp/Creo/Definitions/ConfigValidation/UI/GTProjectCompare.xaml", UriKind.RelativeOrAbsolute)
                });
                AppMenu.Add(new GTMenuItem
                {
                    Icon = new PackIconMaterial { Kind = PackIconMaterialKind.File },
                    Label = GTLangUtil.GetTranslation("Duplicate_Options"),
                    NavigationDestination = new Uri("Shared/DApp/Creo/Definitions/ConfigValidation/UI/GTConfigDuplication.xaml", UriKind.RelativeOrAbsolute)
                });
                AppMenu.Add(new GTMenuItem
                {
                    Icon = new PackIconOcticons { Kind = PackIconOcticonsKind.Globe },
                    Label = GTLangUtil.GetTranslation("Creo_Info_All_Env_Variables"),
                    NavigationDestination = new Uri("Shared/DApp/Creo/Definitions/ConfigValidation/UI/GTEnvSettingsAnalyze.xaml", UriKind.RelativeOrAbsolute)
                });

                WindowTitle = GTAppUtil.GetAppSystemCapitalized() + " GENIUS TOOLS Starter App Config Analyzer";
            });
        }
        /// <summary>
        /// Returns the first menu entry whose NavigationDestination equals the given object, or
        /// null when uri is null or nothing matches. If the list holds the same page more than
        /// once, the earliest entry wins.
        /// </summary>
        public object GetItem(object uri) 
            => uri == null ? null : AppMenu.FirstOrDefault(m => m.NavigationDestination.Equals(uri));

        /// <summary>
        /// Same lookup and null rules, run against the options list.
        /// </summary>
        public object GetOptionsItem(object uri)
            => uri == null ? null : AppOptionsMenu.FirstOrDefault(m => m.NavigationDestination.Equals(uri));
    }
}
