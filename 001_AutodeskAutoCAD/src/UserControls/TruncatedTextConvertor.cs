using System;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.AutoCAD.UserControls
{
    /// <summary>
    /// Class truncates text such that it fits within the required width.
    /// </summary>
    internal class TruncatedTextConvertor : IMultiValueConverter
    {
        /// <summary>
        /// Method defines conversion from source to Target
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // Until every binding has a value, an empty string is shown instead of failing on the
            // casts below.
            foreach (var value in values)
            {
                if (value ==  DependencyProperty.UnsetValue)
                    return "";
            }

            string text = values[0] as string;
            Delegate textOperator = values[1] as Delegate;
            // The casts rely on MaxWidth being a double and IsBold a bool, as bound in the XAML.
            double maxWidth = (double)values[2];//maxWidth for texts after removing/truncating
            bool isBold = (bool)values[3];
            

            if (string.IsNullOrEmpty(text))
            {
                return "";
            }

            if (textOperator != null)
            {
                // if specified return type
                if (typeof(string) == textOperator.Method.ReturnType)
                {
                    var weight = FontWeights.Normal;
                 
                    if (isBold)
                    {
                        weight = FontWeights.Bold;
                    }

                    object[] args = new object[1] 
                    { 
                        new TextOperationParameters(text, maxWidth, weight)
                    };

                    // A null result from the operator leaves the TextBlock empty.
                    string result = textOperator.Method.Invoke(textOperator.Target, args) as string;

                    return result;
                }
            }

            return text;
        }

        /// <summary>
        /// Method defining conversion from Target to Source - not used.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes,
                                    object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the displayed value unchanged for every target type.
            return Array.ConvertAll<Type, object>(targetTypes, delegate(Type t)
            {
                return value;
            });
        }
    }
}
