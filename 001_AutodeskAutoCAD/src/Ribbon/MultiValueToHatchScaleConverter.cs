/*
 * Shows a unitless hatch scale in a text field and writes back only positive numbers. Convert
 * formats a double first value without units and passes any other value through. ConvertBack
 * accepts either a double or text parsed without units.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class MultiValueToHatchScaleConverter : IMultiValueConverter
    {

        /// <summary>
        /// Positions in the two-value binding array; ConvertBack only ever fills dataVal.
        /// </summary>
        enum DataBindIndex { dataVal = 0, userInputVal = 1 };

        // for the initial conversion we need an array containing the double
        // contents of the contentControl.Content element.  This element is
        // always a double, because Winforms control bindings are always two-way.
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length != 2)
                return null;

            if (values[0] is double)
                return TextIPEUtils.NoUnitsNumberToString((double)values[0]);

            return values[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            object[] returnValues = new object[2];
            returnValues[0] = DataBindings.DoNothing;
            returnValues[1] = DataBindings.DoNothing;
            // Every slot starts as DoNothing, so null, UnsetValue, zero, negative or unparsable
            // input leaves both sources unchanged. For example, "2.5" writes 2.5 to slot 0 if
            // parsing succeeds, while "0" or "-1" writes nothing.
            if (value != null && value != DependencyProperty.UnsetValue)
            {

                if (value is double)
                {
                    double doubleVal = (double)value;
                    if (doubleVal > 0)
                        returnValues[(int)DataBindIndex.dataVal] = doubleVal;
                }
                else
                {
                    double tempValue = 0.0;
                    if (TextIPEUtils.StringToNoUnitsNumber(value.ToString(), ref tempValue))
                    {
                        if (tempValue > 0.0)
                            returnValues[(int)DataBindIndex.dataVal] = tempValue;
                    }
                }

            }

            return returnValues;
        }
    }
}
