// Stand-in for the CAD host's namespaces that the code imports without using any of their types
// (interop, geometry, plotting, boundary representation, tool palettes, graphics, HTTP extensions, property inspector): one placeholder
// each, so the imports resolve.
namespace Autodesk.AutoCAD.Interop { internal static class Placeholder { } }
namespace Autodesk.AutoCAD.Interop.Common { internal static class Placeholder { } }
namespace Autodesk.AutoCAD.Geometry { internal static class Placeholder { } }
namespace Autodesk.AutoCAD.PlottingServices { internal static class Placeholder { } }
namespace Autodesk.AutoCAD.BoundaryRepresentation { internal static class Placeholder { } }
namespace Autodesk.AutoCAD.Windows.ToolPalette { internal static class Placeholder { } }
namespace Autodesk.AutoCAD.GraphicsSystem { internal static class Placeholder { } }
namespace Autodesk.AutoCAD.Http.Extensions { internal static class Placeholder { } }
namespace Autodesk.AutoCAD.Internal.PropertyInspector { internal static class Placeholder { } }
