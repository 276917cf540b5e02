/*
 * Observable list of color items that notifies bound views of changes.
 */
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.Windows
{
  public class ColorItemCollection : ObservableCollection<ColorItem>
  {
    public ColorItemCollection()
    {
    }
  }
}
