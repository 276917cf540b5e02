/*
 * WPF value converters that link a ribbon slider item's stored double to both the slider control
 * position and its text box. Convert picks the text or slider mapping by target type, and
 * ConvertBack picks by whether the incoming value is a string. Each subclass overrides the four
 * protected hooks to map its own units. Text that fails to parse becomes NaN, so the binding
 * source keeps its value. Navigation converters use piecewise linear or logarithmic slider scales,
 * and lighting converters store DateTime ticks.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// The base mapping is identity on the slider side, and with no FormatString set the text uses
    /// the default double format.
    /// </summary>
    class SliderItemToSliderControlConverter : IValueConverter
    {
        private string msFormatString;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is cast straight to double, so the binding source must be a double; any
            // non-string target is treated as the slider.
            if(targetType.Equals(typeof(string)))
            {
                return ConvertToText((double) value);
            }
            else
            {
                return ConvertToSliderValue((double) value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is string)
            {
                double fVal = ConvertFromText((string) value);
                return double.IsNaN(fVal) ? Binding.DoNothing : fVal;
            }
            else
            {
                return ConvertFromSliderValue((double)value);
            }
        }

        protected virtual double ConvertToSliderValue(double fVal)
        {
            return fVal;
        }

        protected virtual double ConvertFromSliderValue(double fVal)
        {
            return fVal;
        }

        protected virtual string ConvertToText(double fVal)
        {
            // An empty format string is replaced by null, which gives the default general format.
            return fVal.ToString(msFormatString == "" ? null : msFormatString);
        }

        protected virtual double ConvertFromText(string sText)
        {
            // Empty text yields 0.0 rather than a failure.
            double fVal = 0.0;
            bool bOK = true;
            try
            {
                //convert using the same format the string was created
                if(sText!="")
                    fVal = System.Convert.ToDouble(sText);
            }
            catch (System.FormatException)
            {
                bOK = false;
            }

            if(bOK == false)
            {
                // NaN marks text that is not a number; ConvertBack then tells the WPF binding not
                // to transfer any value.  Useful for on textbox lost focus events.
                return double.NaN;
            }

            return fVal;
        }

        /// <summary>
        /// The Format string used when parsing the string.  Some objects
        /// like doubles and dates need to have a unique formatted strings
        /// when converting to and from text.
        /// </summary>
        public string FormatString
        {
            set { msFormatString = value; }
            get { return msFormatString; }
        }


    }

    class Nav3DLensLengthConverter : SliderItemToSliderControlConverter
    {
        public static bool TryParse(string sText, out double result)
        {
            if (String.IsNullOrEmpty(sText))
            {
                result = 0.0;
                return false;
            }
            sText = sText.Trim();

            // AllowDecimalPoint alone rejects signs, exponents and group separators, and
            // surrounding spaces, hence the trim first.
            bool flag = double.TryParse(sText, NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out result);

            // A failed parse leaves result at 0, so this check catches it too; a number below the
            // minimum is rejected even when parsing succeeded.
            if (result < 0.786) //minimum lens length allowed
                return false;

            return flag;
        }

        public static double LensLengthToFOV(double lenslength)
        {
            const double SABAngle = 18.0;
            // Returns the full angle in radians; FOVToLensLength is its inverse, e.g. a length of
            // 18 gives 2 * atan(1) = pi / 2.
            return Math.Atan(SABAngle / lenslength) * 2.0;
        }

        protected override string ConvertToText(double fVal)
        {
            return fVal.ToString("F2");
        }
        protected override double ConvertFromText(string sText)
        {
            double value;
            // Rejected text returns NaN, so ConvertBack writes nothing back.
            return TryParse(sText, out value) ? value : double.NaN;
        }
        protected override double ConvertToSliderValue(double fVal)
        {
            double slider = 0;

            // The bands join without jumps: 15 maps to (15 - 0.786) / 0.09476 = 150, 200 maps to
            // 2000, and 100000 maps to 2000 + 99800 / 199.6 = 2500, the clamp value.
            if (fVal > 100000) // Set slider all the way right if greater lens length is entered
                slider = 2500;
            else if (fVal < 0.786) //is below min lens length
                slider = 0.0;
            else if (fVal < 15.0)
            {
                //linear mapping for these values
                double lowAmtPerTic = 0.094760;
                slider = (fVal - 0.786) / lowAmtPerTic;
            }
            else if (fVal >= 15.0 && fVal <= 200.0)
            {
                slider = (fVal * 10);
            }
            else
            {
                double highAmtPerTic = 199.6;
                slider = 2000.0 + (fVal - 200.0) / highAmtPerTic;
            }
            return slider;
        }

        protected override double ConvertFromSliderValue(double fVal)
        {
            double density = 50.0;

            if (fVal < 150.0)
            {
                double lowRangeSRFIncrement = 0.09476;

                // Inverse of the low band; slider 100 gives 0.786 + 9.476 = 10.262.
                density = 0.786 + (fVal * lowRangeSRFIncrement);
            }
            else if (fVal >= 150.0 && fVal <= 2000.0)
            {
                density = fVal / 10.0;
            }
            else
            {
                double highRangeSRFIncrement = 199.6;

                // Inverse of the high band; slider 2500 gives 200 + 500 * 199.6 = 100000.
                density = 200.0 + ((fVal - 2000.0) * highRangeSRFIncrement);
            }

            return density;
        }
    }

    class Nav3DFOVConverter : SliderItemToSliderControlConverter
    {
        public static bool TryParse(string sText, out double result)
        {
            if (String.IsNullOrEmpty(sText))
            {
                result = 0.0;
                return false;
            }

            try
            {
                sText = sText.Trim();

                // The text is read as an angle in degrees and turned into a lens length, so the
                // bound value stays a lens length in both directions; any exception from parsing
                // or converting yields false.
                result = Converter.StringToAngle(sText, AngularUnitFormat.Degrees);

                result = FOVToLensLength(result);
            }
            catch (System.Exception)
            {
                result = 0.0;
                return false;
            }

            return true;
        }

        public static double FOVToLensLength(double fieldOfView)
        {
            double halfFOVRadians = fieldOfView / 2.0;

            return (18.0) / Math.Tan(halfFOVRadians);
        }

        protected override string ConvertToText(double fVal)
        {
            try
            {
                // Shows the field of view computed from the lens length in the current angular
                // unit format; any exception gives empty text.
                return Converter.AngleToString(Nav3DLensLengthConverter.LensLengthToFOV(fVal), AngularUnitFormat.Current, -1);
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        protected override double ConvertFromText(string sText)
        {
            double value;
            return TryParse(sText, out value) ? value : double.NaN;
        }
    }

    class Nav3DStepSizeConverter : SliderItemToSliderControlConverter
    {
        public static bool TryParse(string sText, out double result)
        {
            if (String.IsNullOrEmpty(sText))
            {
                result = 0.0;
                return false;
            }
            // Unlike the lens length parser, this neither trims nor enforces a minimum.
            return double.TryParse(sText, NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out result);
        }

        protected override string ConvertToText(double fVal)
        {
            // Four to five decimals with no forced leading zero: 0.5 shows as .5000, 2.123456 as
            // 2.12346.
            return fVal.ToString("#.0000#");
        }
        protected override double ConvertFromText(string sText)
        {
            double value;
            return TryParse(sText, out value) ? value : double.NaN;
        }
        protected override double ConvertToSliderValue(double fVal)
        {
            double val;
            if (fVal < 1)
            {
                double slope = 1.0 / 150.0;
                // Below 1 the slider moves 150 ticks per unit from tick 1, e.g. 0.5 gives 76.
                val = (fVal / slope + 1);
            }
            else if (fVal >= 1 && fVal <= 1000)
            {
                // From 1 to 1000 it moves 0.73 ticks per unit, so 1000 lands on 880.
                val = 150 + (fVal * .73);
            }
            else
            {
                // Above 1000 it moves 40 ticks per decade from 880, e.g. 10000 gives 920.
                val = (Math.Log10(fVal) - 3) * 40 + 880;
            }
            return val;
        }
        protected override double ConvertFromSliderValue(double fVal)
        {
            double val;

            if( fVal <=150)
            {
                // The inverse of the first band: tick 1 + 150 * f.
                val = (fVal - 1) * (1.0 / 150.0);
            }
            else if (fVal > 150 && fVal <= 880)
            {
                // Inverse of the middle band, dividing by 0.73; tick 880 gives 1000.
                val = (fVal - 150) * (100.0 / 73.0);
            }
            else
            {
                // Inverse of the log band; tick 920 gives 10^(1 + 3) = 10000.
                val = Math.Pow(10, ((fVal - 880.0) / 40.0) + 3);
            }
            return val;
        }
    }

    class LightsDateConverter : SliderItemToSliderControlConverter
    {
        protected override string ConvertToText(double fVal)
        {
            // The bound double holds DateTime ticks; the cast to long drops any fraction.
            DateTime dateTime = new DateTime((long)fVal);
            return dateTime.ToShortDateString();
        }

        protected override double ConvertToSliderValue(double fVal)
        {
            DateTime dateTime = new DateTime((long)fVal);
            // The slider position is the day of year, 1 to 366.
            return dateTime.DayOfYear;
        }
        protected override double ConvertFromSliderValue(double fVal)
        {
            DateTime dtDateOfYear = new DateTime(DateTime.Today.Year, 1, 1, 0, 0, 0, DateTimeKind.Local);
            // The date is rebuilt from Jan 1 of the current year, so tick 32 becomes Feb 1 and the
            // source year is replaced; a fractional slider value is truncated.
            dtDateOfYear = dtDateOfYear.AddDays((int)fVal - 1);
            return dtDateOfYear.Ticks;
        }
    }


    class LightsTimeConverter : SliderItemToSliderControlConverter
    {
        protected override string ConvertToText(double fVal)
        {
            DateTime dateTime = new DateTime((long)fVal);
            return dateTime.ToShortTimeString();
        }

        protected override double ConvertToSliderValue(double fVal)
        {
            DateTime dateTime = new DateTime((long)fVal);
            // The slider position is minutes past midnight, so the date part of the source is
            // dropped.
            return dateTime.TimeOfDay.TotalMinutes;
        }

        protected override double ConvertFromSliderValue(double fVal)
        {
            DateTime dtDateOfYear = new DateTime(DateTime.Today.Year, 1, 1, 0, 0, 0, DateTimeKind.Local);
            // Rebuilt as that time on Jan 1 of the current year, e.g. 750 gives 12:30.
            dtDateOfYear = dtDateOfYear.AddMinutes((int)fVal);
            return dtDateOfYear.Ticks;
        }
    }

}
