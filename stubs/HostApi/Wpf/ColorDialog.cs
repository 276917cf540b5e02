// Stand-in for the CAD host's colour dialog, Autodesk.AutoCAD.Windows.ColorDialog: it keeps the
// colour set; no window of its own, so showing it answers Cancel.
namespace Autodesk.AutoCAD.Windows
{
    public class ColorDialog
    {
        public Colors.Color Color { get; set; } = Colors.Color.FromRgb(255, 255, 255);
        public bool IncludeByBlockByLayer { get; set; }
        public System.Windows.Forms.DialogResult ShowDialog() => System.Windows.Forms.DialogResult.Cancel;
        public bool? ShowModal() => false;
    }
}
