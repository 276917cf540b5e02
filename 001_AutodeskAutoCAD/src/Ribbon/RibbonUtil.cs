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
            SendStringToExecute(command, true);
        }

        public static void SendStringToExecute(string command, bool activate)
        {
            SendStringToExecute(command, activate, false, true, false, null, null, Autodesk.Internal.Windows.RibbonItemHost.None, false, false);
        }

        public static void SendStringToExecute(string command, object tag, Autodesk.Internal.Windows.RibbonItemHost host, bool cancelRunning)
        {
            SendStringToExecute(command, true, false, true, false, tag, null, host, cancelRunning, false);
        }

        public static void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand, bool isMenuMacro, object tag, Autodesk.Internal.Windows.RibbonItemHost host, bool cancelRunning, bool logUsage)
        {
            SendStringToExecute(command, activate, wrapUpInactiveDoc, echoCommand, isMenuMacro, tag, null, host, cancelRunning, logUsage);
        }

        /// <summary>
        /// Sends the command line to the active drawing, first cancelling the running command when
        /// asked; a menu macro goes as one, with its ^C cancels and its control characters as the
        /// host reads them. A usage entry records what sends it (host) when logUsage is set.
        /// </summary>
        public static void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand, bool isMenuMacro, object tag, object source, Autodesk.Internal.Windows.RibbonItemHost host, bool cancelRunning, bool logUsage)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null || string.IsNullOrEmpty(command))
                return;
            if (logUsage)
                Util.CIPClickedLog(host + " " + command);
            if (isMenuMacro)
            {
                Autodesk.AutoCAD.Internal.Utils.SendMenuStringToExecute(doc, command, activate);
                return;
            }
            doc.SendStringToExecute((cancelRunning ? "\x03\x03" : "") + command, activate, wrapUpInactiveDoc, echoCommand);
        }

        /// <summary>
        /// A menu text without its access key marks: "_File" gives "File", "__" gives "_".
        /// </summary>
        public static string RemoveAccessKey(string text)
        {
            if (text == null)
                return null;
            var result = new System.Text.StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '_' && i + 1 < text.Length && text[i + 1] == '_')
                {
                    result.Append('_');
                    i++;
                }
                else if (text[i] != '_')
                {
                    result.Append(text[i]);
                }
            }
            return result.ToString();
        }

        public static Autodesk.AutoCAD.Colors.TransparencyMethod GetTransparencyEnum(Autodesk.AutoCAD.Windows.Data.TransparencyItem item)
        {
            return item?.Method ?? Autodesk.AutoCAD.Colors.TransparencyMethod.ErrorValue;
        }

        /// <summary>
        /// A transparency from its text: the ByLayer or ByBlock name, or a percentage (0 to 90).
        /// </summary>
        public static object GetTransparencyValue(string text)
        {
            if (string.Equals(text, Autodesk.AutoCAD.Runtime.Utilities.GetReservedString(Autodesk.AutoCAD.DatabaseServices.ReservedStringEnumType.ByLayer, true), StringComparison.OrdinalIgnoreCase))
                return new Autodesk.AutoCAD.Windows.Data.TransparencyItem(Autodesk.AutoCAD.Colors.TransparencyMethod.ByLayer, 255);
            if (string.Equals(text, Autodesk.AutoCAD.Runtime.Utilities.GetReservedString(Autodesk.AutoCAD.DatabaseServices.ReservedStringEnumType.ByBlock, true), StringComparison.OrdinalIgnoreCase))
                return new Autodesk.AutoCAD.Windows.Data.TransparencyItem(Autodesk.AutoCAD.Colors.TransparencyMethod.ByBlock, 255);
            if (!int.TryParse(text, out int percent) || percent < 0 || percent > 90)
                return new Autodesk.AutoCAD.Windows.Data.TransparencyItem(Autodesk.AutoCAD.Colors.TransparencyMethod.ErrorValue, 0);
            return new Autodesk.AutoCAD.Windows.Data.TransparencyItem(Autodesk.AutoCAD.Colors.TransparencyMethod.ByAlpha, (byte)Math.Round(255 * (100 - percent) / 100.0));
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
