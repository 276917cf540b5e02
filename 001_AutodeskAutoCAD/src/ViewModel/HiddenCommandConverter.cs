/*
 * Passes a Command through, marking it hidden and setting its Synchronous flag from the converter
 * parameter string.
 */
using System.Globalization;
using System.Windows.Data;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel;

internal class HiddenCommandConverter : IValueConverter
{
    public object Convert(object value, Type typeTarget, object synchFlag, CultureInfo culture)
    {
        Command cmd = value as Command;
        if (cmd != null)
        {
            bool isSync = true;

            // TryParse sets isSync to false on an unparsable string, so only a missing parameter
            // keeps the true default.
            if (synchFlag != null)
                bool.TryParse((string)synchFlag, out isSync);

            cmd.Hidden = true;
            cmd.Synchronous = isSync;
        }

        return cmd;
    }

    public object ConvertBack(object value, Type typeTarget, object param, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
