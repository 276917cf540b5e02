/*
 * Decides from three positional values whether the hatch associative button is enabled, in the
 * order the class comment below gives. A value count other than three, or a null third value,
 * gives false.
 */
using System;
using System.Windows.Data;

namespace Autodesk.AutoCAD.Ribbon
{

    //This translates the multi-binding (enabled, annotative, bound) into a true or false value
    //for the associative button.
    internal class HatchAssociativeEnableConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length != 3)
                return false;

            if (values[2] == null)
                return false;

            bool returnValue = false;
            bool isBound = System.Convert.ToBoolean(values[2]);
            if (values[0] == null)
            {
                if (isBound)
                    return false;
                else
                    returnValue = true;
            }

            // When the third value is true the result starts as true whatever the first value
            // holds. Otherwise it is the first value, or it stays true if the first value is null.
            if (isBound)
                returnValue = true;
            else if (values[0] != null)
                returnValue = System.Convert.ToBoolean(values[0]);


            // A null second value keeps the result only when the third value is true, and a true
            // second value always clears it. Example: (false, false, true) gives true, while
            // (true, true, false) gives false.
            if (values[1] == null)
            {
                if (isBound)
                    return returnValue;
                else
                    return false;
            }

            bool isAnnotative = System.Convert.ToBoolean(values[1]);
            if (returnValue && isAnnotative)
                returnValue = false;

            return returnValue;
        }


       public  object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
