/*
 * Taskbar progress converter. With a false bool parameter it maps a float percentage to
 * Indeterminate at zero and Normal otherwise. With a true parameter it returns the percentage as a
 * 0–1 fraction, throttled through _lastTime and _lastValue.
 */
using System.Windows.Data;
using System;
using System.Windows.Shell;
using System.Globalization;
using System.Windows;

namespace Autodesk.AutoCAD.Windows.Features.Render {
  internal sealed class RenderWindowTaskbarConverter : IValueConverter {
    DateTime _lastTime = DateTime.MinValue;
    double _lastValue;

    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      if (parameter is bool) {
        if (!(bool)parameter) {
          if (value is float) {
            float percent = (float)value;
            return percent == 0 ? TaskbarItemProgressState.Indeterminate : TaskbarItemProgressState.Normal;
          }
        } else {
          if (value is float) {
            float percent = (float)value;
            double val = percent / 100;
            // The stored fraction changes only after 500 ms or a jump above 0.1, so 40% then 45%
            // within 500 ms keeps returning 0.40.
            if (DateTime.Now - _lastTime > TimeSpan.FromMilliseconds(500) || Math.Abs(val - _lastValue) > 0.1) {
              _lastTime = DateTime.Now;
              _lastValue = val;
            }
            return _lastValue;
          }
        }
      }
      // Reached when the parameter is not a bool or the value is not a float.
      return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotSupportedException();
    }

    #endregion
  }
}
