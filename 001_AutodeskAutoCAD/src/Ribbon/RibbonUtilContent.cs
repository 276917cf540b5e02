using System.Diagnostics;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Product facts the ribbon's texts fill in.
    /// </summary>
    public static class RibbonUtilContent
    {
        /// <summary>
        /// The company of the host program, from its version information.
        /// </summary>
        public static string CompanyName => Process.GetCurrentProcess().MainModule?.FileVersionInfo.CompanyName ?? string.Empty;
    }
}
