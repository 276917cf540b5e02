// Stand-in for the CAD host's palette window, Autodesk.AutoCAD.Windows.PaletteSet: a named set of
// visuals that keeps what is set; no window of its own. Setting Size raises SizeChanged, showing
// or hiding it StateChanged.
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// Visible raises StateChanged only on a real change, while every Size set raises SizeChanged,
    /// even with an unchanged size.
    /// </summary>
    [Flags]
    public enum DockSides { None = 0, Left = 0x1000, Right = 0x2000, Top = 0x4000, Bottom = 0x8000 }

    [Flags]
    public enum PaletteSetStyles { ShowPropertiesMenu = 0x2, ShowAutoHideButton = 0x4, NameEditable = 0x10, Snappable = 0x20 }

    public enum StateEventIndex { Show, Hide }

    public class PaletteSetStateEventArgs : EventArgs
    {
        public PaletteSetStateEventArgs(StateEventIndex newState) { NewState = newState; }
        public StateEventIndex NewState { get; }
    }

    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);

    public class PaletteSetSizeEventArgs : EventArgs
    {
        /// <summary>
        /// Height is dropped, unlike the host's args, which also carry it.
        /// </summary>
        public PaletteSetSizeEventArgs(double width, double height) { Width = width; }
        public double Width { get; }
    }

    public delegate void PaletteSetSizeEventHandler(object sender, PaletteSetSizeEventArgs e);

    public class PaletteSet
    {
        private System.Drawing.Size size;

        public PaletteSet(string name) { Name = name; }
        public PaletteSet(string name, Guid toolId) : this(name) { }
        public PaletteSet(string name, string command, Guid toolId) : this(name, toolId) { }

        public string Name { get; set; }
        private bool visible;

        // Showing or hiding the set raises StateChanged.
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value) return;
                visible = value;
                StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide));
            }
        }

        public System.Drawing.Size DeviceIndependentMinimumSize { get; set; }
        public event PaletteSetStateEventHandler StateChanged;
        public event EventHandler PaletteSetDestroy;
        public DockSides DockEnabled { get; set; }
        public DockSides Dock { get; set; }
        public PaletteSetStyles Style { get; set; }

        public System.Drawing.Size Size
        {
            get { return size; }
            set { size = value; SizeChanged?.Invoke(this, new PaletteSetSizeEventArgs(value.Width, value.Height)); }
        }

        public event PaletteSetSizeEventHandler SizeChanged;

        /// <summary>
        /// The visual is ignored, unlike the host, which adds it as a palette.
        /// </summary>
        public void AddVisual(string name, Visual control, bool bResizeContentToPaletteSize) { }
        public void AddVisual(string name, Visual control) => AddVisual(name, control, true);
    }
}
