/*
 * WPF value converters that link ribbon controls to AutoCAD system variables and related values.
 * For most toggles, Convert turns the variable's numeric value into a checked flag. ConvertBack
 * ignores or reads the requested state, computes the next value from the current variable, and
 * applies it by sending a command string through RibbonUtil.SendStringToExecute or by calling
 * SetSystemVariable. It then returns DoNothing or UnsetValue instead of a value, so the new state
 * reaches the control only through the variable changing. Other converters take absolute values,
 * combine two hatch values, and render line-weight images.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.Internal.Windows;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Customization;
using System.Windows.Media.Imaging;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Convert treats any nonzero value as checked. ConvertBack runs OnMacro when the button is
    /// turned on and OffMacro when it is turned off. If the matching macro is null or empty,
    /// nothing is sent.
    /// </summary>
    internal class PaletteToggleButtonConverter : IValueConverter
    {
        public string OnMacro { get; set; }
        public string OffMacro { get; set; }
        protected virtual bool IsChecked(object value)
        {
            // The value must be a boxed short; unboxing a boxed int or any other type throws
            // InvalidCastException.
            bool isChecked = (short)value != 0;
            return isChecked;
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return IsChecked(value);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isTurnedOn = (bool)value;
            if (isTurnedOn && !string.IsNullOrEmpty(this.OnMacro))
                RibbonUtil.SendStringToExecute(this.OnMacro, false, true, false, true, null, null, RibbonItemHost.None, false, true);
            else if (!isTurnedOn && !string.IsNullOrEmpty(this.OffMacro))
                RibbonUtil.SendStringToExecute(this.OffMacro, false, true, false, true, null, null, RibbonItemHost.None, false, true);
            // The requested bool is not handed back to the binding source; the state changes only
            // through the macro that was sent.
            return Autodesk.AutoCAD.Windows.Data.DataBindings.DoNothing;
        }
    }

    /// <summary>
    /// Adds no members, so it behaves exactly like PaletteToggleButtonConverter.
    /// </summary>
    internal class SystemVariableToggleButtonConverter : PaletteToggleButtonConverter
    {

    }

    /// <summary>
    /// The sign of the named variable holds the on/off state and its magnitude is kept. Convert
    /// counts 0 and positive values as on. ConvertBack reads the current value from UIBindings and
    /// sends "NAME value\n" with the sign matching the requested state. For example, 5 with off
    /// requested sends -5, and -5 with on requested sends 5.
    /// </summary>
    internal class SystemVariableNegativeToggleButtonConverter : IValueConverter
    {
        public string SystemVariable { get; set; }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (short)value >= 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object source = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables[this.SystemVariable].Value;
            // With no current value there is no magnitude to reuse, so nothing is sent and
            // UnsetValue is returned.
            if (source == null)
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }
            short sysvarvalue = System.Convert.ToInt16(source);
            bool turnon = System.Convert.ToBoolean(value);
            // A current value of 0 gives 0 for both on and off, so a variable at 0 stays on.
            string systemVariableCommand = string.Format("{0} {1}\n", this.SystemVariable, turnon ? (short)Math.Abs(sysvarvalue) : (short)-Math.Abs(sysvarvalue));
            if (!string.IsNullOrEmpty(systemVariableCommand))
            {
                RibbonUtil.SendStringToExecute(systemVariableCommand, true, false, true, false, null, RibbonItemHost.None, false, true);
            }

            return System.Windows.Data.Binding.DoNothing;

        }


    }

    /// <summary>
    /// Convert shows the button as checked when the value is 0 or more. ConvertBack ignores the
    /// requested state and sends the current Util.XRayModeValue negated, so 60 becomes -60 and -60
    /// becomes 60.
    /// </summary>
    internal class XRayModeToggleButtonConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToDouble(value) >= 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double xrayModeValue = Util.XRayModeValue;
            //XRay toggle button xray -> realistic, realistic -> xray
            RibbonUtil.SendStringToExecute(string.Format("_vsfaceopacity {0} ", xrayModeValue * -1.0), null, RibbonItemHost.None, true);

            return System.Windows.Data.Binding.DoNothing;
        }
    }

    /// <summary>
    /// Checked only for STATUSBAR 2 or 3. ConvertBack ignores the requested state and maps 0↔3 and
    /// 1↔2, so each step flips the checked state: 0 becomes 3 (checked) and 2 becomes 1
    /// (unchecked). Any other value is sent back unchanged.
    /// </summary>
    internal class DrawingStatusBarToggleButtonConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short num = (short)value;
            return num == 2 || num == 3;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The (short)(object) cast needs GetSystemVariable to return a boxed short; any other
            // boxed type throws InvalidCastException.
            short state = (short)(object)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("STATUSBAR");

            if (state == 0)
            {
                state = 3;
            }
            else if (state == 1)
            {
                state = 2;
            }
            else if (state == 2)
            {
                state = 1;
            }
            else if (state == 3)
            {
                state = 0;
            }
           
            RibbonUtil.SendStringToExecute(string.Format("STATUSBAR {0} ", state), null, RibbonItemHost.None, true);
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Checked when PICKSTYLE is 1 or 3. ConvertBack swaps 0↔1 and 2↔3, which flips the lowest bit
    /// and keeps the 2 bit. For example, 3 becomes 2. Unlike the command-based toggles, it writes
    /// the variable directly.
    /// </summary>
    internal class GroupSelectionToggleButtonConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short num = (short)value;
            return num == 1 || num == 3;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short state = (short)(object)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PICKSTYLE");
            if (state == 0)
            {
                state = 1;
            }
            else if (state == 1)
            {
                state = 0;
            }
            else if (state == 2)
            {
                state = 3;
            }
            else if (state == 3)
            {
                state = 2;
            }
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PICKSTYLE",state);
            return System.Windows.Data.Binding.DoNothing;
        }
    }

    /// <summary>
    /// Checked only when GROUPDISPLAYMODE is 2. ConvertBack moves both 0 and 1 to 2 and moves 2 to
    /// 0, so a variable that was 1 before being checked becomes 0 when unchecked. Other values are
    /// written back unchanged.
    /// </summary>
    internal class GroupBoundBoxToggleButtonConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short num = (short)value;
            return num == 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short state = (short)(object)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("GROUPDISPLAYMODE");
            if (state == 0)
            {
                state = 2;                
            }
            else if (state == 1)
            {
                state = 2;
            }
            else if (state == 2)
            {
                state = 0;
            }
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("GROUPDISPLAYMODE", state);
            return System.Windows.Data.Binding.DoNothing;
        }
    }

    /// <summary>
    /// The sign of VSEDGEJITTER holds the on/off state. ConvertBack ignores the requested state and
    /// flips the sign of the current value with _VSEDGEJITTER: 2 becomes -2 and -2 becomes 2. A
    /// value of 0 is sent as 0, so it stays on.
    /// </summary>
    internal class VisualStyleEdgeJitterToggleButtonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (short)value >= 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short sysvarvalue = (short)(object)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VSEDGEJITTER");
            bool turnon = sysvarvalue >= 0 ? true : false;
            RibbonUtil.SendStringToExecute(string.Format("_VSEDGEJITTER {0} ", turnon ? (short)-Math.Abs(sysvarvalue) : (short)Math.Abs(sysvarvalue)), null, RibbonItemHost.None, true);
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Returns the magnitude of a boxed numeric value, keeping its type. A byte is returned as is
    /// because it cannot be negative. Math.Abs throws OverflowException on the minimum value of
    /// short, int, long or sbyte. Any other type, including null, gives Binding.DoNothing.
    /// ConvertBack passes the value through, so the sign is not restored.
    /// </summary>
    internal class ValueToAbsoluteValueConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {            
            if (value is short)
                return Math.Abs((short)value);
            else if (value is decimal)
                return Math.Abs((decimal)value);
            else if (value is double)
                return Math.Abs((double)value);
            else if (value is int)
                return Math.Abs((int)value);
            else if (value is long)
                return Math.Abs((long)value);
            else if (value is sbyte)
                return Math.Abs((sbyte)value);
            else if (value is float)
                return Math.Abs((float)value);
            else if (value is byte)
                return value;
            return System.Windows.Data.Binding.DoNothing;


        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
           return value;

        }
    }

    /// <summary>
    /// The first value is a mode flag and the second is a style. When the flag is 1 the style is
    /// shown; any other flag shows 3. For example, (1, 2) gives 2 and (0, 1) gives 3. Both values
    /// must be boxed shorts, or unboxing throws.
    /// </summary>
    internal class HatchIslandDetectionModeConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length != 2)
            {
                // Exactly two bound values are required; any other count throws.
                throw new NotSupportedException();
            }
            short num = (short)values[0];
            if (num != 1)
            {
                return (short)3;
            }
            else
            {
                return (short)values[1];
            }
        }

        /// <summary>
        /// A chosen 3 writes flag 0 and leaves the style untouched. A chosen 0 to 2 writes flag 1
        /// and that style. Null, a non-short value, or any other number throws
        /// NotSupportedException.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                throw new NotSupportedException();
            if (!(value is short))
                throw new NotSupportedException();
            short num = (short)value;
            object[] conversionBack = new object[2];
            // Both slots start as DoNothing, so a slot that is not assigned below is not written
            // back.
            conversionBack[0] = conversionBack[1] = System.Windows.Data.Binding.DoNothing;
            if (num == 3)
            {
                conversionBack[0] = (short)0;
            }
            else
                if (0 <= num && num <= 2)
            {
                conversionBack[0] = (short)1;
                conversionBack[1] = (short)value;
            }
            else
                throw new NotSupportedException();
            return conversionBack;
        }

    }

    /// <summary>
    /// Works like the edge-jitter converter, but for VSEDGEOVERHANG: ConvertBack sends the current
    /// value with its sign flipped, and 0 stays 0.
    /// </summary>
    internal class VisualStyleEdgeOverhangToggleButtonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (short)value >= 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short sysvarvalue = (short)(object)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VSEDGEOVERHANG");
            bool turnon = sysvarvalue >= 0 ? true : false;
            RibbonUtil.SendStringToExecute(string.Format("_VSEDGEOVERHANG {0} ", turnon ? (short)-Math.Abs(sysvarvalue) : (short)Math.Abs(sysvarvalue)), null, RibbonItemHost.None, true);
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Accepts an INamedValue, whose Value is used, or a boxed int as a LineWeight. Anything else
    /// gives null. It draws a 64 by 16 bitmap through DrawLineWeight and returns null if the handle
    /// is zero. The conversion is one-way.
    /// </summary>
    public class LineWeightImageConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            LineWeight lw = LineWeight.ByLineWeightDefault;
            INamedValue nvalue = value as INamedValue;
            if (nvalue != null)
            {
                lw = (LineWeight)nvalue.Value;
            }
            else if (value is int)
            {
                lw = (LineWeight)value;
            }
            else
                return null;

            IntPtr insptr = Autodesk.AutoCAD.Internal.Utils.DrawLineWeight(lw, 64, 16);
            if (insptr == IntPtr.Zero)
                return null;

            BitmapSource bmsource = Autodesk.Windows.Interop.InteropAdaptiveBitmap.FromHBitmap(insptr, true);
            // Freezing makes the BitmapSource immutable, so WPF can share it across threads.
            bmsource.Freeze();
            return bmsource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Plain property holders with no logic of their own.
    /// </summary>
    internal class FilterItem
    {
        public object Value { get; set; }
    }

    internal class FilterDescription
    {
        public string PropertyName { get; set; }
        public object Value { get; set; }
    }
}
