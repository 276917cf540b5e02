// Stand-in for the CAD host's palette window, Autodesk.AutoCAD.Windows.PaletteSet: a named set
// that keeps what is set; no window of its own.
namespace Autodesk.AutoCAD.Windows
{
    public class PaletteSet
    {
        public PaletteSet(string name) { Name = name; }
        public string Name { get; set; }
        public bool Visible { get; set; }
    }
}
