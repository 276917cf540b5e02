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

        /// <summary>
        /// The object the ribbon resources (or, without ribbonResources, the assembly's other
        /// resources) hold under the key; null when it is missing or of another type.
        /// </summary>
        public static T GetControlFromResource<T>(string key, bool ribbonResources) where T : class
        {
            return ribbonResources ? DataProvider.GetData<T>(key) : DataProvider.GetResource<T>(key);
        }
    }
}
