using Autodesk.AutoCAD.ViewModel.LayoutSwitch;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    /// <summary>
    /// Places the switch bars of the drawing area, made on first use: the file tab bar docked at
    /// the top, below the ribbon, shown while FILETABSTATE is 1, and the layout tab bar docked at
    /// the bottom, which follows the LAYOUTTAB system variable.
    /// </summary>
    internal static class DocumentSwitchServices
    {
        static LayoutSwitchPaletteSet mLayoutSwitch;
        static Windows.PaletteSet mFileTabs;

        internal static DocumentSwitchControl DocumentSwitchControl { get; private set; }

        internal static void PlaceDocumentSwitchControl()
        {
            if (mLayoutSwitch != null)
            {
                mFileTabs.Dock = Windows.DockSides.Top;
                mFileTabs.Visible = (short)Application.GetSystemVariable("FILETABSTATE") == 1;
                mLayoutSwitch.ShowLayoutPaletteSet(true);
                return;
            }

            DocumentSwitchControl = new DocumentSwitchControl();
            mFileTabs = new Windows.PaletteSet("DocumentSwitch") { DockEnabled = Windows.DockSides.Top, Dock = Windows.DockSides.Top };
            mFileTabs.AddVisual("DocumentSwitch", DocumentSwitchControl, true);
            mFileTabs.Visible = (short)Application.GetSystemVariable("FILETABSTATE") == 1;

            mLayoutSwitch = new LayoutSwitchPaletteSet();
            mLayoutSwitch.Initialize();
            Application.SystemVariableChanged += (sender, e) =>
            {
                if (e.Changed && string.Equals(e.Name, "LAYOUTTAB", StringComparison.OrdinalIgnoreCase))
                    mLayoutSwitch.UpdateLayoutTabVisibility((short)Application.GetSystemVariable("LAYOUTTAB") == 1);
                else if (e.Changed && string.Equals(e.Name, "FILETABSTATE", StringComparison.OrdinalIgnoreCase))
                    mFileTabs.Visible = (short)Application.GetSystemVariable("FILETABSTATE") == 1;
            };
        }
    }
}
