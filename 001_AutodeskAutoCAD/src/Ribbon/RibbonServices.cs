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
    }
}
