namespace Autodesk.AutoCAD.Windows.InfoCenter
{
    /// <summary>
    /// The info center's strings, which are the assembly's strings (ResxResource).
    /// </summary>
    internal static class Resx
    {
        public static string GetString(string name)
        {
            return ResxResource.GetString(name);
        }
    }
}
