using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Autodesk.AutoCAD.ViewModel.TextIPEControl
{
    /// <summary>
    /// Which transient menu of the in-place text editor a window shows.
    /// </summary>
    public enum TransientType
    {
        AutoNumbering,
        AutoStack,
    }

    /// <summary>
    /// The borderless window the in-place text editor shows its transient menu in: the
    /// numbering menu or the stacking menu. It never takes the focus from the editor.
    /// </summary>
    internal class TextIPECtrlWindow : Window
    {
        public TextIPECtrlWindow(TransientType type)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = type == TransientType.AutoNumbering ? new TextIPENumberingCtrl() : new TextIPEStackCtrl();
        }

        /// <summary>
        /// Brings the menu up to date for a new showing: the numbering menu leaves its redo state.
        /// </summary>
        public void Load()
        {
            if (Content is TextIPENumberingCtrl ctrl)
                ctrl.setMenuItemStatus(false);
        }

        public void Destroy()
        {
            Close();
        }

        /// <summary>
        /// The menu drawn at its size, for the host to show where no window can.
        /// </summary>
        public BitmapSource GetWindowImage()
        {
            var element = (FrameworkElement)Content;
            element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            element.Arrange(new Rect(element.DesiredSize));
            DpiScale dpi = VisualTreeHelper.GetDpi(element);
            var bitmap = new RenderTargetBitmap(
                Math.Max(1, (int)Math.Ceiling(element.DesiredSize.Width * dpi.DpiScaleX)),
                Math.Max(1, (int)Math.Ceiling(element.DesiredSize.Height * dpi.DpiScaleY)),
                dpi.PixelsPerInchX, dpi.PixelsPerInchY, PixelFormats.Pbgra32);
            bitmap.Render(element);
            return bitmap;
        }
    }
}
