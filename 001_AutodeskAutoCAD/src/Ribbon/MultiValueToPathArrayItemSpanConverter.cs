/*
 * Picks one of two bound values by a selector. A third value of 0 returns the second value and 1
 * returns the first; any other selector, a null input or a count other than three gives
 * UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class MultiValueToPathArrayItemSpanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type tagetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length != 3)
                return DependencyProperty.UnsetValue;

            if (values[0] == null || values[1] == null || values[2] == null)
                return DependencyProperty.UnsetValue;

            if (values[2] is int)
            {
                int returnType = (int)values[2];

                if (returnType == 0)
                    return values[1];
                else if (returnType == 1)
                    return values[0];
                else
                    return DependencyProperty.UnsetValue;
            }

            return DependencyProperty.UnsetValue;
        }

        public  object[] ConvertBack(object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Whatever the selector, the edited value goes back to the first source only, and the
            // other two are left unchanged.
            return new object[] { value, Binding.DoNothing, Binding.DoNothing };
        }
    }

}
