namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// The ribbon's palette set: its ribbon control, and whether the ribbon stays enabled while a
    /// modal window is up.
    /// </summary>
    public class RibbonPaletteSet : Autodesk.AutoCAD.Windows.PaletteSet
    {
        public RibbonPaletteSet() : base("Ribbon")
        {
        }

        public Autodesk.Windows.RibbonControl RibbonControl { get; internal set; }

        public bool SuppressDisableRibbonInModal { get; set; }
    }

    /// <summary>
    /// The ribbon's palette set, null until the ribbon is first shown.
    /// </summary>
    public static class RibbonServices
    {
        public static RibbonPaletteSet RibbonPaletteSet { get; private set; }

        /// <summary>
        /// Makes the ribbon's palette set with its ribbon control, once: docked at the top, the
        /// ribbon the host's components use, with its contextual tabs following the tab rules.
        /// </summary>
        public static void CreateRibbonPaletteSet()
        {
            if (RibbonPaletteSet != null)
                return;
            var control = new Autodesk.Windows.RibbonControl();
            Autodesk.Windows.ComponentManager.Ribbon = control;
            RibbonPaletteSet = new RibbonPaletteSet
            {
                RibbonControl = control,
                DockEnabled = Autodesk.AutoCAD.Windows.DockSides.Top,
                Dock = Autodesk.AutoCAD.Windows.DockSides.Top,
            };
            RibbonPaletteSet.AddVisual("Ribbon", control, true);
            SelectionMonitor.Start();
        }
    }
}
