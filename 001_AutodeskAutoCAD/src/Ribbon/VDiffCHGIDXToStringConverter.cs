/*
 * Turns a short into display text, and parsed text back into a short. Zero shows as two spaces and
 * other shorts show as their digits; null and non-short values pass through unchanged.
 */
using System;
using System.Windows.Data;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Ribbon
{
    public class VDiffCHGIDXToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            if (value is short == false)
                return value;
            short val = (short)value;
            if (val == 0)
            {
                string emptyStr = "  ";

                return emptyStr;
            }
            else
            {
                return val.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short input;
            if (Int16.TryParse(value as String, out input))
            {
                short total = Util.GetSysVarSafely<Int16>("COMPAREDIFFTOTAL");
                // Only values from 1 through COMPAREDIFFTOTAL are accepted. With a total of 5, "3"
                // returns 3, while "0", "7" or text that does not parse fall through and return
                // the current COMPAREDIFFINDEX instead.
                if (input > 0 && total > 0 && input <= total)
                {
                    return input;
                }
            }

            return Util.GetSysVarSafely<Int16>("COMPAREDIFFINDEX");
        }
    }



}
