// Stand-in for MahApps.Metro (not served here): the smaller controls of the views, each a WPF
// control of the same kind with the members that the views set.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    public class MetroTabItem : TabItem
    {
    }

    public class MetroTabControl : TabControl
    {
    }

    public class MetroAnimatedSingleRowTabControl : TabControl
    {
    }

    /// <summary>
    /// A button whose content shows its data; the views handle its Click.
    /// </summary>
    public class DropDownButton : Button
    {
    }

    /// <summary>
    /// A box to type a number in. Value is the number typed (null when the text is no number), held
    /// at most at Maximum; each change of it raises ValueChanged.
    /// </summary>
    public class NumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double?), typeof(NumericUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(NumericUpDown),
                new PropertyMetadata(double.MaxValue, (d, e) => d.CoerceValue(ValueProperty)));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(ValueChanged), RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double?>), typeof(NumericUpDown));

        public event RoutedPropertyChangedEventHandler<double?> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        public double? Value
        {
            get => (double?) GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Maximum
        {
            get => (double) GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            SetCurrentValue(ValueProperty, double.TryParse(Text, out var value) ? value : (double?) null);
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var maximum = ((NumericUpDown) d).Maximum;
            return value is double number && number > maximum ? maximum : value;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (NumericUpDown) d;
            var value = (double?) e.NewValue;
            // The text is rewritten only where it does not already show the value.
            if (value != (double.TryParse(box.Text, out var shown) ? shown : (double?) null))
                box.SetCurrentValue(TextProperty, value?.ToString() ?? string.Empty);
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<double?>((double?) e.OldValue, (double?) e.NewValue, ValueChangedEvent));
        }
    }

    /// <summary>
    /// A switch drawn as a check box. IsOn and the older name IsChecked are the same state; each
    /// change of it raises Toggled. The Header is shown as the content when no content is set.
    /// </summary>
    public class ToggleSwitch : CheckBox
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(ToggleSwitch), new PropertyMetadata(null, OnHeaderChanged));

        public static readonly DependencyProperty IsOnProperty =
            DependencyProperty.Register(nameof(IsOn), typeof(bool), typeof(ToggleSwitch),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOnChanged));

        public static readonly RoutedEvent ToggledEvent =
            EventManager.RegisterRoutedEvent(nameof(Toggled), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ToggleSwitch));

        public event RoutedEventHandler Toggled
        {
            add => AddHandler(ToggledEvent, value);
            remove => RemoveHandler(ToggledEvent, value);
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public bool IsOn
        {
            get => (bool) GetValue(IsOnProperty);
            set => SetValue(IsOnProperty, value);
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            SetCurrentValue(IsOnProperty, true);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            SetCurrentValue(IsOnProperty, false);
        }

        private static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var toggleSwitch = (ToggleSwitch) d;
            if (toggleSwitch.Content == null || toggleSwitch.Content == e.OldValue)
                toggleSwitch.Content = e.NewValue;
        }

        private static void OnIsOnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var toggleSwitch = (ToggleSwitch) d;
            toggleSwitch.SetCurrentValue(IsCheckedProperty, (bool) e.NewValue);
            toggleSwitch.RaiseEvent(new RoutedEventArgs(ToggledEvent));
        }
    }

    /// <summary>
    /// A colour chooser drawn as a list of the named colours. Choosing one sets SelectedColor and
    /// raises SelectedColorChanged.
    /// </summary>
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register(nameof(SelectedColor), typeof(Color?), typeof(ColorPicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(SelectedColorChanged), RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorPicker));

        public ColorPicker()
        {
            ItemsSource = typeof(Colors).GetProperties().Select(p => (Color) p.GetValue(null)).Distinct().ToList();
        }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add => AddHandler(SelectedColorChangedEvent, value);
            remove => RemoveHandler(SelectedColorChangedEvent, value);
        }

        public Color? SelectedColor
        {
            get => (Color?) GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem is Color color)
                SetCurrentValue(SelectedColorProperty, color);
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker) d;
            picker.SetCurrentValue(SelectedItemProperty, e.NewValue);
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>((Color?) e.OldValue, (Color?) e.NewValue, SelectedColorChangedEvent));
        }
    }
}
