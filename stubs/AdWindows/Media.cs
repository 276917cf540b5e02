// Stand-in for the CAD host's UI framework: Autodesk.Windows.Media (a bitmap that adapts to the
// screen's scale), Autodesk.Windows.Interop (a bitmap from a native handle), Autodesk.Windows.Themes
// (the current palette theme) and the ribbon tooltip. Plain: the bitmaps are WPF's own.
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
        public static ImageSource FromHBitmap(IntPtr hBitmap, bool deleteObject)
            => Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
    }
}

namespace Autodesk.Windows.Themes
{
    public class PaletteTheme
    {
        public bool IsDark { get; set; }
    }

    public class ThemeManager
    {
        public static ThemeManager Instance { get; } = new ThemeManager();
        public PaletteTheme CurrentPaletteTheme { get; set; } = new PaletteTheme();
    }
}
