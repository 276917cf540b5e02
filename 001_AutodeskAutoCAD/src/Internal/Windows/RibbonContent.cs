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
        /// The items of the info center's Stay Connected menu (RibbonResources): one for each
        /// ai_open_*_with_product command, which it runs; their texts from the resources.
        /// </summary>
        public static RibbonItemCollection StayConnectedButtonItems
        {
            get
            {
                var items = DataProvider.GetData<RibbonItemCollection>("StayConnectedButtonItems");
                if (items != null && items.Count == 0)
                {
                    foreach (string command in new[] { "ai_open_youtube_with_product", "ai_open_facebook_with_product", "ai_open_twitter_with_product", "ai_open_autocad_blog_with_product" })
                        items.Add(new RibbonButton { Id = command, Text = AutoCAD.Windows.ResxResource.GetString("StayConnected_" + command), CommandHandler = Util.CreateDelegateCommand(() => Util.SendStringToExecute(null, command, true, false, false, false)) });
                }
                return items;
            }
        }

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
