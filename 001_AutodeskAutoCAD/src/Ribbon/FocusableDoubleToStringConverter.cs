/*
 * Converts between a number and its text for a binding whose text stays empty unless
 * Views2DCommands.IsEnabledDepth is true. Converting back moves keyboard focus off the edit box
 * and onto the drawing view, then hands the text to Views2DCommands for parsing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;


namespace Autodesk.AutoCAD.Ribbon
{
    public class FocusableDoubleToStringConverter : IValueConverter
    {
        public Object Convert(Object value,
                             System.Type targetType,
                             Object parameter,
                             System.Globalization.CultureInfo culture)
        {
            return Application.UIBindings.Views2DCommands.IsEnabledDepth ? Application.UIBindings.Views2DCommands.ConvertDoubleToStr(value, targetType, parameter, culture) : "";
        }

        public Object ConvertBack(Object value,
                                 System.Type targetType,
                                 Object parameter,
                                 System.Globalization.CultureInfo culture)
        {
            // Only the "CheckCurrentFocus" parameter, matched case-insensitively, triggers the
            // focus move; any other parameter, including null, skips it.
            if (parameter != null && String.Compare(parameter.ToString(), "CheckCurrentFocus", StringComparison.OrdinalIgnoreCase) == 0)
            {
                TextBox box = Keyboard.FocusedElement as TextBox;
                if (box != null && box.IsFocused)
                {
                    box.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
            // Runs for every parameter and after any focus move, so focus has left the text box
            // before the parsed value is returned.
            Utils.SetFocusToDwgView();
            return Application.UIBindings.Views2DCommands.ConvertStrToDouble(value, targetType, parameter, culture);
        }
    }
}
