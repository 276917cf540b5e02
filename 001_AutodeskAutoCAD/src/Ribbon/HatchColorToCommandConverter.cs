/*
 * Turns a color chosen in the ribbon into a property-change command string and queues it, instead
 * of writing the color back through the binding. Convert passes the value through unchanged, and
 * all the work happens in ConvertBack.
 */
using System;
using System.Windows;
using System.Windows.Data;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class HatchColorToCommandConverter : IValueConverter
    {
        public  object Convert(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        public  object ConvertBack(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            string command;
            // The value may be a Color itself or an INamedValue that wraps one; anything else
            // throws NotSupportedException.
            Color color = value as Color;
            if (color == null)
            {
                INamedValue namedVal = value as INamedValue;
                if (namedVal != null)
                    color = namedVal.Value as Color;
            }

            if (color == null)
                throw new NotSupportedException();

            // The book-name test comes before the color-method tests, so a color that carries a
            // book name is sent by book and color name. Example: a by-color value of 255,0,0
            // yields the _Truecolor option followed by 255,0,0 and two line feeds.
            if (color.HasBookName)
            {
                command = String.Format("^R_chprop\n_color\n_COlorbook\n{0}\n{1}\n\n", color.BookName, color.ColorName);
            }
            else if (color.ColorMethod == ColorMethod.ByColor)
            {
                command = String.Format("^R_chprop\n_color\n_Truecolor\n{0},{1},{2}\n\n", color.Red, color.Green, color.Blue);
            }
            else if (color.ColorMethod == ColorMethod.ByLayer)
            {
                command = "^R_chprop\n_color\n_bylayer\n\n";
            }
            else if (color.ColorMethod == ColorMethod.ByBlock)
            {
                command = "^R_chprop\n_color\n_byblock\n\n";
            }
            else if (color.ColorMethod == ColorMethod.ByAci)
            {
                command = String.Format("^R_chprop\n_color\n{0}\n\n", color.ColorIndex);
            }
            else
            {
                command = String.Format("^R_chprop\n_color\n{0}\n\n", color);
            }

            Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.IsContinuing = true;
            RibbonUtil.SendStringToExecute(command, true, false, false, true, null, Autodesk.Internal.Windows.RibbonItemHost.PropertyPalette, true, true);

            // Returning UnsetValue leaves the binding source untouched, so the color changes only
            // when the queued command runs.
            return DependencyProperty.UnsetValue;
        }
    }
}
