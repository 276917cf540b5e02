using Autodesk.AutoCAD.AcInfoCenterConn;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Helpers the ribbon and the info center share.
    /// </summary>
    public static class RibbonUtil
    {
        /// <summary>
        /// Reads a value under rootKey\subKey, converted to the type of the default; the default
        /// when the key or value is missing. The reading is CommCntrAcCon's.
        /// </summary>
        public static object ReadProperty(RegistryKey rootKey, string subKey, string name, object value)
        {
            return new CommCntrAcCon().ReadProperty(rootKey, subKey, name, value);
        }

        /// <summary>
        /// Sends a command line to the active drawing.
        /// </summary>
        public static void SendStringToExecute(string command)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.SendStringToExecute(command + " ", true, false, false);
        }

        public static Autodesk.AutoCAD.Customization.RibbonAutoHideMode ConvertRibbonAutoHideMode(Autodesk.Internal.Windows.RibbonAutoHideMode mode)
        {
            return (Autodesk.AutoCAD.Customization.RibbonAutoHideMode)Enum.Parse(typeof(Autodesk.AutoCAD.Customization.RibbonAutoHideMode), mode.ToString());
        }

        public static Autodesk.AutoCAD.Customization.RibbonLockModes ConvertRibbonLockModes(Autodesk.Windows.RibbonLockModes modes)
        {
            return (Autodesk.AutoCAD.Customization.RibbonLockModes)(int)modes;
        }

        /// <summary>
        /// Copies the ribbon's own settings into the workspace's ribbon root.
        /// </summary>
        public static void CopyRibbonControlProperties(Autodesk.Windows.RibbonControl ribbonControl, Autodesk.AutoCAD.Customization.WSRibbonRoot workspaceRoot)
        {
            workspaceRoot.ShowPanelTitleInHorizontalOrientation = ribbonControl.ShowPanelTitleInHorizontalRibbon;
            workspaceRoot.ShowPanelTitleInVerticalOrientation = ribbonControl.ShowPanelTitleInVerticalRibbon;
            workspaceRoot.AutoHideMode = ConvertRibbonAutoHideMode(ribbonControl.AutoHideMode);
            workspaceRoot.LockMode = ConvertRibbonLockModes(ribbonControl.LockMode);
        }

        public static void CopyRibbonPanelProperties(Autodesk.Windows.RibbonPanel panel, Autodesk.AutoCAD.Customization.WSRibbonPanelSourceReference panelReference)
        {
            panelReference.Show = panel.IsVisible;
        }

        /// <summary>
        /// A ribbon id of a menu group's element, "MENUGROUP.ID"; SplitId takes it apart again.
        /// </summary>
        public static string FormatId(string menuGroup, string id)
        {
            return menuGroup + "." + id;
        }

        public static void SplitId(string formattedId, out string menuGroup, out string id)
        {
            int dot = formattedId.IndexOf('.');
            menuGroup = dot < 0 ? string.Empty : formattedId.Substring(0, dot);
            id = formattedId.Substring(dot + 1);
        }
    }
}
