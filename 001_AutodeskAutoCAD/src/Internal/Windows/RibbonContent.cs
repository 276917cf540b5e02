using Autodesk.AutoCAD.ViewModel;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Internal.Windows
{
    /// <summary>
    /// Ribbon content the assembly's resources define.
    /// </summary>
    public class RibbonContent
    {
        /// <summary>
        /// The items of the info center's Stay Connected menu (RibbonResources).
        /// </summary>
        public static RibbonItemCollection StayConnectedButtonItems => DataProvider.GetData<RibbonItemCollection>("StayConnectedButtonItems");
    }
}
