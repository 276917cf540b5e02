/*
 * Wraps an externally supplied IHintItem as a DWG content hint item, copying its name and value
 * once and forwarding icon, thumbnail and command-string requests to it.
 */
using System.Windows.Media;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// This class implements hint items on behalf of clients of the IHintItem interface.
    /// </summary>
    internal class ExtendedHintItem : DwgContentHintItem
    {
        protected IHintItem mExtendedItem { get; set; }

        public ExtendedHintItem(IHintItem hintItem)
        {
            mExtendedItem = hintItem;
            // Name and Value are read once here, so later changes to the wrapped item do not show.
            Name = hintItem.GetName();
            Value = hintItem.GetValue();
        }

        protected override ImageSource CreateItemIcon()
        {
            return mExtendedItem.CreateItemIcon();
        }

        /// <summary>
        /// The base tooltip skips the preview image when this returns null.
        /// </summary>
        protected override ImageSource GetObjectThumbnail()
        {
            return mExtendedItem.GetObjectThumbnail();
        }

        public override string GetCommandExecutableString()
        {
            return mExtendedItem.GetCommandExecutableString();
        }
    }
}
