/*
 * Turns a double, typically a slider's percent value, into display text. It rounds the value to a
 * whole number, left-pads it with spaces to at least three characters and inserts it into the
 * format string passed as the converter parameter. Any other input, and any conversion back,
 * throws NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
	public class TransparencyConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			object result;
			if (value is double && parameter is string)
			{
				// Math.Round uses banker's rounding, so 42.5 gives "42" and 42.6 gives "43";
				// padding then makes " 43", and a parameter of "{0}%" yields " 43%".
				string text = ((int)System.Math.Round((double)value)).ToString();
				if (text.Length < 3)
				{
					text = text.PadLeft(3, ' ');
				}
				text = string.Format(parameter as string, text);
				result = text;
			}
			else
			{
				throw new NotSupportedException();
			}
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
