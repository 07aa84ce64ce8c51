/*
 * A thin Canvas used as a selection marker: toggling IsSelected swaps its Background between two
 * brushes and pins its width to one of two values. The four appearance properties only store
 * settings. OnPropertyChanged reads them, and only when IsSelected itself changes. All five are
 * dependency properties, so they can be bound or styled, and the static constructor lets a theme
 * style keyed on this type apply.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GARDENOR.Shared.UI
{
    public class GTMarker : Canvas
    {
        /// <summary>
        /// Brush used while unselected. Both brushes default to black, so without styling the two
        /// states differ only in width.
        /// </summary>
        public static readonly DependencyProperty UnselectedBackgroundProperty = DependencyProperty.Register(
            nameof(UnselectedBackground), typeof(Brush), typeof(GTMarker),
            new FrameworkPropertyMetadata(Brushes.Black,
                FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.Inherits |
                FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

        public static readonly DependencyProperty SelectedBackgroundProperty = DependencyProperty.Register(
            nameof(SelectedBackground), typeof(Brush), typeof(GTMarker),
            new FrameworkPropertyMetadata(Brushes.Black,
                FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.Inherits |
                FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

        /// <summary>
        /// WPF reports a change only when the effective value differs. Setting false on a fresh
        /// marker therefore applies nothing, and the Canvas keeps its own Background and width
        /// until the first real toggle.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected), typeof(bool), typeof(GTMarker),
            new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.Inherits |
                FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

        /// <summary>
        /// While selected, this value is written to both MinWidth and MaxWidth, so layout can
        /// neither stretch nor shrink the marker. The default of 6.0 pins it at exactly 6 units,
        /// against 1.5 when unselected.
        /// </summary>
        public static readonly DependencyProperty SelectedWidthProperty = DependencyProperty.Register(
            nameof(SelectedWidth), typeof(double), typeof(GTMarker),
            new FrameworkPropertyMetadata(6.0,
                FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.Inherits |
                FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

        public static readonly DependencyProperty UnselectedWidthProperty = DependencyProperty.Register(
            nameof(UnselectedWidth), typeof(double), typeof(GTMarker),
            new FrameworkPropertyMetadata(1.5,
                FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.Inherits |
                FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

        /// <summary>
        /// Sets the default style key to GTMarker, so WPF looks for a theme style that targets this
        /// type.
        /// </summary>
        static GTMarker()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GTMarker),
                new FrameworkPropertyMetadata(typeof(GTMarker)));
        }

        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public Brush SelectedBackground
        {
            // A null brush reads back as black, so a state switch never sets Background to null.
            get => (Brush)GetValue(SelectedBackgroundProperty) ?? Brushes.Black;
            set => SetValue(SelectedBackgroundProperty, value);
        }

        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public double SelectedWidth
        {
            get => (double)GetValue(SelectedWidthProperty);
            set => SetValue(SelectedWidthProperty, value);
        }

        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public Brush UnselectedBackground
        {
            get => (Brush)GetValue(UnselectedBackgroundProperty) ?? Brushes.Black;
            set => SetValue(UnselectedBackgroundProperty, value);
        }

        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public double UnselectedWidth
        {
            get => (double)GetValue(UnselectedWidthProperty);
            set => SetValue(UnselectedWidthProperty, value);
        }

        /// <summary>
        /// Changing a brush or width while the marker is already in that state updates nothing
        /// until IsSelected toggles again. The base call runs first so the usual metadata handling,
        /// including render invalidation, still happens.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property != IsSelectedProperty)
            {
                return;
            }

            if (IsSelected)
            {
                Background = SelectedBackground;
                MinWidth = SelectedWidth;
                MaxWidth = SelectedWidth;
            }
            else
            {
                Background = UnselectedBackground;
                MinWidth = UnselectedWidth;
                MaxWidth = UnselectedWidth;
            }
        }
    }
}
