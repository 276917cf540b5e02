/*
 * Turns a bound value into a boolean by testing whether it, converted to an integer, exceeds the
 * integer parameter, or zero when there is none, then optionally inverts it and maps it to Visible
 * or Collapsed. Example: value 3 and parameter 2 give true, or Collapsed with InvertBoolean and
 * AsVisibilityObject set. Null converts to 0 and so gives false, and values that fail conversion
 * also count as false.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Autodesk.AutoCAD.ViewModel
{
    class ObjectConverter : IValueConverter
    {
        public bool InvertBoolean
        {
            get;
            set;
        }

        public bool AsVisibilityObject
        {
            get;
            set;
        }

        public object Convert(object value, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            bool boolValue = false;
            try
            {
                boolValue = System.Convert.ToInt32(value) > (param == null ? 0 : System.Convert.ToInt32(param));
            }
            catch (Exception)
            {
                boolValue = false;
            }

            boolValue ^= InvertBoolean;

            if (AsVisibilityObject)
            {
                return boolValue ? Visibility.Visible : Visibility.Collapsed;
            }

            return boolValue;          
        }

        public object ConvertBack(object value, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
