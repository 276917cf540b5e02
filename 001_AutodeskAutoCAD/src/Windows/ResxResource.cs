using System.Globalization;
using System.Resources;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// The assembly's own strings and objects (Resources/ResxResource.resx), looked up in the
    /// current UI culture. A missing key gives null.
    /// </summary>
    public static class ResxResource
    {
        private static readonly ResourceManager mResourceManager = new ResourceManager("Autodesk.AutoCAD.Windows.ResxResource", typeof(ResxResource).Assembly);

        public static string GetString(string name)
        {
            return mResourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }

        public static object GetObject(string name)
        {
            return mResourceManager.GetObject(name, CultureInfo.CurrentUICulture);
        }
    }
}
