// Stand-in for the CAD host's application visuals: the application icon (none here).
using System.Windows.Media;

namespace Autodesk.AutoCAD.Windows
{
    public static class Visuals
    {
        public static ImageSource ApplicationIcon { get; set; }
    }
}
