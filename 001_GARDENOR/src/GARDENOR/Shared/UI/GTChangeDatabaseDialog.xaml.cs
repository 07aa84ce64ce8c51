using Shared.ViewModel;

namespace GARDENOR.Shared.UI
{
    /// <summary>
    ///     Interaction logic for GTChangeDatabaseDialog.xaml: lists the databases its model found.
    /// </summary>
    public partial class GTChangeDatabaseDialog
    {
        public GTChangeDatabaseDialog()
        {
            InitializeComponent();
            Databases.ItemsSource = ((GTChangeDatabaseDialogModelView)DataContext).Dbs;
        }
    }
}
