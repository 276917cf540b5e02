/*
 * Defines the APPSTORE command, which opens the home page URL from ExchangeSettings through the
 * shell so the default browser shows it, and does nothing when that URL is null or empty.
 */
using System.Diagnostics;
using System.Web;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ExchangeServices
{
    internal class Commands
    {
        [CommandMethod("APPSTORE", CommandFlags.Transparent | CommandFlags.NoOem | CommandFlags.NoUndoMarker | CommandFlags.NoBlockEditor | CommandFlags.NoActionRecording)]
        public static void OpenExchangeHomePage()
        {
            string url = ExchangeSettings.Instance.HomePageUrl;
            if (!string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(url))
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.FileName = url;
                Process.Start(startInfo);
            }
        }

        /// <summary>
        /// Encodes everything from the first '?' onward, the '?' included, and keeps the part
        /// before it as is: "a?b=c" becomes "a%3fb%3dc". Null or empty input gives null, and a URL
        /// without '?' comes back unchanged.
        /// </summary>
        private static string EncodeQueryString(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            int index = url.IndexOf('?');
            if (index < 0) return url;
            string queryString = url.Substring(index);
            return url.Substring(0, index) + HttpUtility.UrlEncode(queryString);
        }
    }
}
