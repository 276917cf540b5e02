/*
 * Turns a GDI+ bitmap into a WPF BitmapSource through a GDI bitmap handle, which it deletes once
 * the conversion returns or fails.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Autodesk.AutoCAD.Windows.QuickView
{
    internal static class QuickViewManagerUtility
    {
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr handle);

        /// <summary>
        /// A thumbnail as a WPF bitmap.
        /// </summary>
        public static BitmapSource CreateBitmapSourceFromBitmap(System.Drawing.Bitmap bitmap)
        {
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                // GetHbitmap creates a GDI object the caller owns, and the finally releases it
                // even when the conversion throws.
                DeleteObject(hBitmap);
            }
        }
    }
}
