using System;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.AutoCAD.Ribbon
{

    //this is a classic multi-convert.
    //the result is true when the first value is not true and the row count is greater than zero
    internal class MultiValueToPathArrayItemSpanEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type tagetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length != 2)
                return false;

            if (values[0] == null || values[1] == null)
                return false;

            // A non-bool first value is not treated as disabling, and a non-int count is not
            // checked; only the two nulls force false.
            bool isAssociate = true;

            if (values[0] is bool)
            {
                isAssociate = !(bool)values[0];
            }

            if (isAssociate && values[1] is int)
            {
                // For example, with the first value false and a count of 0 the result is false;
                // with a count of 3 it is true.
                isAssociate = ((int)values[1] > 0);
            }

            return isAssociate;
        }

        public  object[] ConvertBack(object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
