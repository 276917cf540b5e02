/*
 * Provides the brushes for the file tab row, its active and inactive tabs, highlights, text and
 * container as WPF dependency properties whose defaults come from the current theme's palette. The
 * static constructor registers each property once. Every new instance then copies the theme
 * brushes into local values through resetBrushAsDefaultValues. assignColorFromRGB replaces those
 * local values with brushes built from one 24-bit base color: it stores an
 * RGBColorForLayoutTabModes, then derives gradient backgrounds and solid text brushes from its
 * fields. An out-of-range value, or clearColor, puts the theme brushes back.
 */
using Autodesk.AutoCAD.Internal;
using Autodesk.Windows;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System;
using System.ComponentModel;
using Autodesk.AutoCAD.PlottingServices;

namespace Autodesk.AutoCAD.Windows.Features
{
    internal class FileTabsColor : Autodesk.Windows.Themes.ThemeBase
    {
        #region Variable Declarations
        /// <summary>
        /// Each of these fourteen fields is assigned once in the static constructor. Their
        /// registered defaults are the theme brushes current when the type is first used, while
        /// each instance overwrites them with local values.
        /// </summary>
        public static readonly DependencyProperty FileTabsRowBackgroundBrushProperty;
        public static readonly DependencyProperty FileTabsInactiveBackgroundBrushProperty;
        public static readonly DependencyProperty FileTabsInactiveInverseBackgroundBrushProperty;
        public static readonly DependencyProperty FileTabsInnerHighlightBrushProperty;
        public static readonly DependencyProperty FileTabsHighlightBrushProperty;
        public static readonly DependencyProperty FileTabsInverseHighlightBrushProperty;

        public static readonly DependencyProperty FileTabsActiveBackgroundBrushProperty;
        public static readonly DependencyProperty FileTabsActiveInverseBackgroundBrushProperty;
        public static readonly DependencyProperty FileTabsHorizListBoxBackgroundBrushProperty;

        public static readonly DependencyProperty ActiveTextBrushProperty;
        public static readonly DependencyProperty InactiveTextBrushProperty;
        public static readonly DependencyProperty StatusBarTooltipBackgroundBrushProperty;
        public static readonly DependencyProperty ContainerBorderBrushProperty;
        public static readonly DependencyProperty ContainerBackgroundBrushProperty;

        /// <summary>
        /// Holds the per-mode color values derived from the last base color given to
        /// assignColorFromRGB, and the assign helpers read their colors from it. It is null until a
        /// valid color is assigned, and is set to null again after an out-of-range one.
        /// </summary>
        private RGBColorForLayoutTabModes _rgbForAllModes;
        /// <summary>
        /// Captured once by the static constructor and shared by all instances.
        /// resetBrushAsDefaultValues reads CurrentTheme through it on every call, so a reset takes
        /// the brushes of whatever theme is current at that moment.
        /// </summary>
        private static readonly Autodesk.Windows.Palettes.PaletteSettings _paletteSetting;
        #endregion //Variable Declarations
        #region Constructor
        static FileTabsColor()
        {
            _paletteSetting = Autodesk.Windows.Themes.ThemeManager.PaletteSettings;
            // If any theme lookup throws KeyNotFoundException, the registrations after it in this
            // block are skipped and their property fields stay null. The exception is not
            // rethrown.
            try
            {
                // The default for each property is the brush object the current theme returns at
                // registration time, not a value looked up later.
                FileTabsRowBackgroundBrushProperty = RegisterBrushDependencyProperty("FileTabsRowBackgroundBrush",
                                                                                     _paletteSetting.CurrentTheme.FileTabsRowBackgroundBrush);

                FileTabsInactiveBackgroundBrushProperty = RegisterBrushDependencyProperty("FileTabsInactiveBackgroundBrush",
                                                                                     _paletteSetting.CurrentTheme.FileTabsInactiveBackgroundBrush);

                FileTabsInactiveInverseBackgroundBrushProperty = RegisterBrushDependencyProperty("FileTabsInactiveInverseBackgroundBrush",
                                                                                     _paletteSetting.CurrentTheme.FileTabsInactiveInverseBackgroundBrush);

                FileTabsInnerHighlightBrushProperty = RegisterBrushDependencyProperty("FileTabsInnerHighlightBrush",
                                                                                     _paletteSetting.CurrentTheme.FileTabsInnerHighlightBrush);

                FileTabsHighlightBrushProperty = RegisterBrushDependencyProperty("FileTabsHighlightBrush",
                                                                                     _paletteSetting.CurrentTheme.FileTabsHighlightBrush);

                FileTabsInverseHighlightBrushProperty = RegisterBrushDependencyProperty("FileTabsInverseHighlightBrush",
                                                                                     _paletteSetting.CurrentTheme.FileTabsInverseHighlightBrush);

                FileTabsActiveBackgroundBrushProperty = RegisterBrushDependencyProperty("FileTabsActiveBackgroundBrush",
                                                                                     _paletteSetting.CurrentTheme.FileTabsActiveBackgroundBrush);

                FileTabsActiveInverseBackgroundBrushProperty = RegisterBrushDependencyProperty("FileTabsActiveInverseBackgroundBrush",
                                                                                     _paletteSetting.CurrentTheme.FileTabsActiveInverseBackgroundBrush);

                FileTabsHorizListBoxBackgroundBrushProperty = RegisterBrushDependencyProperty("FileTabsHorizListBoxBackgroundBrush",
                                                                                     _paletteSetting.CurrentTheme.FileTabsHorizListBoxBackgroundBrush);

                ActiveTextBrushProperty = RegisterBrushDependencyProperty("ActiveTextBrush",
                                                                                     _paletteSetting.CurrentTheme.ActiveTextBrush);

                InactiveTextBrushProperty = RegisterBrushDependencyProperty("InactiveTextBrush",
                                                                                     _paletteSetting.CurrentTheme.InactiveTextBrush);
                
                StatusBarTooltipBackgroundBrushProperty = RegisterBrushDependencyProperty("StatusBarTooltipBackgroundBrush",
                                                                                     _paletteSetting.CurrentTheme.StatusBarTooltipBackgroundBrush);
                ContainerBorderBrushProperty = RegisterBrushDependencyProperty("ContainerBorderBrush",
                                                                                     _paletteSetting.CurrentTheme.ContainerBorderBrush);
                ContainerBackgroundBrushProperty = RegisterBrushDependencyProperty("ContainerBackgroundBrush",
                                                                                     _paletteSetting.CurrentTheme.ContainerBackgroundBrush);
            }
            catch (KeyNotFoundException) { }
        }
        #endregion //Constructor
        #region Static Methods
        /// <summary>
        /// Passes FileTabsColor as the owner type, so every property is registered against this
        /// class with the given theme brush as its default.
        /// </summary>
        private static DependencyProperty RegisterBrushDependencyProperty(string name, object defaultBrush)
        {
            return Autodesk.Windows.Themes.ThemeBase.RegisterBrushDependencyProperty(name, defaultBrush, typeof(FileTabsColor));
        }
        
        /// <summary>
        /// Create a Solid brush using a 24 bit RGB color value
        /// </summary>
        /// <param name="rgbValue"></param>
        /// <returns></returns>
        static private Brush createSolidBrushFromRGB(uint rgbValue)
        {
            // Any exception while building the color is written to the console and answered with
            // the theme's inactive tab background brush, so callers still receive a brush.
            try
            {
                // BitConverter.GetBytes follows the machine's byte order, and on little-endian
                // hardware bytes[0] is the lowest byte. The value is therefore read as 0xBBGGRR:
                // 0x0000FF gives pure red, 0xFF0000 gives pure blue, and the top byte is ignored.
                byte[] bytes = BitConverter.GetBytes(rgbValue);
                byte r = bytes[0];
                byte g = bytes[1];
                byte b = bytes[2];
                System.Windows.Media.Color bColor = System.Windows.Media.Color.FromRgb(r, g, b);
                return new SolidColorBrush(bColor);
            }
            catch(Exception exception)
            {
                System.Console.WriteLine(exception.Message);
                return Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme.FileTabsInactiveBackgroundBrush;
             }
        }

        /// <summary>
        /// Create a Gradient brush from a range of 24 bit RGB colors
        /// </summary>
        /// <param name="rgbValueTop"></param>
        /// <param name="rgbValueBottom"></param>
        /// <param name="bInverse"></param>
        /// <returns></returns>
        static private Brush createGradientBrushFromRGB(uint rgbValueTop, uint rgbValueBottom, bool bInverse = false)
        {
            //Convert Top color
            byte[] bytes = BitConverter.GetBytes(rgbValueTop);
            // Uses the same byte order as createSolidBrushFromRGB: the lowest byte becomes red and
            // the third byte becomes blue.
            byte r = bytes[0];
            byte g = bytes[1];
            byte b = bytes[2];
            System.Windows.Media.Color topColor = System.Windows.Media.Color.FromRgb(r, g, b);
            //convert bottom color
            bytes = BitConverter.GetBytes(rgbValueBottom);
            r = bytes[0];
            g = bytes[1];
            b = bytes[2];
            System.Windows.Media.Color bottomColor = System.Windows.Media.Color.FromRgb(r, g, b);

            GradientStopCollection Gcollection = new GradientStopCollection();
            // The top colour sits at offset 0 and the bottom colour at offset 1, so with the
            // default points the top colour is drawn at the top edge.
            GradientStop Gstop1 = new GradientStop(topColor, 0.0);
            GradientStop Gstop2 = new GradientStop(bottomColor, 1.0);
            Gcollection.Add(Gstop1);
            Gcollection.Add(Gstop2);
            // With bInverse, the start point moves to the bottom edge and the end point to the
            // top. The top color at offset 0 is then drawn at the bottom, which flips the gradient
            // vertically. x stays 0 in both points, so the gradient is purely vertical.
            System.Windows.Point startPoint = new System.Windows.Point(0.0, (bInverse ? 1.0 : 0.0));
            System.Windows.Point endPoint = new System.Windows.Point(0.0, (bInverse ? 0.0 : 1.0));
            return new LinearGradientBrush(Gcollection, startPoint, endPoint);
        }

        /// <summary>
        /// Create an Inverse Gradient brush from a range of 24 bit RGB colors
        /// </summary>
        /// <param name="rgbValueTop"></param>
        /// <param name="rgbValueBottom"></param>
        /// <returns></returns>
        static private Brush createInverseGradientBrushFromRGB(uint rgbValueTop, uint rgbValueBottom)
        {
            // Takes the same two colors as the normal gradient and draws them from bottom to top,
            // so a tab brush and its inverse variant mirror each other.
            return createGradientBrushFromRGB(rgbValueTop, rgbValueBottom, true);
        }
        #endregion //Static Methods
        #region Instance Methods
        /// <summary>
        /// Copying the theme brushes into local values here lets a new instance show the current
        /// theme, even if that theme differs from the one that supplied the registered defaults.
        /// </summary>
        public FileTabsColor()
        {
            resetBrushAsDefaultValues();
        }

        /// <summary>
        /// Sets all fourteen brushes as local values, replacing any brush produced by
        /// assignColorFromRGB. It does not touch _rgbForAllModes.
        /// </summary>
        public void resetBrushAsDefaultValues()
        {
            // Each assignment reads CurrentTheme afresh through the shared palette settings rather
            // than through a theme object held by this instance.
            FileTabsRowBackgroundBrush                 = _paletteSetting.CurrentTheme.FileTabsRowBackgroundBrush;
            FileTabsInactiveBackgroundBrush            = _paletteSetting.CurrentTheme.FileTabsInactiveBackgroundBrush;
            FileTabsInactiveInverseBackgroundBrush     = _paletteSetting.CurrentTheme.FileTabsInactiveInverseBackgroundBrush;
            FileTabsInnerHighlightBrush                = _paletteSetting.CurrentTheme.FileTabsInnerHighlightBrush;
            FileTabsHighlightBrush                     = _paletteSetting.CurrentTheme.FileTabsHighlightBrush;
            FileTabsInverseHighlightBrush              = _paletteSetting.CurrentTheme.FileTabsInverseHighlightBrush;
            FileTabsActiveBackgroundBrush              = _paletteSetting.CurrentTheme.FileTabsActiveBackgroundBrush;
            FileTabsActiveInverseBackgroundBrush       = _paletteSetting.CurrentTheme.FileTabsActiveInverseBackgroundBrush;
            FileTabsHorizListBoxBackgroundBrush        = _paletteSetting.CurrentTheme.FileTabsHorizListBoxBackgroundBrush;
             
            ActiveTextBrush                            = _paletteSetting.CurrentTheme.ActiveTextBrush;
            InactiveTextBrush                          = _paletteSetting.CurrentTheme.InactiveTextBrush;
            StatusBarTooltipBackgroundBrush            = _paletteSetting.CurrentTheme.StatusBarTooltipBackgroundBrush;
            ContainerBorderBrush                       = _paletteSetting.CurrentTheme.ContainerBorderBrush;
            ContainerBackgroundBrush                   = _paletteSetting.CurrentTheme.ContainerBackgroundBrush;            
        }

        private void assignInactiveFontColorFromBaseColor()
        {
            // Needs _rgbForAllModes to be non-null; assignColorFromRGB stores it just before
            // reaching this helper. Text brushes are solid colors, unlike the gradient
            // backgrounds.
            Brush InactiveFontBrush = createSolidBrushFromRGB(_rgbForAllModes.InactiveFontRGB);
            InactiveTextBrush = InactiveFontBrush;
        }

        private void assignActiveFontColorFromBaseColor()
        {
            Brush ActiveFontBrush = createSolidBrushFromRGB(_rgbForAllModes.ActiveFontRGB);
            ActiveTextBrush           = ActiveFontBrush;
            
        }
        /// <summary>
        /// OR-ing with 0xF0F0F0 turns on the high four bits of every channel and keeps the low
        /// four, pushing each channel toward 255. For example, 0x123456 becomes 0xF2F4F6, while a
        /// channel already at 0xF0 or above is unchanged.
        /// </summary>
        private uint getDefaultGradientBottomRGB(uint rgbBase) { return rgbBase | 0xF0F0F0; }
  
        private void assignInactiveBackgroundColorFromBaseColor()
        {
            // The top of the gradient uses the mode's base background, and the bottom uses its
            // separate gradient-bottom value; both come from _rgbForAllModes.
            uint TopRGB = _rgbForAllModes.InactiveBackGroundRGB;
            uint BottomRGB = _rgbForAllModes.InactiveBackGroundGradientBottomRGB;

            Brush InactiveBrush = createGradientBrushFromRGB(TopRGB,BottomRGB);
            Brush InactiveInverseBrush = createInverseGradientBrushFromRGB(TopRGB,BottomRGB);

            // The row background and the inactive tabs share one brush instance, so the row and an
            // unselected tab show the same gradient.
            FileTabsRowBackgroundBrush                 = InactiveBrush;
            FileTabsInactiveBackgroundBrush            = InactiveBrush;
            FileTabsInactiveInverseBackgroundBrush     = InactiveInverseBrush;
        }

        private void assignActiveOrHighlightBackgroundColorFromBaseColor()
        {
            uint TopRGB = _rgbForAllModes.ActiveBackGroundRGB;
            uint BottomRGB = _rgbForAllModes.ActiveBackGroundGradientBottomRGB;

            Brush ActiveBrush = createGradientBrushFromRGB(TopRGB,BottomRGB);
            Brush ActiveInverseBrush = createInverseGradientBrushFromRGB(TopRGB, BottomRGB);

            // Active background, inner highlight and highlight all receive the same brush, and
            // both inverse properties receive the same inverse brush, so a highlighted tab looks
            // like the active one.
            FileTabsActiveInverseBackgroundBrush = ActiveInverseBrush;
            FileTabsActiveBackgroundBrush = ActiveBrush;
            FileTabsInnerHighlightBrush = ActiveBrush;
            FileTabsHighlightBrush = ActiveBrush;
            FileTabsInverseHighlightBrush = ActiveInverseBrush;
                        
        }
        /// <summary>
        /// Inactive runs before active, but the two helpers set disjoint properties, so the order
        /// does not change the result.
        /// </summary>
        private void assignBackgroundColorFromBaseColor()
        {
            assignInactiveBackgroundColorFromBaseColor();
            assignActiveOrHighlightBackgroundColorFromBaseColor();                            
        }

        private void assignFontColorFromBaseColor()
        {
            assignInactiveFontColorFromBaseColor();
            assignActiveFontColorFromBaseColor();
        }

        /// <summary>
        /// Any value above 0xFFFFFF cannot be a 24-bit color and is treated as a request for the
        /// theme colors. For example, 0x1000000 resets all brushes and clears _rgbForAllModes,
        /// while 0x0000FF builds brushes from that base.
        /// </summary>
        public void assignColorFromRGB(uint rgbLayoutTabBase)
        {
            if (rgbLayoutTabBase > 0xFFFFFF)
            {
                resetBrushAsDefaultValues();
                _rgbForAllModes = null;
                return;
            }
            _rgbForAllModes = null;
            // Must come before the two assign calls below, since every helper they reach reads its
            // color values from _rgbForAllModes.
            _rgbForAllModes = new RGBColorForLayoutTabModes(rgbLayoutTabBase);
            
            // Only the eight background and highlight brushes and the two text brushes change. The
            // horizontal list box background, status bar tooltip and container brushes keep their
            // current values.
            assignBackgroundColorFromBaseColor();
            assignFontColorFromBaseColor();            
        }

        /// <summary>
        /// Puts back the theme brushes but, unlike the out-of-range path of assignColorFromRGB,
        /// leaves _rgbForAllModes holding the last base color.
        /// </summary>
        public void clearColor()
        {
            resetBrushAsDefaultValues();
        }

        #region Properties

        ///<summary>
        ///Gets or sets the Brush used by the interface
        ///</summary>
        [DefaultValue((Brush)null)]
        public Brush ActiveTextBrush
        {
            // The getter returns the local value set by resetBrushAsDefaultValues or an assign
            // helper, and falls back to the registered theme default when none is set. The
            // DefaultValue attribute above is design-time metadata and does not affect this
            // lookup.
            get { return (Brush)GetValue(ActiveTextBrushProperty); }
            set { SetValue(ActiveTextBrushProperty, value); }
        }

        ///<summary>
        ///Gets or sets the Brush used by the interface
        ///</summary>
        [DefaultValue((Brush)null)]
        public Brush InactiveTextBrush
        {
            get { return (Brush)GetValue(InactiveTextBrushProperty); }
            set { SetValue(InactiveTextBrushProperty, value); }
        }

        ///<summary>
        ///Gets or sets the Brush used by the interface
        ///</summary>
        [DefaultValue((Brush)null)]
        public Brush StatusBarTooltipBackgroundBrush
        {
            get { return (Brush)GetValue(StatusBarTooltipBackgroundBrushProperty); }
            set { SetValue(StatusBarTooltipBackgroundBrushProperty, value); }
        }

        ///<summary>
        ///Gets or sets the Brush used by the interface
        ///</summary>
        [DefaultValue((Brush)null)]
        public Brush ContainerBorderBrush
        {
            get { return (Brush)GetValue(ContainerBorderBrushProperty); }
            set { SetValue(ContainerBorderBrushProperty, value); }
        }

        ///<summary>
        ///Gets or sets the Brush used by the interface
        ///</summary>
        [DefaultValue((Brush)null)]
        public Brush ContainerBackgroundBrush
        {
            get { return (Brush)GetValue(ContainerBackgroundBrushProperty); }
            set { SetValue(ContainerBackgroundBrushProperty, value); }
        }

        #region File Tab Colors
        ///<summary>
        ///Gets or sets the Brush used by the interface
        ///</summary>
        [DefaultValue((Brush)null)]
        public Brush FileTabsRowBackgroundBrush
        {
            // After assignColorFromRGB this holds the same brush object as
            // FileTabsInactiveBackgroundBrush, so changing that object in place would change both.
            get { return (Brush)GetValue(FileTabsRowBackgroundBrushProperty); }
            set { SetValue(FileTabsRowBackgroundBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Brush used by the interface
        /// </summary>
        [DefaultValue((Brush)null)]
        public Brush FileTabsInnerHighlightBrush
        {
            get { return (Brush)GetValue(FileTabsInnerHighlightBrushProperty); }
            set { SetValue(FileTabsInnerHighlightBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Brush used by the interface
        /// </summary>
        [DefaultValue((Brush)null)]
        public Brush FileTabsHighlightBrush
        {
            get { return (Brush)GetValue(FileTabsHighlightBrushProperty); }
            set { SetValue(FileTabsHighlightBrushProperty, value); }
        }
        /// <summary>
        /// Gets or sets the Brush used by the interface
        /// </summary>
        [DefaultValue((Brush)null)]
        public Brush FileTabsInverseHighlightBrush
        {
            get { return (Brush)GetValue(FileTabsInverseHighlightBrushProperty); }
            set { SetValue(FileTabsInverseHighlightBrushProperty, value); }
        }

        ///<summary>
        ///Gets or sets the Brush used by the interface
        ///</summary>
        [DefaultValue((Brush)null)]
        public Brush FileTabsActiveBackgroundBrush
        {
            get { return (Brush)GetValue(FileTabsActiveBackgroundBrushProperty); }
            set { SetValue(FileTabsActiveBackgroundBrushProperty, value); }
        }
        /// <summary>
        /// Gets or sets the Brush used by the interface
        /// </summary>
        [DefaultValue((Brush)null)]
        public Brush FileTabsInactiveBackgroundBrush
        {
            get { return (Brush)GetValue(FileTabsInactiveBackgroundBrushProperty); }
            set { SetValue(FileTabsInactiveBackgroundBrushProperty, value); }
        }
        /// <summary>
        /// Gets or sets the Brush used by the interface
        /// </summary>
        [DefaultValue((Brush)null)]
        public Brush FileTabsInactiveInverseBackgroundBrush
        {
            get { return (Brush)GetValue(FileTabsInactiveInverseBackgroundBrushProperty); }
            set { SetValue(FileTabsInactiveInverseBackgroundBrushProperty, value); }
        }

        ///<summary>
        ///Gets or sets the Brush used by the interface
        ///</summary>
        [DefaultValue((Brush)null)]
        public Brush FileTabsActiveInverseBackgroundBrush
        {
            get { return (Brush)GetValue(FileTabsActiveInverseBackgroundBrushProperty); }
            set { SetValue(FileTabsActiveInverseBackgroundBrushProperty, value); }
        }
        ///<summary>
        ///Gets or sets the Brush used by the interface
        ///</summary>
        [DefaultValue((Brush)null)]
        public Brush FileTabsHorizListBoxBackgroundBrush
        {
            get { return (Brush)GetValue(FileTabsHorizListBoxBackgroundBrushProperty); }
            set { SetValue(FileTabsHorizListBoxBackgroundBrushProperty, value); }
        }
        #endregion //File Tab Colors
        #endregion //Properties
        #endregion //Instance Methods
        #region Theme Methods
        /// <summary>
        /// Returns true for every non-null argument and compares no brush values, so any two
        /// instances are equal by this test.
        /// </summary>
        public bool Equals(FileTabsColor theme)
        {
            if (theme == null)
                return false;
            return true;
        }

        internal void UpdateUserPreferences()
        {
        }
        #endregion //Theme Methods
    }
}
