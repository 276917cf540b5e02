using System.Windows;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// The assembly's resource dictionaries, loaded on first use: Resources (Themes/Resources.xaml)
    /// and RibbonResources (Themes/RibbonResources.xaml).
    /// </summary>
    public static class Module
    {
        private static ResourceDictionary mResources;
        private static ResourceDictionary mRibbonResources;

        public static ResourceDictionary Resources => mResources ??= Load("Themes/Resources.xaml");

        public static ResourceDictionary RibbonResources => mRibbonResources ??= Load("Themes/RibbonResources.xaml");

        private static ResourceDictionary Load(string path)
        {
            return new ResourceDictionary { Source = new Uri("/AcWindows;component/" + path, UriKind.Relative) };
        }
    }
}
