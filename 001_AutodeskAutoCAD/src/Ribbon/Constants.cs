namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// The ribbon's fixed values.
    /// </summary>
    internal static class Constants
    {
    }
}
