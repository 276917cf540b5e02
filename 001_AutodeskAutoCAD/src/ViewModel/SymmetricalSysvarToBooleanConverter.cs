/*
 * Treats a short system variable as on when positive; on write-back the parameter must be an array
 * holding the variable's name and its positive value as a string.
 */
using System.Globalization;
using System.Windows.Data;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.ViewModel;

internal class SymmetricalSysvarToBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        try
        {
            return (short)value > 0;
        }
        catch { }
        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        try
        {
            Array paramArray = (Array)parameter;
            string sysvar = paramArray.GetValue(0) as string;
            short positiveVal = short.Parse(paramArray.GetValue(1) as string);

            short oldVal = (short)Application.UIBindings.SystemVariables[sysvar].Value;

            // A zero current value becomes the given positive value; any other value is negated,
            // so 3 becomes -3 and -3 becomes 3.
            if (oldVal == 0)
            {
                oldVal = positiveVal;
            }
            else
            {
                oldVal *= -1;
            }

            return oldVal;

        }
        catch { }
        return 0;
    }
}
