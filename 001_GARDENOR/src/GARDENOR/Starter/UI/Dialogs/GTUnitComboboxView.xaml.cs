/*
 * View for one unit combo box: it binds the given model, indents by marginLeft, and runs Fetch, so
 * the items and selection are ready when the constructor returns. It collapses when there are no
 * items, or when the only item has children, so that the next level stands in for it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Shared.DB.DTO;

namespace GARDENOR.Starter.UI.Dialogs
{
    public partial class GTUnitComboboxView
    {
        public GTUnitComboboxView(GTComboboxUnitsViewModel model, int marginLeft)
        {
            InitializeComponent();
            DataContext = model;
            Margin = new Thickness(marginLeft, 0, 0, 20);
            model.Fetch();

            switch (model.Items.Count)
            {
                case 0:
                    Visibility = Visibility.Collapsed;
                    break;
                case 1:
                    // A single item that has children is hidden; a leaf stays visible.
                    Visibility = model.CurrentItem.Unit.GetChildren(model.Items[0].IntId).Any() ? Visibility.Collapsed : Visibility.Visible;
                    break;
                default:
                    Visibility = Visibility.Visible;
                    break;
            }
        }
    }
}
