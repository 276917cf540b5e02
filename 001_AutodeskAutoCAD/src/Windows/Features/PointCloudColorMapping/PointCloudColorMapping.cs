using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Diagnostics;

namespace Autodesk.AutoCAD.Windows.Features.PointCloudColorMapping {
  [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  [DebuggerNonUserCode]
  internal class PointCloudColorMapping {
    private static ResourceManager resourceMan;

    private static CultureInfo resourceCulture;

    internal PointCloudColorMapping() {
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static ResourceManager ResourceManager {
      get {
        if (object.ReferenceEquals(resourceMan, null)) {
          ResourceManager temp = new ResourceManager("Autodesk.AutoCAD.Windows.Features.PointCloudColorMapping.PointCloudColorMapping", typeof(PointCloudColorMapping).Assembly);
          resourceMan = temp;
        }
        return resourceMan;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static CultureInfo Culture {
      get {
        return resourceCulture;
      }
      set {
        resourceCulture = value;
      }
    }

    internal static string AddColor {
      get {
        return ResourceManager.GetString("AddColor", resourceCulture);
      }
    }

    internal static string Building {
      get {
        return ResourceManager.GetString("Building", resourceCulture);
      }
    }

    internal static string Createdneverclassified {
      get {
        return ResourceManager.GetString("Createdneverclassified", resourceCulture);
      }
    }

    internal static string DeleteColor {
      get {
        return ResourceManager.GetString("DeleteColor", resourceCulture);
      }
    }

    internal static string DeleteColorScheme {
      get {
        return ResourceManager.GetString("DeleteColorScheme", resourceCulture);
      }
    }

    internal static string DeleteColorSchemes {
      get {
        return ResourceManager.GetString("DeleteColorSchemes", resourceCulture);
      }
    }

    internal static string EditColor {
      get {
        return ResourceManager.GetString("EditColor", resourceCulture);
      }
    }

    internal static string Ground {
      get {
        return ResourceManager.GetString("Ground", resourceCulture);
      }
    }

    internal static string HighVegetation {
      get {
        return ResourceManager.GetString("HighVegetation", resourceCulture);
      }
    }

    internal static string LowPointnoise {
      get {
        return ResourceManager.GetString("LowPointnoise", resourceCulture);
      }
    }

    internal static string LowVegetation {
      get {
        return ResourceManager.GetString("LowVegetation", resourceCulture);
      }
    }

    internal static string MediumVegetation {
      get {
        return ResourceManager.GetString("MediumVegetation", resourceCulture);
      }
    }

    internal static string ModelKeypointmasspoint {
      get {
        return ResourceManager.GetString("ModelKeypointmasspoint", resourceCulture);
      }
    }

    internal static string OverlapPoints {
      get {
        return ResourceManager.GetString("OverlapPoints", resourceCulture);
      }
    }

    internal static string RerampColors {
      get {
        return ResourceManager.GetString("RerampColors", resourceCulture);
      }
    }

    internal static string Reserved {
      get {
        return ResourceManager.GetString("Reserved", resourceCulture);
      }
    }

    internal static string ReverseColorOrder {
      get {
        return ResourceManager.GetString("ReverseColorOrder", resourceCulture);
      }
    }

    internal static string Unclassified {
      get {
        return ResourceManager.GetString("Unclassified", resourceCulture);
      }
    }

    internal static string Water {
      get {
        return ResourceManager.GetString("Water", resourceCulture);
      }
    }
  }
}
