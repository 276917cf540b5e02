using Autodesk.AutoCAD.ViewModel.LayoutSwitch;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    /// <summary>
    /// Places the switch bars of the drawing area: the layout tab bar, docked at the bottom and
    /// made on first use, which follows the LAYOUTTAB system variable from then on.
    /// </summary>
    internal static class DocumentSwitchServices
    {
        static LayoutSwitchPaletteSet mLayoutSwitch;

        internal static void PlaceDocumentSwitchControl()
        {
            if (mLayoutSwitch != null)
            {
                mLayoutSwitch.ShowLayoutPaletteSet(true);
                return;
            }

            mLayoutSwitch = new LayoutSwitchPaletteSet();
            mLayoutSwitch.Initialize();
            Application.SystemVariableChanged += (sender, e) =>
            {
                if (e.Changed && string.Equals(e.Name, "LAYOUTTAB", StringComparison.OrdinalIgnoreCase))
                    mLayoutSwitch.UpdateLayoutTabVisibility((short)Application.GetSystemVariable("LAYOUTTAB") == 1);
            };
        }
    }
}
