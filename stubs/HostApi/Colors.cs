// Stand-in for the CAD host's Autodesk.AutoCAD.Colors namespace: a colour by its RGB value and its
// text form "R,G,B".
using System;
using System.ComponentModel;
using System.Globalization;

namespace Autodesk.AutoCAD.Colors
{
    [TypeConverter(typeof(ColorConverter))]
    public sealed class Color
    {
        private Color(System.Drawing.Color value) { ColorValue = value; }
        public System.Drawing.Color ColorValue { get; }
        public static Color FromRgb(byte red, byte green, byte blue) => new Color(System.Drawing.Color.FromArgb(red, green, blue));
    }

    public class ColorConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string[] parts = ((string)value).Split(',');
            return Color.FromRgb(byte.Parse(parts[0]), byte.Parse(parts[1]), byte.Parse(parts[2]));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            System.Drawing.Color c = ((Color)value).ColorValue;
            return c.R + "," + c.G + "," + c.B;
        }
    }
}
