// Stand-in for GongSolutions.WPF.DragDrop (not served here): the attached properties IsDragSource,
// IsDropTarget and DropHandler of an items control (XAML namespace urn:gong-wpf-dragdrop). A drag
// source starts WPF's drag of the item pressed on once the mouse has moved past the system's drag
// distance. A drop target hands WPF's DragEnter and DragOver events to its handler's DragOver, and
// gives WPF the Effects the handler chose; the Drop event goes to the handler's Drop. The drop info
// holds the dragged item (Data), the collection view of the items it was dragged from
// (DragInfo.SourceCollection), the item under the mouse (TargetItem) and the index a drop there
// inserts at (InsertIndex: before that item, or after it on its lower half; past the last item
// elsewhere). The adorner kind the handler asks for is kept, not drawn.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, IsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, IsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        private const string Format = "GongSolutions.Wpf.DragDrop";

        /// <summary>The item pressed on in a drag source, until the drag starts or the button is up.</summary>
        private static DragInfo _pressed;

        public static bool GetIsDragSource(UIElement element) => (bool)element.GetValue(IsDragSourceProperty);

        public static void SetIsDragSource(UIElement element, bool value) => element.SetValue(IsDragSourceProperty, value);

        public static bool GetIsDropTarget(UIElement element) => (bool)element.GetValue(IsDropTargetProperty);

        public static void SetIsDropTarget(UIElement element, bool value) => element.SetValue(IsDropTargetProperty, value);

        public static IDropTarget GetDropHandler(UIElement element) => (IDropTarget)element.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement element, IDropTarget value) => element.SetValue(DropHandlerProperty, value);

        /// <summary>
        /// The nearest item container at or above the element, below the control itself; null on
        /// the control's own parts (empty space, scroll bars).
        /// </summary>
        internal static DependencyObject Container(DependencyObject control, DependencyObject element)
        {
            for (var d = element; d != null && d != control; d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d))
            {
                if (!(d is GroupItem) && ItemsControl.ItemsControlFromItemContainer(d) != null)
                    return d;
            }

            return null;
        }

        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= Pressed;
            element.PreviewMouseMove -= Moved;
            if (!(bool)e.NewValue) return;
            element.PreviewMouseLeftButtonDown += Pressed;
            element.PreviewMouseMove += Moved;
        }

        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = (bool)e.NewValue;
            element.PreviewDragEnter -= DraggedOver;
            element.PreviewDragOver -= DraggedOver;
            element.PreviewDrop -= Dropped;
            if (!(bool)e.NewValue) return;
            element.PreviewDragEnter += DraggedOver;
            element.PreviewDragOver += DraggedOver;
            element.PreviewDrop += Dropped;
        }

        private static void Pressed(object sender, MouseButtonEventArgs e)
        {
            var container = Container((DependencyObject)sender, e.OriginalSource as DependencyObject);
            _pressed = container == null ? null : new DragInfo(container, e.GetPosition((IInputElement)sender));
        }

        private static void Moved(object sender, MouseEventArgs e)
        {
            var pressed = _pressed;
            if (pressed == null) return;
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _pressed = null;
                return;
            }

            var moved = e.GetPosition((IInputElement)sender) - pressed.Start;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance) return;
            _pressed = null;
            System.Windows.DragDrop.DoDragDrop((DependencyObject)sender, new DataObject(Format, pressed), DragDropEffects.Copy | DragDropEffects.Move);
        }

        private static void DraggedOver(object sender, DragEventArgs e)
        {
            var handler = GetDropHandler((UIElement)sender);
            e.Effects = DragDropEffects.None;
            if (handler != null && e.Data.GetData(Format) is DragInfo drag)
            {
                var dropInfo = new DropInfo((UIElement)sender, e, drag);
                handler.DragOver(dropInfo);
                e.Effects = dropInfo.Effects;
            }

            e.Handled = true;
        }

        private static void Dropped(object sender, DragEventArgs e)
        {
            var handler = GetDropHandler((UIElement)sender);
            if (handler != null && e.Data.GetData(Format) is DragInfo drag)
                handler.Drop(new DropInfo((UIElement)sender, e, drag));
            e.Handled = true;
        }
    }

    /// <summary>The item a drag started on and the items it came from.</summary>
    internal sealed class DragInfo : IDragInfo
    {
        public DragInfo(DependencyObject container, Point start)
        {
            var items = ItemsControl.ItemsControlFromItemContainer(container);
            Data = items.ItemContainerGenerator.ItemFromContainer(container);
            SourceCollection = CollectionViewSource.GetDefaultView(items.ItemsSource);
            Start = start;
        }

        public object Data { get; }

        public IEnumerable SourceCollection { get; }

        public Point Start { get; }
    }

    internal sealed class DropInfo : IDropInfo
    {
        public DropInfo(UIElement target, DragEventArgs e, DragInfo drag)
        {
            DragInfo = drag;
            Data = drag.Data;
            var container = DragDrop.Container(target, e.OriginalSource as DependencyObject);
            if (container == null)
            {
                InsertIndex = (target as ItemsControl)?.Items.Count ?? 0;
                return;
            }

            var items = ItemsControl.ItemsControlFromItemContainer(container);
            TargetItem = items.ItemContainerGenerator.ItemFromContainer(container);
            var lowerHalf = e.GetPosition((IInputElement)container).Y > ((FrameworkElement)container).ActualHeight / 2;
            InsertIndex = items.Items.IndexOf(TargetItem) + (lowerHalf ? 1 : 0);
        }

        public object Data { get; }

        public IDragInfo DragInfo { get; }

        public Type DropTargetAdorner { get; set; }

        public DragDropEffects Effects { get; set; }

        public int InsertIndex { get; }

        public object TargetItem { get; }
    }
}
