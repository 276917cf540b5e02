using Autodesk.AutoCAD.AcInfoCenterConn;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Helpers the ribbon and the info center share.
    /// </summary>
    public static class RibbonUtil
    {
        /// <summary>
        /// Reads a value under rootKey\subKey, converted to the type of the default; the default
        /// when the key or value is missing. The reading is CommCntrAcCon's.
        /// </summary>
        public static object ReadProperty(RegistryKey rootKey, string subKey, string name, object value)
        {
            return new CommCntrAcCon().ReadProperty(rootKey, subKey, name, value);
        }
    }
}
