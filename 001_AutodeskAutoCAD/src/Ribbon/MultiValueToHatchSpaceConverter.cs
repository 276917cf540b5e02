/*
 * Shows a hatch spacing as unit-formatted text and writes back only positive numbers. Convert
 * needs exactly three values, formats a double first value through Utils.NumberToUnitsString and
 * passes anything else through. ConvertBack takes a double directly or parses text with
 * Utils.UnitsStringToNumber.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class MultiValueToHatchSpaceConverter : IMultiValueConverter
    {
        /// <summary>
        /// Positions in the three-value binding array; ConvertBack fills only dataVal and leaves
        /// the other two as DoNothing.
        /// </summary>
        enum DataBindIndex { dataVal = 0, userInputVal = 1, rowCount = 2 };

        // for the initial conversion we need an array containing the double
        // contents of the contentControl.Content element.  This element is
        // always a double, because Winforms control bindings are always two-way.
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length != 3)
                return null;
            
            if (values[0] is double)
                return Utils.NumberToUnitsString((double)values[0]);

            return values[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            object[]returnValues = new object[3];
            returnValues[0] = DataBindings.DoNothing;
            returnValues[1] = DataBindings.DoNothing;
            returnValues[2] = DataBindings.DoNothing;
            if (value != null && value != DependencyProperty.UnsetValue)
            {

                // A double skips parsing, and text goes through the units parser. Either way, zero
                // or a negative result, like a failed parse, keeps every slot at DoNothing, so the
                // source keeps its old spacing.
                if (value is double)
                {
                    double doubleVal = (double)value;
                    if (doubleVal > 0)
                        returnValues[(int)DataBindIndex.dataVal] = doubleVal;
                }
                else
                {
                    double tempValue = 0.0;
                    if (Utils.UnitsStringToNumber(value.ToString(), ref tempValue))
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
