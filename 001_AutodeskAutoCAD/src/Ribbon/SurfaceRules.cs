namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// The rules the live-preview context files may test as SurfaceRules; one instance serves
    /// them all.
    /// </summary>
    public class SurfaceRules
    {
        public static SurfaceRules Instance { get; } = new SurfaceRules();
    }
}
