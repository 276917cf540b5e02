/*
 * Event data naming a child element and whether it is becoming visible.
 */
namespace Autodesk.AutoCAD.Windows.BlockStream
{
    public class ChildItemVisiblityChangedEventArgs : System.EventArgs
    {
        public bool BecomeVisible { get; set; }
        public System.Windows.UIElement Child { get; set; }
    }
}
