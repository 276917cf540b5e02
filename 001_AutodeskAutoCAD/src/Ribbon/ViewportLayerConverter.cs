/*
 * Links layer names to the items shown in a ribbon layer picker for viewports, and applies the
 * user's pick. Convert yields the matching entry from the application's layer collection, a
 * use-current item for ".", or a private placeholder for names not listed. ConvertBack extracts
 * the chosen name and does one of three things: changes the selected objects' layer, sets
 * VIEWPORTLAYER while a command is active, or queues a command that sets it. It returns
 * Binding.DoNothing, so the binding leaves the source untouched.
 */
namespace Autodesk.AutoCAD.Ribbon
{
  class ViewportLayerConverter : System.Windows.Data.IValueConverter
  {
    /// <summary>
    /// A named value or a plain string is accepted, and null or empty yields null. Comparison
    /// ignores case, so "vports" returns the listed "VPorts" item.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      Autodesk.AutoCAD.Windows.Data.INamedValue? nv = value as Autodesk.AutoCAD.Windows.Data.INamedValue;

      string? layerName = null;
      if (nv != null)
        layerName = nv.Name;
      else
        layerName = value as string;

      if (string.IsNullOrEmpty(layerName))
        return null;

      foreach (Autodesk.AutoCAD.Windows.Data.INamedValue val in Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Layers)
      {
        if (String.Compare(val.Name, layerName, StringComparison.OrdinalIgnoreCase) == 0)
        {
          return val;
        }
      }
      // Only checked after the collection had no match. "." means use the current layer.
      if (String.Compare(layerName, ".", StringComparison.OrdinalIgnoreCase) == 0)
      {
        return new ViewportLayerUseCurrentItem();
      }
      return new ViewportLayerItem(layerName);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      string layerName = "";
      string command = "";
      // Anything other than a named value or the use-current item returns UnsetValue before a
      // command is built.
      Autodesk.AutoCAD.Windows.Data.INamedValue? nv = value as Autodesk.AutoCAD.Windows.Data.INamedValue;
      if (nv == null)
      {
        if (value is ViewportLayerUseCurrentItem)
        {
          layerName = ".";
        }
        else
        {
          return System.Windows.DependencyProperty.UnsetValue;
        }
      }
      else
      {
        layerName = nv.Name;
      }

      // Without a selection the pick changes VIEWPORTLAYER. With one, the selected objects get the
      // chosen layer instead.
      if (Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.Count == 0)
      {
        string? cip = null;
        if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != null)
        {
          cip = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandInProgress;
        }
        // If a command is active, the variable is written directly and command remains empty on
        // this path.
        if (!String.IsNullOrEmpty(cip))
        {
          Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("VIEWPORTLAYER", layerName);
        }
        else
        {
          // Layer "VPorts" gives "^R_viewportlayer\nVPorts\n": the command, then the name, each
          // followed by a newline.
          command = String.Format("^R_viewportlayer\n{0}\n", layerName);
        }
      }
      else
      {
        // The trailing empty line finishes the property prompt after the layer, e.g.
        // "^R_chprop\n_layer\nVPorts\n\n".
        command = String.Format("^R_chprop\n_layer\n{0}\n\n", layerName);
      }
      Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.IsContinuing = true;

      RibbonUtil.SendStringToExecute(command, true);

      return System.Windows.Data.Binding.DoNothing;
    }

    /// <summary>
    /// Placeholder for an unlisted name. IsValid and Color consult the working database on every
    /// read rather than caching.
    /// </summary>
    private class ViewportLayerItem
    {
      string mLayerName;

      public ViewportLayerItem(string layerName)
      {
        mLayerName = layerName;
      }

      public string Name
      {
        get { return mLayerName; }
      }

      /// <summary>
      /// False for an empty name or with no working database. Otherwise true only when the layer
      /// table has the name.
      /// </summary>
      public bool IsValid
      {
        get
        {
          if (String.IsNullOrEmpty(mLayerName))
            return false;

          bool bret = false;

          Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
          if (db == null)
            return bret;

          using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
          {
            using (Autodesk.AutoCAD.DatabaseServices.LayerTable table = (Autodesk.AutoCAD.DatabaseServices.LayerTable)trans.GetObject(db.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead))
            {
              if (table.Has(mLayerName))
              {
                bret = true;
              }
            }
            trans.Commit();
          }
          return bret;
        }
      }

      public Autodesk.AutoCAD.Colors.Color Color
      {
        get
        {
          // Black is returned if no working database is open.
          Autodesk.AutoCAD.Colors.Color result = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);
          Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
          if (db == null)
            return result;

          using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
          {
            using (Autodesk.AutoCAD.DatabaseServices.LayerTable table = (Autodesk.AutoCAD.DatabaseServices.LayerTable)trans.GetObject(db.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead))
            {
              string layername = mLayerName;
              // Check if the layer exists.  If not, use layer 0 for its resulting color
              if (table.Has(mLayerName) == false)
                layername = "0";
              using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)trans.GetObject(table[layername], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead))
              {
                result = ltr.Color;
              }
            }
            trans.Commit();
          }
          return result;
        }
      }
    }
  }
}
