/*
 * Attached property IsFocused that lets a binding give focus to an element and learn when the
 * element gains or loses focus. Setting it the first time hooks GotFocus and LostFocus, which
 * write true or false back, and because it binds two-way by default those values reach the bound
 * source. An element that is not visible yet gets focus later, once it becomes visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GARDENOR.Shared.DApp.Creo.UI
{
    //See https://stackoverflow.com/questions/1356045/xaml-wpf-set-focus-on-textbox and https://stackoverflow.com/questions/24512279/setting-focus-for-textbox-inside-contentpresenter
    public class GTFocusExtension : DependencyObject
    {
        public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.RegisterAttached(
            "IsFocused", typeof(bool?), typeof(GTFocusExtension),
            new FrameworkPropertyMetadata(IsFocusedChanged) { BindsTwoWayByDefault = true });


        /// <summary>
        /// Both accessors throw ArgumentNullException for a null element.
        /// </summary>
        public static bool? GetIsFocused(DependencyObject element)
        {
            if (element == null) throw new ArgumentNullException("element");
            return (bool?)element.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject element, bool? value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(IsFocusedProperty, value);
        }

        /// <summary>
        /// Unsubscribes the first time the element is visible while IsFocused is true, so it
        /// focuses only once per subscription; a TextBox also has its caret moved after the last
        /// character.
        /// </summary>
        static void fe_IsVisibleChanged(object sender, 
            DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (FrameworkElement)sender;
            if (ctrl.IsVisible && (bool)((FrameworkElement)sender).GetValue(IsFocusedProperty))
            {
                ctrl.IsVisibleChanged -= fe_IsVisibleChanged;
                ctrl.Focus();
                if (sender is TextBox tBox)
                {
                    tBox.CaretIndex = tBox.Text.Length;
                }
                
            }
        }

        private static void FrameworkElement_GotFocus(object sender, RoutedEventArgs e)
        {
            var ctrl = (FrameworkElement)sender;
            ctrl.SetValue(IsFocusedProperty, true);
        }

        private static void FrameworkElement_LostFocus(object sender, RoutedEventArgs e)
        {
            var ctrl = (FrameworkElement)sender;
            ctrl.SetValue(IsFocusedProperty, false);
        }

        private static void IsFocusedChanged(DependencyObject d, 
            DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (FrameworkElement)d;

            // OldValue is null only on the first change, since the property's default is null, so
            // the focus handlers are attached once per element.
            if (e.OldValue == null)
            {
                ctrl.GotFocus += FrameworkElement_GotFocus;
                ctrl.LostFocus += FrameworkElement_LostFocus;
            }

            if (!ctrl.IsVisible)
                ctrl.IsVisibleChanged += fe_IsVisibleChanged;

            // Only a new value of true moves focus; setting false does not take focus away.
            if(Equals(e.NewValue,true))
                ctrl.Focus();
        }
    }
}
