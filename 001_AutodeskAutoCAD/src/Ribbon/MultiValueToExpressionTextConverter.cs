/*
 * Keeps an expression text box in step with its bound Expression. Convert takes the Expression
 * from the first value and the TextBox from the third, finds the ExpressionTextBox through the
 * TextBox's DataContext and stores the Expression on it. ConvertBack parses typed text into a new
 * Expression for the first binding only, and neither method reads the second value.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class MultiValueToExpressionTextConverter : IMultiValueConverter
    {

        //Convert to just the text to display in the box
        public object Convert(object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length != 3)
                return Binding.DoNothing;

            Expression expression = values[0] as Expression;
            
            System.Windows.FrameworkElement element;
            ExpressionTextBox expTextBox;
            TextBox textBox = values[2] as TextBox;
            if (expression == null || textBox == null)
                return Binding.DoNothing;

            element = textBox as System.Windows.FrameworkElement;
            expTextBox = element.DataContext as ExpressionTextBox;
            if (expTextBox == null)
                return Binding.DoNothing;

            expTextBox.Expression = expression;

            // When the TextChanged flag is set, it is cleared and the box's own text is returned,
            // so text the user typed is not replaced by the reformatted expression on this pass.
            if (expTextBox.TextChanged)
            {
                expTextBox.TextChanged = false;
                return textBox.Text;
            }

            return expTextBox.ConvertToString(expression);
        }

        //just sets the first value to the new value, since it is bound already binding does the rest.
        public object[] ConvertBack(object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            object[] returnValues = new object[3];
            returnValues[0] = Binding.DoNothing;
            returnValues[1] = Binding.DoNothing;
            returnValues[2] = Binding.DoNothing;
            
            if (value != null && value != DependencyProperty.UnsetValue)
            {
                int intParam = 0;

                // The parameter picks the UnitType and may be a string or an int. An unparsable
                // string or any other parameter leaves it at 0, while the string "3" gives
                // (UnitType)3.
                if (parameter is string)
                    Int32.TryParse(parameter as string, out intParam);
                else if (parameter is int)
                    intParam = (int)parameter;

                returnValues[0] = ExpressionTextBox.ConvertFromString((string)value, (UnitType)intParam);
            }

            return returnValues;
        }
    }
}
