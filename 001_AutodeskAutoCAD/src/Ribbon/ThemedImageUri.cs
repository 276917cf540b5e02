/*
 * ThemedImageUri turns an image path into a Uri. Under the Light theme, "_light" is inserted
 * before the ".xmx" text, so "a/b.xmx" becomes "a/b_light.xmx". Under other themes the string is
 * used unchanged.
 */
using System;
using Autodesk.AutoCAD.Internal;
namespace Autodesk.AutoCAD.Ribbon
{
    internal class ThemedImageUri
    {
        public ThemedImageUri()
        {}
        public Uri this[string value]
        {
            get 
            { 
                Uri uri;
                GetImageSource(value, out uri);
                return uri;
            }
        }
        private void GetImageSource(string str, out Uri uri)
        {
            if (ColorThemeEnum.ColorThemeEnum_Light == ObservableThemedImageSource.Instance.CurrentTheme)
            {
                // If ".xmx" is absent, IndexOf returns -1 and Insert throws
                // ArgumentOutOfRangeException.
                str = str.Insert(str.IndexOf(".xmx", StringComparison.Ordinal), "_light");
            }
            // The single-string Uri constructor needs an absolute URI and throws
            // UriFormatException for a relative one.
            uri = new Uri(str);          
        }
    }
}
