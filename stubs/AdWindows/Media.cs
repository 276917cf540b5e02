// Stand-in for the CAD host's UI framework: Autodesk.Windows.Media (a bitmap that adapts to the
// screen's scale), Autodesk.Windows.Interop (a bitmap from a native handle), Autodesk.Windows.Themes
// and .Palettes (the current palette theme and its brushes), .ToolBars and the ribbon tooltip.
// Plain: the bitmaps are WPF's own, the brushes the system's.
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Autodesk.Windows
{
    public class RibbonToolTip
    {
        public object CustomContent { get; set; }
        public bool IsHelpEnabled { get; set; } = true;
    }
}

namespace Autodesk.Windows.Media
{
    // Plain: the bitmap the URI names, at its own size.
    public class AdaptiveBitmap : BitmapSource
    {
        private readonly BitmapSource source;

        public AdaptiveBitmap(Uri uri) : this(new BitmapImage(uri)) { }
        private AdaptiveBitmap(BitmapSource source) { this.source = source; }

        public override int PixelWidth => source.PixelWidth;
        public override int PixelHeight => source.PixelHeight;
        public override double DpiX => source.DpiX;
        public override double DpiY => source.DpiY;
        public override PixelFormat Format => source.Format;
        public override BitmapPalette Palette => source.Palette;
        public override void CopyPixels(Int32Rect sourceRect, Array pixels, int stride, int offset) => source.CopyPixels(sourceRect, pixels, stride, offset);
        protected override Freezable CreateInstanceCore() => new AdaptiveBitmap(source);
    }
}

namespace Autodesk.Windows.Interop
{
    public static class InteropAdaptiveBitmap
    {
        public static BitmapSource FromHBitmap(IntPtr hBitmap, bool deleteObject)
            => Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
    }
}

namespace Autodesk.Windows.Themes
{
    // The palette theme's brushes; plain: the system colours.
    public class PaletteTheme
    {
        public bool IsDark { get; set; }
        public Brush FileTabsRowBackgroundBrush { get; set; } = SystemColors.ControlBrush;
        public Brush FileTabsInactiveBackgroundBrush { get; set; } = SystemColors.ControlBrush;
        public Brush FileTabsInactiveInverseBackgroundBrush { get; set; } = SystemColors.ControlBrush;
        public Brush FileTabsInnerHighlightBrush { get; set; } = SystemColors.HighlightBrush;
        public Brush FileTabsHighlightBrush { get; set; } = SystemColors.HighlightBrush;
        public Brush FileTabsInverseHighlightBrush { get; set; } = SystemColors.HighlightBrush;
        public Brush FileTabsActiveBackgroundBrush { get; set; } = SystemColors.WindowBrush;
        public Brush FileTabsActiveInverseBackgroundBrush { get; set; } = SystemColors.WindowBrush;
        public Brush FileTabsHorizListBoxBackgroundBrush { get; set; } = SystemColors.ControlBrush;
        public Brush ActiveTextBrush { get; set; } = SystemColors.ControlTextBrush;
        public Brush InactiveTextBrush { get; set; } = SystemColors.GrayTextBrush;
        public Brush StatusBarTooltipBackgroundBrush { get; set; } = SystemColors.InfoBrush;
        public Brush ContainerBorderBrush { get; set; } = SystemColors.ActiveBorderBrush;
        public Brush ContainerBackgroundBrush { get; set; } = SystemColors.ControlBrush;
    }

    public class ThemeManager
    {
        public static ThemeManager Instance { get; } = new ThemeManager();
        public static Autodesk.Windows.Palettes.PaletteSettings PaletteSettings { get; } = new Autodesk.Windows.Palettes.PaletteSettings();
        public PaletteTheme CurrentPaletteTheme => PaletteSettings.CurrentTheme;
    }

    // Base of the theme classes: brushes as dependency properties.
    public class ThemeBase : DependencyObject
    {
        public static DependencyProperty RegisterBrushDependencyProperty(string name, object defaultBrush, Type ownerType)
            => DependencyProperty.Register(name, typeof(Brush), ownerType, new FrameworkPropertyMetadata(defaultBrush));
    }
}

namespace Autodesk.Windows.Palettes
{
    public class PaletteSettings
    {
        public Autodesk.Windows.Themes.PaletteTheme CurrentTheme { get; set; } = new Autodesk.Windows.Themes.PaletteTheme();
    }
}

namespace Autodesk.Windows.ToolBars
{
    // The undo and redo buttons of the quick access toolbar, with the history in their drop-down.
    public class ToolBarHistoryButton : RibbonSplitButton
    {
        public System.Collections.IEnumerable ItemsSource { get; set; }
        public event EventHandler DropDownOpening;

        // The history entries from the first one down to the one chosen.
        public System.Collections.Generic.IEnumerable<string> GetSelectedItems(RibbonItem upTo)
        {
            var selected = new System.Collections.Generic.List<string>();
            if (ItemsSource == null) return selected;
            foreach (object item in ItemsSource)
            {
                selected.Add(item?.ToString());
                if (ReferenceEquals(item, upTo) || (item as RibbonItem)?.Text == upTo?.Text) break;
            }
            return selected;
        }
    }
}
