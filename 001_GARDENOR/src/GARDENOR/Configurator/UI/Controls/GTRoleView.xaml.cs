using GalaSoft.MvvmLight.Messaging;
using GARDENOR.ViewModel;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls
{
    /// <summary>
    /// Interaction logic for GTRoleView.xaml
    /// </summary>
    public partial class GTRoleView
    {
        public GTRoleView()
        {
            InitializeComponent();

            //Set the help context for this form
            Messenger.Default.Send(new GTHelpBrowseMessage("res_roles.html"));

            // Loads roles only when the DataContext is a GTAuthorizationGroupViewModel.
            if (DataContext is GTAuthorizationGroupViewModel model) model.FetchData();
        }
    }
}
