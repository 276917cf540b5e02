using System.Windows;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// The assembly's icons (Resources/Images/*.ico) by name.
    /// </summary>
    internal static class ResxImageResource
    {
        /// <summary>
        /// The icon of that name, at its large size or its small one.
        /// </summary>
        public static System.Drawing.Icon GetIcon(string name, bool large)
        {
            var uri = new Uri("/AcWindows;component/Resources/Images/" + name + ".ico", UriKind.Relative);
            using (System.IO.Stream stream = Application.GetResourceStream(uri).Stream)
            {
                return large ? new System.Drawing.Icon(stream, 32, 32) : new System.Drawing.Icon(stream, 16, 16);
            }
        }
    }
}
