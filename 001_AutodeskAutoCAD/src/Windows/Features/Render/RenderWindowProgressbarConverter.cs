/*
 * Multi-binding converter that turns a render percentage, a boxed float in value[0], into progress
 * text. It falls back to the Text of the TextBlock in value[1] when the percentage is null or
 * unset.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Autodesk.AutoCAD.Windows.Features.Render {
  internal class RenderWindowProgressbarConverter : IMultiValueConverter {
    #region IMultiValueConverter Members

    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture) {
      if (value != null) {
        if (value[0] != null && value[0] != DependencyProperty.UnsetValue) {
          float percent = (float)value[0];
          // Zero shows the initializing string. Otherwise 42.6 formats as "43%" and 1234 as
          // "1,234%".
          if (percent == 0) {
            return ResxResource.GetString("RENDER_WIN_INITIALIZING");
          } else {
            return string.Format("{0:#,0}%", percent);
          }
        } else {
          return (value[1] as TextBlock).Text;
        }
      } else {
        return DependencyProperty.UnsetValue;
      }
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture) {
      throw new NotSupportedException();
    }

    #endregion
  }
}
