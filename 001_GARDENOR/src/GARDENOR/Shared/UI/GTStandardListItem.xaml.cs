/*
 * A list entry control whose look comes from a default style keyed to its own type. Every value it
 * shows, from name and description to icon size, marker brushes and visibility flags, is a
 * dependency property, so templates and bindings can reach it. The only logic reacts to
 * ImageSource: each change runs the value through GTUriToCachedImageConverter. Depending on
 * whether a BitmapImage comes back, it stores that bitmap in Image and swaps the custom and
 * standard icon visibilities. Image and both icon visibilities have private CLR setters, so
 * through the wrappers outside code steers the icon only by setting ImageSource.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Shared.Converter;

namespace GARDENOR.Shared.UI
{
   /// <summary>
   /// Eintrag in einer erweiterten Liste.
   /// </summary>
   public class GTStandardListItem : ContentControl
   {
      #region Fields

      /// <summary>
      /// Every registration here uses the same options: AffectsRender makes a change re-render the
      /// control, and Inherits marks the value for property value inheritance down the element
      /// tree.
      /// </summary>
      public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register("DisplayName", typeof(string), typeof(GTStandardListItem),
         new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

      /// <summary>
      /// Typed object, so any value is accepted here; whether it becomes an icon is decided only
      /// when OnPropertyChanged converts it.
      /// </summary>
      public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(object), typeof(GTStandardListItem),
         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

      public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(GTStandardListItem),
         new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

      public static readonly DependencyProperty TestImageProperty = DependencyProperty.Register("TestImage", typeof(Visibility), typeof(GTStandardListItem),
         new FrameworkPropertyMetadata(Visibility.Visible, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

      public static readonly DependencyProperty SelectedMarkerBackgroundProperty = DependencyProperty.Register("SelectedMarkerBackground", typeof(Brush), typeof(GTStandardListItem),
         new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

      public static readonly DependencyProperty UnselectedMarkerBackgroundProperty = DependencyProperty.Register("UnselectedMarkerBackground", typeof(Brush), typeof(GTStandardListItem),
         new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

      /// <summary>
      /// Registered for BitmapImage, while the CLR wrapper is typed object, which lets
      /// OnPropertyChanged store either the converted bitmap or DependencyProperty.UnsetValue
      /// through the same setter.
      /// </summary>
      public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(BitmapImage), typeof(GTStandardListItem),
         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

      public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register("IconWidth", typeof(double), typeof(GTStandardListItem),
         new FrameworkPropertyMetadata(22.5, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

      public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register("IconHeight", typeof(double), typeof(GTStandardListItem),
         new FrameworkPropertyMetadata(22.5, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

      /// <summary>
      /// Defaults pair with CustomIconVisibility below: standard icon visible, custom icon
      /// collapsed, the state the item keeps until an ImageSource converts to a bitmap.
      /// </summary>
      public static readonly DependencyProperty StandardIconVisibilityProperty = DependencyProperty.Register("StandardIconVisibility", typeof(Visibility), typeof(GTStandardListItem),
         new FrameworkPropertyMetadata(Visibility.Visible, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

      public static readonly DependencyProperty CustomIconVisibilityProperty = DependencyProperty.Register("CustomIconVisibility", typeof(Visibility), typeof(GTStandardListItem),
         new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

      public static readonly DependencyProperty DescriptionVisibilityProperty = DependencyProperty.Register("DescriptionVisibility", typeof(Visibility), typeof(GTStandardListItem),
         new FrameworkPropertyMetadata(Visibility.Visible, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

      public static readonly DependencyProperty TitleDecorationProperty = DependencyProperty.Register("TitleDecoration", typeof(TextDecorationCollection), typeof(GTStandardListItem),
         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

      #endregion

      #region Constructors and Destructor

      /// <summary>
      /// Statischer Konstruktor, der die Property Overrides vornimmt.
      /// </summary>
      static GTStandardListItem()
      {
         // Points the default style key at this type, so WPF looks for a style targeting
         // GTStandardListItem instead of using the ContentControl style.
         DefaultStyleKeyProperty.OverrideMetadata(typeof(GTStandardListItem), new FrameworkPropertyMetadata(typeof(GTStandardListItem)));
      }

      #endregion

      #region Properties

      /// <summary>
      /// Indikator für Image-Modus
      /// </summary>
      [Bindable(true)]
      public Visibility CustomIconVisibility
      {
         // Set privately by OnPropertyChanged, always to the opposite of StandardIconVisibility.
         get => (Visibility)GetValue(CustomIconVisibilityProperty);
         private set => SetValue(CustomIconVisibilityProperty, value);
      }

      /// <summary>
      /// Der Beschreibungstext des Listeneintrages.
      /// </summary>
      [Bindable(true)]
      public string Description
      {
         get => (string)GetValue(DescriptionProperty);
         set => SetValue(DescriptionProperty, value);
      }

      /// <summary>
      /// Der Sichtbarkeitsstatus der Beschreibung.
      /// </summary>
      [Bindable(true)]
      public Visibility DescriptionVisibility
      {
         get => (Visibility)GetValue(DescriptionVisibilityProperty);
         set => SetValue(DescriptionVisibilityProperty, value);
      }

      /// <summary>
      /// Der Anzeigename des Listeneintrages.
      /// </summary>
      [Bindable(true)]
      public string DisplayName
      {
         get => (string)GetValue(DisplayNameProperty);
         set => SetValue(DisplayNameProperty, value);
      }

      /// <summary>
      /// Die Höhe des Iconcontainers.
      /// </summary>
      [Bindable(true)]
      public double IconHeight
      {
         get => (double)GetValue(IconHeightProperty);
         set => SetValue(IconHeightProperty, value);
      }

      /// <summary>
      /// Die Breite des Iconcontainers.
      /// </summary>
      [Bindable(true)]
      public double IconWidth
      {
         get => (double)GetValue(IconWidthProperty);
         set => SetValue(IconWidthProperty, value);
      }

      /// <summary>
      /// Das Image.
      /// </summary>
      [Bindable(true)]
      public object Image
      {
         // Holds the converted BitmapImage after a successful ImageSource change, otherwise
         // DependencyProperty.UnsetValue.
         get => GetValue(ImageProperty);
         private set => SetValue(ImageProperty, value);
      }

      /// <summary>
      /// Die ImageSource.
      /// </summary>
      [Bindable(true)]
      public object ImageSource
      {
         get => GetValue(ImageSourceProperty);
         set => SetValue(ImageSourceProperty, value);
      }

      /// <summary>
      /// Der Hintergrund des Listeneintrages wenn er selektiert ist.
      /// </summary>
      [Bindable(true)]
      public Brush SelectedMarkerBackground
      {
         // Falls back to Black only when the stored value is null, because the registered default
         // is Transparent; XAML bindings read the dependency property directly and bypass this
         // getter.
         get => (Brush)GetValue(SelectedMarkerBackgroundProperty) ?? Brushes.Black;
         set => SetValue(SelectedMarkerBackgroundProperty, value);
      }

      /// <summary>
      /// Status des Standard-Icon-Modus
      /// </summary>
      [Bindable(true)]
      public Visibility StandardIconVisibility
      {
         get => (Visibility)GetValue(StandardIconVisibilityProperty);
         private set => SetValue(StandardIconVisibilityProperty, value);
      }

      /// <summary>
      /// Indikator, ob es sich bei dem Eintrag um einen Test handelt
      /// </summary>
      [Bindable(true)]
      public Visibility TestImage
      {
         // The ?? only matters for a null stored value; the registered default is already Visible.
         get => (Visibility)(GetValue(TestImageProperty) ?? Visibility.Visible);
         private set => SetValue(TestImageProperty, value);
      }

      /// <summary>
      /// Die Dekoration des Titles.
      /// </summary>
      [Bindable(true)]
      public TextDecorationCollection TitleDecoration
      {
         get => (TextDecorationCollection)GetValue(TitleDecorationProperty);
         set => SetValue(TitleDecorationProperty, value);
      }

      /// <summary>
      /// Der Hintergrund des Listeneintrages wenn er nicht selektiert ist.
      /// </summary>
      [Bindable(true)]
      public Brush UnselectedMarkerBackground
      {
         // Same null fallback to Black as SelectedMarkerBackground.
         get => (Brush)GetValue(UnselectedMarkerBackgroundProperty) ?? Brushes.Black;
         set => SetValue(UnselectedMarkerBackgroundProperty, value);
      }

      #endregion

      /// <summary>
      /// Runs for every dependency property change on the item; the base call keeps the normal WPF
      /// change handling in place before the filter below.
      /// </summary>
      protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
      {
         base.OnPropertyChanged(e);

         // Only ImageSource changes affect the icon state; all other properties return here.
         if (e.Property != ImageSourceProperty) return;

         // An exception from the converter is caught and ends in the same fallback as a result
         // that is not a bitmap.
         try
         {
            // A new converter is created for each change and called with no parameter or culture,
            // asking for a BitmapImage.
            var result = new GTUriToCachedImageConverter()
               .Convert(e.NewValue, typeof (BitmapImage), null, null);

            // Any other result, null included, falls through to the fallback. For example, a value
            // the converter turns into a BitmapImage sets Image, shows the custom icon and hides
            // the standard one.
            if (result is BitmapImage)
            {
               Image = result;
               CustomIconVisibility = Visibility.Visible;
               StandardIconVisibility = Visibility.Collapsed;
               // Returning here keeps the fallback below from undoing the icon that was just set.
               return;
            }
         }
         catch
         {
         }

         // Fallback for a result that is not a bitmap, or for a failed conversion: Image gets
         // DependencyProperty.UnsetValue in place of any earlier bitmap, and the standard icon
         // returns. Replacing a working ImageSource with an unusable one therefore also removes
         // the custom icon.
         Image = DependencyProperty.UnsetValue;
         CustomIconVisibility = Visibility.Collapsed;
         StandardIconVisibility = Visibility.Visible;
      }
   }
}
