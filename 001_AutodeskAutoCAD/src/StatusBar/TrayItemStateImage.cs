/*
 * Holds one ImageSource in a dependency property, so a tray item state's image can be set through
 * XAML or data binding.
 */
using System.Windows;
using System.Windows.Media;

namespace Autodesk.AutoCAD.StatusBar
{
    internal class TrayItemStateImage : DependencyObject
    {
        private static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(TrayItemStateImage));

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }
}
