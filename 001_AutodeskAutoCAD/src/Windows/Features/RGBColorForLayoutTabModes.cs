namespace Autodesk.AutoCAD.Windows.Features
{
    /// <summary>
    /// The colours of a tab in each mode, derived from one base colour (0x00BBGGRR): inactive tabs
    /// on the base fading to near white, active ones a quarter lighter, and text black or white,
    /// whichever reads on its background.
    /// </summary>
    internal class RGBColorForLayoutTabModes
    {
        public RGBColorForLayoutTabModes(uint rgbBase)
        {
            InactiveBackGroundRGB = rgbBase;
            InactiveBackGroundGradientBottomRGB = getDefaultGradientBottomRGB(rgbBase);
            ActiveBackGroundRGB = Lighter(rgbBase);
            ActiveBackGroundGradientBottomRGB = getDefaultGradientBottomRGB(ActiveBackGroundRGB);
            InactiveFontRGB = FontFor(InactiveBackGroundRGB);
            ActiveFontRGB = FontFor(ActiveBackGroundRGB);
        }

        public uint InactiveBackGroundRGB { get; }
        public uint InactiveBackGroundGradientBottomRGB { get; }
        public uint ActiveBackGroundRGB { get; }
        public uint ActiveBackGroundGradientBottomRGB { get; }
        public uint InactiveFontRGB { get; }
        public uint ActiveFontRGB { get; }

        static uint getDefaultGradientBottomRGB(uint rgbBase) { return rgbBase | 0xF0F0F0; }

        static uint Lighter(uint rgb)
        {
            uint result = 0;
            for (int shift = 0; shift < 24; shift += 8)
            {
                uint channel = (rgb >> shift) & 0xFF;
                result |= (channel + (255 - channel) / 4) << shift;
            }
            return result;
        }

        static uint FontFor(uint rgb)
        {
            double luminance = 0.299 * (rgb & 0xFF) + 0.587 * ((rgb >> 8) & 0xFF) + 0.114 * ((rgb >> 16) & 0xFF);
            return luminance > 128 ? 0x000000u : 0xFFFFFFu;
        }
    }
}
