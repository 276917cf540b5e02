using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
using System.Globalization;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    /// <summary>
    /// values[0] is the TextBlock whose font and width are measured, and values[1] is the full
    /// title. Fewer than two values, or wrong types, yield null.
    /// </summary>
    public class FileNameTrimmingConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.Length < 2)
            {
                return null;
            }

            var tb = value[0] as System.Windows.Controls.TextBlock;
            var title = value[1] as String;

            if (tb == null || title == null)
            {
                return null;
            }

            String prefix = null;
            String file = null;
            (prefix, file) = BlockUIData.parseUITitle(title);

            // With no prefix, or no file part, the file part is returned untrimmed and without
            // width checks.
            if (prefix == null || String.IsNullOrEmpty(file))
            {
                return file;
            }

            return TrimTitle(title, prefix, file, tb);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        //prefix is the string before the file path, e.g. "From drawing: "
        private static String TrimTitle(String title, String prefix,  String filepath, TextBlock tb)
        {
            String file = System.IO.Path.GetFileName(filepath);
            String path = System.IO.Path.GetDirectoryName(filepath);

            // Measure the whole title first. If it already fits, it is shown unchanged.
            double txtWidth = FormattedTextWidth(title, tb);
            if (txtWidth <= tb.ActualWidth)
            {
                // The given string is less than the actual width of the TextBlock control
                return title;
            }

            // Since the string is longer than intended, we should first see if what remains visible
            // is just the abbreviated path following by the file name itself. That is, check if the 
            // visible string would be just
            //   "...\potato.dwg"
            txtWidth = FormattedTextWidth(file, tb);
            // When even the bare file name is too wide, keep only the first path segment, for
            // example "c:\" + "...\potato.dwg", and let the TextBlock clip the rest.
            if (txtWidth > tb.ActualWidth)
            {
                // The file name itself is wider than the text block.
                // Can't do anything about this... except somehow squeeze in "..\" before the name
                int i = path.IndexOfAny(new char[] { '\\', '/' });
                String firstPass = path.Substring(0, i + 1);
                return BlockUIData.buildUITitle(prefix, firstPass + @"...\" + file);
            }

            // Continue to add characters from the front of the path string until we find the spot
            // where we would go over the maximum string length required
            //    "From Drawing: c:\Tempor...\potato.dwg"
            bool done = false;
            // Drop one character from the end of the directory per pass until prefix + path +
            // "...\" + file fits. If the directory runs out, the result is prefix + "...\" + file.
            while (!done && path.Length > 0)
            {
                txtWidth = FormattedTextWidth(BlockUIData.buildUITitle(prefix, path + @"...\" + file), tb);

                done = (txtWidth <= tb.ActualWidth);
                if (!done)
                {
                    // Continue seeing how many characters from the path we could add.
                    // Start by shortening the path first.
                    path = path.Substring(0, path.Length - 1);
                    continue;
                }

                // Include the most amount of path that we can with the available room in the TextBlock control
                break;
            }

            return BlockUIData.buildUITitle(prefix, path + @"...\" + file);
        }

        // Retrieves the pixel-based length of the passed in string in relation to that of the given
        // TextBlock control.
        private static double FormattedTextWidth(string text, TextBlock tb)
        {
            // Use the TextBlock's own typeface, size and DPI so the width is comparable to
            // ActualWidth.
            var ft = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight,
                new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch), tb.FontSize, tb.Foreground, VisualTreeHelper.GetDpi(tb).PixelsPerDip);
            return ft.Width;
        }

    }


}
