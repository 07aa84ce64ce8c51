/*
 * Attached MaxLength property for combo boxes. Setting it, usually from XAML, waits until the box
 * has loaded. It then looks up the template's editable text box by its part name and copies the
 * value onto that box's MaxLength.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;

namespace GT_Material_Browser.UI {
    public class EditableComboBox {
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.RegisterAttached("MaxLength", typeof(int), typeof(EditableComboBox),
                new UIPropertyMetadata(OnMaxLenghtChanged));

        public static int GetMaxLength(DependencyObject obj) {
            return (int)obj.GetValue(MaxLengthProperty);
        }

        public static void SetMaxLength(DependencyObject obj, int value) {
            obj.SetValue(MaxLengthProperty, value);
        }

        private static void OnMaxLenghtChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            // Attaching the property to anything other than a ComboBox has no effect.
            if (!(obj is ComboBox))
                return;

            var cb = (ComboBox)obj;
            // The template parts exist only after loading, so the lookup runs in Loaded, with the
            // value captured from this change.
            cb.Loaded += (s, e) => {
                var tb = TreeHelper.FindChild<TextBox>(cb, "PART_EditableTextBox");
                // A template without the editable text box part, such as a non-editable box,
                // leaves the limit unset.
                if (tb == null)
                    return;
                tb.SetValue(TextBox.MaxLengthProperty, args.NewValue);
            };
        }
    }
}
