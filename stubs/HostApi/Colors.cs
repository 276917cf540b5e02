// Stand-in for the CAD host's Autodesk.AutoCAD.Colors namespace: a colour by its RGB value and its
// text form "R,G,B".
using System;
using System.ComponentModel;
using System.Globalization;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 0xC0, ByBlock = 0xC1, ByColor = 0xC2, ByAci = 0xC3, Foreground = 0xC5, None = 0xC8 }

    public enum TransparencyMethod { ByLayer = 0, ByBlock = 1, ByAlpha = 2, ErrorValue = 3 }

    // A colour: by layer, by block, an index colour or a true colour, with an optional book name.
    [TypeConverter(typeof(ColorConverter))]
    public sealed class Color
    {
        private Color(ColorMethod method, short index, System.Drawing.Color value) { ColorMethod = method; ColorIndex = index; ColorValue = value; }
        public System.Drawing.Color ColorValue { get; }
        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }
        public byte Red => ColorValue.R;
        public byte Green => ColorValue.G;
        public byte Blue => ColorValue.B;
        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;
        public bool IsByColor => ColorMethod == ColorMethod.ByColor;
        public bool IsByAci => ColorMethod == ColorMethod.ByAci;
        public bool IsNone => ColorMethod == ColorMethod.None;
        public string BookName { get; private set; } = "";
        public string ColorName { get; private set; } = "";
        public bool HasBookName => BookName.Length > 0;

        public static Color FromRgb(byte red, byte green, byte blue) => new Color(ColorMethod.ByColor, -1, System.Drawing.Color.FromArgb(red, green, blue));
        /// <summary>
        /// An index colour carries no RGB value here, so Red, Green and Blue read 0, unlike the
        /// host, whose index colours report their palette colour.
        /// </summary>
        public static Color FromColorIndex(ColorMethod method, short index) => new Color(method, index, System.Drawing.Color.Empty);

        public override bool Equals(object obj) => obj is Color other && other.ColorMethod == ColorMethod && other.ColorIndex == ColorIndex && other.ColorValue.ToArgb() == ColorValue.ToArgb();
        public override int GetHashCode() => ((int)ColorMethod << 16) ^ ColorIndex ^ ColorValue.ToArgb();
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
