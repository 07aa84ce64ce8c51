// Stand-in for MahApps.Metro.IconPacks (not served here): the icon controls, each with the Kind
// values used in code and XAML. An icon draws the first letter of its Kind's name in its Foreground.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/iconpacks", "MahApps.Metro.IconPacks")]

namespace MahApps.Metro.IconPacks
{
    /// <summary>
    /// Icon controls that ask for at most 16 by 16 units and paint one bold letter centred in that
    /// box, at 80% of its shorter side, drawing nothing when either side is zero or less; the
    /// MahApps.Metro.IconPacks controls draw each Kind's vector shape instead, and their Kind enums
    /// hold far more values.
    /// </summary>
    public abstract class PackIconBase<TKind> : Control where TKind : struct, Enum
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register(nameof(Kind), typeof(TKind), typeof(PackIconBase<TKind>),
                new FrameworkPropertyMetadata(default(TKind), FrameworkPropertyMetadataOptions.AffectsRender));

        public TKind Kind
        {
            get => (TKind) GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(Math.Min(16, constraint.Width), Math.Min(16, constraint.Height));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var size = Math.Min(ActualWidth, ActualHeight);
            if (size <= 0)
                return;
            var text = new FormattedText(Kind.ToString().Substring(0, 1), CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeights.Bold, FontStretch), size * 0.8, Foreground,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);
            drawingContext.DrawText(text, new Point((ActualWidth - text.Width) / 2, (ActualHeight - text.Height) / 2));
        }
    }

    public class PackIconEntypo : PackIconBase<PackIconEntypoKind>
    {
    }

    public enum PackIconEntypoKind
    {
        Archive,
        ChevronDown,
        Home,
        Image,
        Plus,
        Trash,
        Users
    }

    public class PackIconFontAwesome : PackIconBase<PackIconFontAwesomeKind>
    {
    }

    public enum PackIconFontAwesomeKind
    {
        BalanceScaleSolid,
        EnvelopeRegular,
        InfoSolid,
        SaveRegular
    }

    public class PackIconMaterial : PackIconBase<PackIconMaterialKind>
    {
    }

    public enum PackIconMaterialKind
    {
        Account,
        Alert,
        AlertCircle,
        ArrowUpBoldCircleOutline,
        CheckCircle,
        Close,
        Cog,
        ContentDuplicate,
        Delete,
        Eraser,
        File,
        FileTree,
        HelpCircle,
        HomeOutline,
        Lifebuoy,
        Magnify,
        Percent,
        Plus,
        Refresh,
        Settings
    }

    public class PackIconMaterialLight : PackIconBase<PackIconMaterialLightKind>
    {
    }

    public enum PackIconMaterialLightKind
    {
        Group
    }

    public class PackIconModern : PackIconBase<PackIconModernKind>
    {
    }

    public enum PackIconModernKind
    {
        Group
    }

    public class PackIconOcticons : PackIconBase<PackIconOcticonsKind>
    {
    }

    public enum PackIconOcticonsKind
    {
        Globe,
        Project
    }

    public class PackIconVaadinIcons : PackIconBase<PackIconVaadinIconsKind>
    {
    }

    public enum PackIconVaadinIconsKind
    {
        Desktop
    }
}
