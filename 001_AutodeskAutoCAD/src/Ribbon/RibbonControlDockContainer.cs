using System.Windows.Controls;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// The root of a window that holds the ribbon control when the ribbon is docked.
    /// </summary>
    public class RibbonControlDockContainer : Decorator
    {
    }
}
