/*
 * Opens the free-style project admin view: once the XAML builds its controls, a DataContext of the
 * project view model type loads the given id, then the help browser is pointed at proj_apps.html.
 */
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.UI.Generics;
using GARDENOR.ViewModel;
using Shared.Messages;

namespace GARDENOR.Shared.DApp.FreeStyle.UI
{
    /// <summary>
    ///     Interaction logic for GTFreeStyleProjectAdminUi.xaml
    /// </summary>
    public partial class GTFreeStyleProjectAdminUi
    {
        public GTFreeStyleProjectAdminUi(long id)
        {
            InitializeComponent();
            (DataContext as GTFreeStyleProjectViewModel)?.FetchData(id);
            Messenger.Default.Send(new GTHelpBrowseMessage("proj_apps.html"));
        }
    }
}
