using System.Windows.Media;

namespace Autodesk.AutoCAD.Windows.Features.PointCloud.PointCloudColorMapping
{
    /// <summary>
    /// One band of a colour ramp: its colour and the values it covers.
    /// </summary>
    public struct ColorRange
    {
        public Color RangeColor { get; set; }
        public double RangeStart { get; set; }
        public double RangeEnd { get; set; }
    }

    /// <summary>
    /// The numbers of bands a colour ramp may have, from the fewest to the most.
    /// </summary>
    internal static class Ramp
    {
        internal static readonly int[] intervals = { 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };
    }

    /// <summary>
    /// Lets the user pick a colour in the host's colour dialog; null when it is cancelled.
    /// </summary>
    internal static class ColorSelector
    {
        internal static Color? SelectColor(Color? initial)
        {
            var dialog = new Autodesk.AutoCAD.Windows.ColorDialog();
            if (initial.HasValue)
                dialog.Color = Autodesk.AutoCAD.Colors.Color.FromRgb(initial.Value.R, initial.Value.G, initial.Value.B);
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return null;
            System.Drawing.Color chosen = dialog.Color.ColorValue;
            return Color.FromRgb(chosen.R, chosen.G, chosen.B);
        }
    }

    /// <summary>
    /// Values written in the drawing's units and precision (LUPREC).
    /// </summary>
    internal static class UnitUtils
    {
        internal static string DoubleToString(double value)
        {
            return Autodesk.AutoCAD.Runtime.Converter.DistanceToString(value, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Current,
                Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("LUPREC") ?? 4));
        }
    }

    /// <summary>
    /// The colour schemes of the point cloud colour mapping, by name.
    /// </summary>
    public class PointCloudMap
    {
        public List<string> SchemeNames { get; } = new List<string>();

        public bool HasSchemeName(string name)
        {
            return SchemeNames.Exists(scheme => string.Equals(scheme, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
