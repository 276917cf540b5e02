// Stand-in for the CAD host's UI framework, Autodesk.Windows: ribbon items, their collections
// and controls, the component manager and the task dialog. Plain: properties keep what is set,
// collections hold what is added.
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.Windows
{
    public class RibbonItem
    {
        public string Id { get; set; }
        public string UID { get; set; }
        public string Text { get; set; }
        public double Width { get; set; } = double.NaN;
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public object ToolTip { get; set; }
    }

    public class RibbonCommandItem : RibbonItem
    {
        public ICommand CommandHandler { get; set; }
    }

    public class RibbonButton : RibbonCommandItem
    {
    }

    public class RibbonMenuItem : RibbonButton
    {
    }

    public class RibbonSeparator : RibbonItem
    {
    }

    public class RibbonItemCollection : ObservableCollection<RibbonItem>
    {
        public void CopyFrom(System.Collections.Generic.IEnumerable<RibbonItem> items)
        {
            foreach (RibbonItem item in items) Add(item);
        }
    }

    public class RibbonItemControl : ContentControl
    {
    }

    public static class TaskDialog
    {
        public static ImageSource DefaultWindowIcon { get; set; }
    }

    public static class ComponentManager
    {
        public static PaletteMgr InfoCenterPaletteManager { get; } = new PaletteMgr();
        public static InfoToolbar InfoCenterToolBar { get; private set; }
        public static object InfoCenterToolBarHost { get; private set; }

        public static void CreateInfoCenter(IntPtr parent, ICommunicationCenterConnector connector)
        {
            InfoCenterToolBar = new InfoToolbar();
        }

        public static void CreateExchangeInfoCenter(IntPtr parent, ICommunicationCenterConnector connector)
        {
            InfoCenterToolBar = new InfoToolbar();
        }

        public static void ShowClicUI() { }
    }
}
