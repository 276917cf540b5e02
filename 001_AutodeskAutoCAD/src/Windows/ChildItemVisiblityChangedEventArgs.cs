/*
 * Event data saying which child element changed visibility and whether it became visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.Windows
{
    internal class ChildItemVisiblityChangedEventArgs : System.EventArgs
    {
        public bool BecomeVisible { get; set; }
        public UIElement Child { get; set; }

    }
}
