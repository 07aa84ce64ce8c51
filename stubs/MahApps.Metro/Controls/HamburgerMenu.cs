// Stand-in for MahApps.Metro (not served here): HamburgerMenu and its items. The default template
// (Themes/Generic.xaml) lists the items and the options items in two list boxes beside the
// content; a click on an entry selects it and raises ItemInvoked.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MahApps.Metro.Controls
{
    public delegate void HamburgerMenuItemInvokedRoutedEventHandler(object sender, HamburgerMenuItemInvokedEventArgs args);

    public class HamburgerMenuItemInvokedEventArgs : RoutedEventArgs
    {
        public HamburgerMenuItemInvokedEventArgs(RoutedEvent routedEvent, object invokedItem, bool isItemOptions)
            : base(routedEvent)
        {
            InvokedItem = invokedItem;
            IsItemOptions = isItemOptions;
        }

        public object InvokedItem { get; }

        public bool IsItemOptions { get; }

        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((HamburgerMenuItemInvokedRoutedEventHandler) genericHandler)(genericTarget, this);
        }
    }

    public class HamburgerMenu : ContentControl
    {
        public static readonly RoutedEvent ItemInvokedEvent =
            EventManager.RegisterRoutedEvent(nameof(ItemInvoked), RoutingStrategy.Direct,
                typeof(HamburgerMenuItemInvokedRoutedEventHandler), typeof(HamburgerMenu));

        public static readonly DependencyProperty IsPaneOpenProperty =
            DependencyProperty.Register(nameof(IsPaneOpen), typeof(bool), typeof(HamburgerMenu),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(HamburgerMenu));

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register(nameof(ItemTemplate), typeof(DataTemplate), typeof(HamburgerMenu));

        public static readonly DependencyProperty OptionsItemsSourceProperty =
            DependencyProperty.Register(nameof(OptionsItemsSource), typeof(IEnumerable), typeof(HamburgerMenu));

        public static readonly DependencyProperty OptionsItemTemplateProperty =
            DependencyProperty.Register(nameof(OptionsItemTemplate), typeof(DataTemplate), typeof(HamburgerMenu));

        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(HamburgerMenu),
                new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(HamburgerMenu),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectedOptionsIndexProperty =
            DependencyProperty.Register(nameof(SelectedOptionsIndex), typeof(int), typeof(HamburgerMenu),
                new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectedOptionsItemProperty =
            DependencyProperty.Register(nameof(SelectedOptionsItem), typeof(object), typeof(HamburgerMenu),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static HamburgerMenu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HamburgerMenu), new FrameworkPropertyMetadata(typeof(HamburgerMenu)));
        }

        public event HamburgerMenuItemInvokedRoutedEventHandler ItemInvoked
        {
            add => AddHandler(ItemInvokedEvent, value);
            remove => RemoveHandler(ItemInvokedEvent, value);
        }

        public bool IsPaneOpen
        {
            get => (bool) GetValue(IsPaneOpenProperty);
            set => SetValue(IsPaneOpenProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate) GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public IEnumerable OptionsItemsSource
        {
            get => (IEnumerable) GetValue(OptionsItemsSourceProperty);
            set => SetValue(OptionsItemsSourceProperty, value);
        }

        public DataTemplate OptionsItemTemplate
        {
            get => (DataTemplate) GetValue(OptionsItemTemplateProperty);
            set => SetValue(OptionsItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int) GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public int SelectedOptionsIndex
        {
            get => (int) GetValue(SelectedOptionsIndexProperty);
            set => SetValue(SelectedOptionsIndexProperty, value);
        }

        public object SelectedOptionsItem
        {
            get => GetValue(SelectedOptionsItemProperty);
            set => SetValue(SelectedOptionsItemProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            HookList("PART_ButtonsListView", false);
            HookList("PART_OptionsListView", true);
        }

        /// <summary>
        /// A click that no control inside the entry handled invokes the clicked entry.
        /// </summary>
        private void HookList(string partName, bool isOptions)
        {
            if (!(GetTemplateChild(partName) is ListBox list))
                return;
            list.MouseLeftButtonUp += (sender, e) =>
            {
                if (!(ItemsControl.ContainerFromElement(list, (DependencyObject) e.OriginalSource) is ListBoxItem container))
                    return;
                var item = list.ItemContainerGenerator.ItemFromContainer(container);
                RaiseEvent(new HamburgerMenuItemInvokedEventArgs(ItemInvokedEvent, item, isOptions));
            };
        }
    }

    /// <summary>
    /// A menu entry; its values are dependency properties so the templates can bind to them.
    /// </summary>
    public class HamburgerMenuItem : Freezable
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(HamburgerMenuItem));

        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register(nameof(IsEnabled), typeof(bool), typeof(HamburgerMenuItem), new PropertyMetadata(true));

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(HamburgerMenuItem));

        public static readonly DependencyProperty TagProperty =
            DependencyProperty.Register(nameof(Tag), typeof(object), typeof(HamburgerMenuItem));

        public static readonly DependencyProperty ToolTipProperty =
            DependencyProperty.Register(nameof(ToolTip), typeof(object), typeof(HamburgerMenuItem));

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public bool IsEnabled
        {
            get => (bool) GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public string Label
        {
            get => (string) GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public object Tag
        {
            get => GetValue(TagProperty);
            set => SetValue(TagProperty, value);
        }

        public object ToolTip
        {
            get => GetValue(ToolTipProperty);
            set => SetValue(ToolTipProperty, value);
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable) System.Activator.CreateInstance(GetType());
        }
    }

    public class HamburgerMenuIconItem : HamburgerMenuItem
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(object), typeof(HamburgerMenuIconItem));

        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }

    public class HamburgerMenuGlyphItem : HamburgerMenuItem
    {
        public static readonly DependencyProperty GlyphProperty =
            DependencyProperty.Register(nameof(Glyph), typeof(string), typeof(HamburgerMenuGlyphItem));

        public string Glyph
        {
            get => (string) GetValue(GlyphProperty);
            set => SetValue(GlyphProperty, value);
        }
    }
}
