using System;
using System.Windows;
using System.Windows.Data;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Checked when COMPAREFRONT is 0. Ticking or unticking never writes the bound value; it sends
    /// a command instead.
    /// </summary>
    public class SystemVariableToIsCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType
          , object parameter, System.Globalization.CultureInfo culture)
        {
            var comparefront = (short)value;

            return comparefront == 0;
        }

        public object ConvertBack(object value, Type targetType
           , object parameter, System.Globalization.CultureInfo culture)
        {
            var comparefront = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("COMPAREFRONT");

            // Ticking writes 0. Unticking toggles between 1 and 2: any value other than 1,
            // including 0, becomes 1.
            var newValue = (bool)value ? 0 : comparefront == 1 ? 2 : 1;

            var command = string.Format("_COMPAREFRONT {0} ", newValue);

            RibbonUtil.SendStringToExecute(command);

            // UnsetValue makes the binding write nothing back. The variable changes only through
            // the sent command.
            return DependencyProperty.UnsetValue;
        }
    }
}
