// Stand-in for the CAD host's status bar: its tray items and their balloons
// (Autodesk.AutoCAD.Windows), reached through Application.StatusBar. Plain: items are kept in the
// tray's list; a balloon is kept as the item's last one; no window of its own.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Windows
{
    public enum IconType { None, Information, Warning, Error }

    public class StatusBarMouseDownEventArgs : EventArgs
    {
        public System.Windows.Forms.MouseButtons Button { get; set; }
    }

    public delegate void StatusBarMouseDownEventHandler(object sender, StatusBarMouseDownEventArgs e);

    public class TrayItemBubbleWindow
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Text2 { get; set; }
        public string HyperText { get; set; }
        public string HyperLink { get; set; }
        public IconType IconType { get; set; }
    }

    public class TrayItem
    {
        public bool Visible { get; set; }
        public System.Drawing.Icon Icon { get; set; }
        public string ToolTipText { get; set; }
        public TrayItemBubbleWindow LastBubbleWindow { get; private set; }
        public event StatusBarMouseDownEventHandler MouseDown;
        public void ShowBubbleWindow(TrayItemBubbleWindow window) { LastBubbleWindow = window; }
    }

    public class StatusBar
    {
        public List<TrayItem> TrayItems { get; } = new List<TrayItem>();
    }
}
