// Stand-in for the CAD host's HostApplicationServices: the product's registry roots and folders,
// and the host's file search.
using System.IO;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Fixed product settings, and a FindFile that checks only the given path, not the host's
    /// support folders.
    /// </summary>
    public enum FindFileHint { Default = 0 }

    public class HostApplicationServices
    {
        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        public string UserRegistryProductRootKey { get; set; } = "Software\\Host\\R24.3\\HOST-0001:409";
        public string MachineRegistryProductRootKey { get; set; } = "Software\\Host\\R24.3\\HOST-0001:409";
        public string Program { get; set; } = "HOST";
        public string Product { get; set; } = "Host";
        public string LocalRootFolder { get; set; } = Path.GetTempPath();
        public static Database WorkingDatabase => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
        public string RoamableRootFolder { get; set; } = Path.GetTempPath();

        public string FindFile(string fileName, Database database, FindFileHint hint)
        {
            return File.Exists(fileName) ? Path.GetFullPath(fileName) : "";
        }
    }
}
