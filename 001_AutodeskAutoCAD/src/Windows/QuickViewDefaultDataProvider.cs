/*
 * Gives its instances the default Quick View item list of one control, which is kept in a static
 * field shared by every instance.
 */
using System.Collections.Generic;
using System.Windows;


namespace Autodesk.AutoCAD.Windows
{
  internal class QuickViewDefaultDataProvider
  {
    static QuickViewControl mQVCtrl = null;
    public static void SetUIControl(QuickViewControl qvCtrl)
    {
      mQVCtrl = qvCtrl;
    }
    public List<QuickViewData> GetQvDataList()
    {
      // mQVCtrl is null until SetUIControl has run, so that call must come first.
      return mQVCtrl.QVDataDefaultList;
    }
  }
}
