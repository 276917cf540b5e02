/*
 * Turns a Visibility into a menu icon. Visible gives the hover-and-active image and any other
 * value gives the idle image, each loaded as a new BitmapImage from a pack URI in the AcWindows
 * assembly. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Autodesk.AutoCAD.ViewModel.TextIPEControl
{
    public class VisibilityMenuIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the value is null or not a Visibility.
            if ((Visibility)value == Visibility.Visible)
            {
                return new BitmapImage(
                    new Uri(System.FormattableString.Invariant(
                        $"pack://application:,,,/AcWindows;component/Resources/Images/floating_control_hover_and_active.tif")));
            }
            else
            {
                return new BitmapImage(
                    new Uri(System.FormattableString.Invariant(
                        $"pack://application:,,,/AcWindows;component/Resources/Images/floating_control_idle.tif")));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way use only: any binding that writes back through this converter throws.
            throw new NotSupportedException();
        }
    }
}
