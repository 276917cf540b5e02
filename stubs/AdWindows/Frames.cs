// Stand-in for the CAD host's UI framework, Autodesk.Internal.Windows: the floating frame with its
// command buttons, and the ribbon's composite and placeholder items. Plain: a frame is an empty
// window holding its buttons.
using System.Windows;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows
{
    public class FloatingFrame : Window
    {
        public RibbonCommandItemCollection FrameButtons { get; } = new RibbonCommandItemCollection();
        protected virtual void OnFrameButtonCommand(object parameter) { }
        protected virtual void Expand() { }
        protected virtual void Contract() { }
    }

    public enum RibbonAutoHideMode { None, Focus, Toggle }

    public class RibbonCompositeItem : RibbonItem { }

    public class RibbonPlaceholder : RibbonItem { }
}
