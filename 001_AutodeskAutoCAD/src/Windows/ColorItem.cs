namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// An entry of a colour list.
    /// </summary>
    public class ColorItem
    {
        public Autodesk.AutoCAD.Colors.Color QuadatorColor { get; set; }
    }
}
