// Stand-in for the CAD host's status bar: its tray items and their balloons
// (Autodesk.AutoCAD.Windows), reached through Application.StatusBar. Plain: items are kept in the
// tray's list, which tells of its changes; showing a balloon raises BubbleWindowShown; no window
// of its own. OnMouseDown is the host's side of a click.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Windows
{
    public enum IconType { None, Warning, Error }

    public class StatusBarMouseDownEventArgs : EventArgs { }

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
        public event StatusBarMouseDownEventHandler MouseDown;
        public event Action<TrayItemBubbleWindow> BubbleWindowShown;
        public void ShowBubbleWindow(TrayItemBubbleWindow window) { BubbleWindowShown?.Invoke(window); }
        public void OnMouseDown(StatusBarMouseDownEventArgs e) { MouseDown?.Invoke(this, e); }
    }

    public class StatusBar
    {
        public System.Collections.ObjectModel.ObservableCollection<TrayItem> TrayItems { get; } = new System.Collections.ObjectModel.ObservableCollection<TrayItem>();
    }
}
