// Stand-in for MahApps.Metro (not served here): MetroWindow and the items of its frame. The window
// is a WPF Window whose default template (Themes/Generic.xaml) lays out the window commands above
// the content and the flyouts over it.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MahApps.Metro.Controls.Dialogs;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty FlyoutsProperty =
            DependencyProperty.Register(nameof(Flyouts), typeof(FlyoutsControl), typeof(MetroWindow));

        public static readonly DependencyProperty LeftWindowCommandsProperty =
            DependencyProperty.Register(nameof(LeftWindowCommands), typeof(WindowCommands), typeof(MetroWindow));

        public static readonly DependencyProperty MetroDialogOptionsProperty =
            DependencyProperty.Register(nameof(MetroDialogOptions), typeof(MetroDialogSettings), typeof(MetroWindow));

        public static readonly DependencyProperty RightWindowCommandsProperty =
            DependencyProperty.Register(nameof(RightWindowCommands), typeof(WindowCommands), typeof(MetroWindow));

        static MetroWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(typeof(MetroWindow)));
        }

        public MetroWindow()
        {
            MetroDialogOptions = new MetroDialogSettings();
        }

        public FlyoutsControl Flyouts
        {
            get => (FlyoutsControl) GetValue(FlyoutsProperty);
            set => SetValue(FlyoutsProperty, value);
        }

        public WindowCommands LeftWindowCommands
        {
            get => (WindowCommands) GetValue(LeftWindowCommandsProperty);
            set => SetValue(LeftWindowCommandsProperty, value);
        }

        public MetroDialogSettings MetroDialogOptions
        {
            get => (MetroDialogSettings) GetValue(MetroDialogOptionsProperty);
            set => SetValue(MetroDialogOptionsProperty, value);
        }

        public WindowCommands RightWindowCommands
        {
            get => (WindowCommands) GetValue(RightWindowCommandsProperty);
            set => SetValue(RightWindowCommandsProperty, value);
        }

        /// <summary>
        /// A click outside an open flyout that is not pinned closes it.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            if (Flyouts == null)
                return;
            foreach (var flyout in Flyouts.Items.OfType<Flyout>().Where(f => f.IsOpen && !f.IsPinned))
            {
                if (!(e.OriginalSource is DependencyObject source) || !IsInside(flyout, source))
                    flyout.IsOpen = false;
            }
        }

        private static bool IsInside(DependencyObject parent, DependencyObject element)
        {
            for (var current = element; current != null;
                 current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current))
            {
                if (current == parent)
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// The buttons and presenters beside the window title, in a row.
    /// </summary>
    public class WindowCommands : ItemsControl
    {
        static WindowCommands()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowCommands), new FrameworkPropertyMetadata(typeof(WindowCommands)));
        }
    }

    /// <summary>
    /// Holds the flyouts of a window, laid over each other.
    /// </summary>
    public class FlyoutsControl : ItemsControl
    {
        static FlyoutsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlyoutsControl), new FrameworkPropertyMetadata(typeof(FlyoutsControl)));
        }
    }

    public enum Position
    {
        Top,
        Right
    }

    /// <summary>
    /// A panel at one edge of the window, shown while IsOpen. Closing raises ClosingFinished.
    /// </summary>
    public class Flyout : ContentControl
    {
        public static readonly RoutedEvent ClosingFinishedEvent =
            EventManager.RegisterRoutedEvent(nameof(ClosingFinished), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Flyout));

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Flyout),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        public static readonly DependencyProperty IsPinnedProperty =
            DependencyProperty.Register(nameof(IsPinned), typeof(bool), typeof(Flyout), new PropertyMetadata(true));

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register(nameof(Position), typeof(Position), typeof(Flyout), new PropertyMetadata(Position.Top));

        static Flyout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Flyout), new FrameworkPropertyMetadata(typeof(Flyout)));
        }

        public event RoutedEventHandler ClosingFinished
        {
            add => AddHandler(ClosingFinishedEvent, value);
            remove => RemoveHandler(ClosingFinishedEvent, value);
        }

        public bool IsOpen
        {
            get => (bool) GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public bool IsPinned
        {
            get => (bool) GetValue(IsPinnedProperty);
            set => SetValue(IsPinnedProperty, value);
        }

        public Position Position
        {
            get => (Position) GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool) e.NewValue)
                ((Flyout) d).RaiseEvent(new RoutedEventArgs(ClosingFinishedEvent));
        }
    }
}
