/*
 * Keeps one shared instance that exposes the active color-control theme for binding. LoadTheme
 * reads the theme dictionary from the data source, takes its "Dark" and "Light" entries and picks
 * the starting theme. SetTheme later switches between the two. LoadTheme must run first, because
 * SetTheme does nothing until the dictionary and both themes are present.
 */
using System.Windows;

namespace ColorControl
{
    public class ColorControlThemeManager : DependencyObject
    {
        /// <summary>
        /// Cached by LoadTheme and null before it runs; SetTheme checks it before switching.
        /// </summary>
        private static ColorControlThemeDictionary mThemeDict;

        public static ColorControlThemeManager Instance => mInstance;

        private static ColorControlThemeManager mInstance = new ColorControlThemeManager();
        public static readonly DependencyProperty CurrentThemeProperty = DependencyProperty.Register("CurrentTheme", typeof(ColorControlTheme), typeof(ColorControlThemeManager), new UIPropertyMetadata(null));
        public ColorControlTheme CurrentTheme
        {
            get { return (ColorControlTheme)GetValue(CurrentThemeProperty); }
            set { SetValue(CurrentThemeProperty, value); }
        }
        public ColorControlTheme DarkTheme { get; set; }

        public ColorControlTheme LightTheme { get; set; }

        public static void LoadTheme(bool initIsDark)
        {
            // load themes from the data source's theme dictionary
            mThemeDict = Autodesk.AutoCAD.ViewModel.DataSource.Instance.ColorControlThemeDictionary;
            if (mThemeDict != null && mThemeDict.ContainsKey("Dark"))
            {
                Instance.DarkTheme = mThemeDict["Dark"];
            }
            if (mThemeDict != null && mThemeDict.ContainsKey("Light"))
            {
                Instance.LightTheme = mThemeDict["Light"];
            }
            // If the requested entry was absent from the dictionary, CurrentTheme becomes null, or
            // keeps an earlier theme object set by a previous load.
            Instance.CurrentTheme = initIsDark ? Instance.DarkTheme : Instance.LightTheme;
        }

        public static void SetTheme(bool isDark)
        {
            // Switching requires both themes, so that a call here never sets CurrentTheme to null.
            if (mThemeDict != null && Instance.DarkTheme != null && Instance.LightTheme != null)
            {
                Instance.CurrentTheme = isDark ? Instance.DarkTheme : Instance.LightTheme;
            }
        }
    }
}
