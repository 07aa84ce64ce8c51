/*
 * Chooses DropDownTemplate for items rendered inside a ComboBoxItem, which is how the open
 * dropdown list hosts them, and SelectedTemplate otherwise, such as in the selection box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Shared.Ui
{
    /// <summary>
    /// ComboBoxItemTemplateSelector that chooses the template based on whether the dropdown is opened
    /// </summary>
    public class GTComboBoxItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DropDownTemplate { get; set; }
        public DataTemplate SelectedTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var parent = GetVisualParent<ComboBoxItem>(container);
            return parent != null ? DropDownTemplate : SelectedTemplate;
        }

        /// <summary>
        /// Walks up the visual tree from the object itself until it finds a T or runs out of
        /// parents; an object that is no DependencyObject gives null at once.
        /// </summary>
        private static T GetVisualParent<T>(object childObject) where T : Visual
        {
            DependencyObject child = childObject as DependencyObject;

            while (child != null && !(child is T))
            {
                child = VisualTreeHelper.GetParent(child);
            }

            return child as T;
        }
    }

}
