/*
 * Combo box whose drop-down is held open while the file-tab data flag disabling current-window
 * binding is set.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ViewModel.DocumentSwitch;

namespace Autodesk.AutoCAD.Windows
{
  internal class DocumentSwitchDropDownComboBox : ComboBox
  {
    static DocumentSwitchDropDownComboBox()
    {
      IsDropDownOpenProperty.OverrideMetadata(typeof(DocumentSwitchDropDownComboBox), new FrameworkPropertyMetadata(false,
        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceDropDownOpen));
    }

    private static object CoerceDropDownOpen(DependencyObject d, object value)
    {
      // Only a close request (false) is coerced back to true under that flag, while an open
      // request passes through unchanged.
      if (FileTabsData.DisableCurrentWindowBinding && !(bool)value)
      {
        return true;
      }
      return value;
    }
  }
}
