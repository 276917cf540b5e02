/*
 * Binds the center-mark layer dropdown on the ribbon to the CENTERLAYER setting.
 * CenterLayerConverter.Convert turns an incoming name or named value into one of three things: the
 * matching entry from the UIBindings layer collection, a CenterLayerUseCurrentItem for ".", or a
 * private CenterLayerItem for any other name. ConvertBack turns the chosen entry back into a layer
 * name. If objects are selected, it moves them to that layer through chprop. With no selection, it
 * sets CENTERLAYER directly while a command runs, or sends a centerlayer command otherwise. The
 * use-current item raises "Color" whenever the variable or the effective properties change, so its
 * swatch is read again.
 */
namespace Autodesk.AutoCAD.Ribbon
{
  using System;
  using System.Text;
  using System.Windows.Data;
  using Autodesk.Internal.Windows;
  using Autodesk.Windows;
  using System.ComponentModel;

  using Autodesk.AutoCAD.Runtime;
  using Autodesk.AutoCAD.Colors;

  /// <summary>
  /// Use Current layer item
  /// </summary>
  internal class CenterLayerUseCurrentItem : INotifyPropertyChanged
  {
    /// <summary>
    /// Raised only with the property name "Color", from the setter or from either subscribed
    /// source.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Holds the last value given to the Color setter and is compared only there; the getter reads
    /// the database instead.
    /// </summary>
    private Autodesk.AutoCAD.Colors.Color mycolor = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);

    public CenterLayerUseCurrentItem()
    {
      // The CENTERLAYER binding may be absent, so the subscription below is guarded against null.
      Autodesk.AutoCAD.Windows.Data.SystemVariable CclayerSysVar = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["CENTERLAYER"];

      if (CclayerSysVar != null)
      {
        // Any property change on the variable, whichever property it is, leads to a "Color"
        // notification.
        CclayerSysVar.PropertyChanged += new PropertyChangedEventHandler(NotifyColorChanged);
      }

      (Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.EffectivePropertySource.EffectiveProperties as System.ComponentModel.INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(NotifyColorChanged);
    }

    /// <summary>
    /// Nodify the Observer
    /// </summary>
    private void NotifyColorChanged(object sender, PropertyChangedEventArgs e)
    {
      if (this.PropertyChanged != null)
      {
        // Always reports "Color" whatever property changed at the source, so a bound view reads
        // the getter again.
        this.PropertyChanged(this, new PropertyChangedEventArgs("Color"));
      }
    }

    public string Name
    {
      get
      {
        // Text shown for the "." entry comes from the localized resource key "UseCurrent".
        return Autodesk.AutoCAD.Windows.ResxResource.GetString("UseCurrent");
      }
    }

    public Autodesk.AutoCAD.Colors.Color Color
    {
      get
      {
        // Black is returned when there is no working database.
        Color color = Color.FromRgb(0, 0, 0);
        Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
        if (db == null)
        {
          return color;
        }

        // Read-only open-close transaction; the commit only ends it, because nothing is modified.
        using (Autodesk.AutoCAD.DatabaseServices.Transaction transaction = db.TransactionManager.StartOpenCloseTransaction())
        {
          // Reads the layer referenced by the database's Clayer id, so the swatch shows the
          // current layer's color, not a layer named in CENTERLAYER.
          using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord layerTableRecord = transaction.GetObject(db.Clayer, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)
          {
            color = layerTableRecord.Color;
          }
          transaction.Commit();
        }

        return color;
      }
      set
      {
        // Notifies only when the value differs from the last one set; the stored value does not
        // affect what the getter returns.
        if (value != mycolor)
        {
          mycolor = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Color"));
        }
      }
    }
  }

  /// <summary>
  /// Converts the Center mark Layer
  /// </summary>
  internal class CenterLayerConverter : IValueConverter
  {
    /// <summary>
    /// Takes the automation value & converts to the dropdown value
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Accepts either a bound named value or a plain string; anything else ends up as a null
      // name.
      Autodesk.AutoCAD.Windows.Data.INamedValue namedValue = value as Autodesk.AutoCAD.Windows.Data.INamedValue;
      string nameVal = null;
      if (namedValue != null)
      {
        nameVal = namedValue.Name;
      }
      else
      {
        nameVal = value as string;
      }
      // A null or empty name yields null, so the dropdown shows no selection.
      if (string.IsNullOrEmpty(nameVal))
        return null;

      //Try find match in a layer
      foreach (Autodesk.AutoCAD.Windows.Data.INamedValue layer in Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Layers)
      {
        // The match ignores case, so "hidden" returns the existing "Hidden" entry object rather
        // than a new wrapper.
        if (string.Compare(layer.Name, nameVal, StringComparison.OrdinalIgnoreCase) == 0)
          return layer;
      }

      //Check if it Use current
      if (0 == string.Compare(nameVal, ".", StringComparison.OrdinalIgnoreCase))
        return new CenterLayerUseCurrentItem();

      // A name with no matching layer entry, for example one left in CENTERLAYER after its layer
      // is gone, gets a wrapper so it can still be shown.
      return new CenterLayerItem(nameVal);
    }

    /// <summary>
    /// Takes the drop down value & applies it as the layer
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      string layerVal = "";
      string cmdString = "";

      Autodesk.AutoCAD.Windows.Data.INamedValue namedValue = value as Autodesk.AutoCAD.Windows.Data.INamedValue;
      if (namedValue != null)
      {
        layerVal = namedValue.Name;
      }
      else
      {
        // The use-current entry is written back as ".".
        if (value is CenterLayerUseCurrentItem)
        {
          layerVal = ".";
        }
        else
        {
          // Any other value, including a CenterLayerItem, leaves the source unchanged.
          return System.Windows.DependencyProperty.UnsetValue;
        }
      }

      // With an empty selection the setting itself is changed; otherwise the selected objects are
      // re-layered.
      if (Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.Count == 0)
      {
        string strCmd = null;
        if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != null)
        {
          strCmd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandInProgress;
        }
        // While a command is running the variable is set directly, and cmdString stays empty.
        if (!string.IsNullOrEmpty(strCmd))
        {
          Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CENTERLAYER", layerVal);
        }
        else
        {
          // For layer "Hidden" this builds "^R_centerlayer\nHidden\n".
          cmdString = string.Format("^R_centerlayer\n{0}\n", layerVal);
        }
      }
      else
      {
        // For layer "Hidden" this builds "^R_chprop\n_layer\nHidden\n\n"; the final empty line
        // answers chprop's next prompt.
        cmdString = string.Format("^R_chprop\n_layer\n{0}\n\n", layerVal);
      }

      Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.IsContinuing = true;
      // Reached on every path, including the direct SetSystemVariable one, where the empty
      // cmdString is still passed.
      RibbonUtil.SendStringToExecute(cmdString, true, false, false, true, null, RibbonItemHost.Core, true, true);

      // DoNothing keeps the binding from writing to its source; the change arrives only through
      // the command or the system variable.
      return System.Windows.Data.Binding.DoNothing;
    }

    /// <summary>
    /// Wraps a layer name that Convert could not find in the layer collection; every property is
    /// computed on each access.
    /// </summary>
    private class CenterLayerItem
    {
      private string mLayerName;
      public CenterLayerItem(string layerName)
      {
        mLayerName = layerName;
      }

      public string Name
      {
        get
        {
          return mLayerName;
        }
      }

      public bool IsValid
      {
        get
        {
          // An empty name is invalid without touching the database; no working database also gives
          // false.
          if (string.IsNullOrEmpty(mLayerName))
            return false;

          bool isValid = false;
          Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
          if (db == null)
          {
            return isValid;
          }

          using (Autodesk.AutoCAD.DatabaseServices.Transaction transaction = db.TransactionManager.StartOpenCloseTransaction())
          {
            using (Autodesk.AutoCAD.DatabaseServices.LayerTable layerTable = transaction.GetObject(db.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTable)
            {
              // Valid only if the current drawing's layer table has a layer with this name.
              if (layerTable.Has(mLayerName))
              {
                isValid = true;
              }
            }
            transaction.Commit();
          }

          return isValid;
        }
      }

      public Color Color
      {
        get
        {
          // Black is returned when there is no working database.
          Color color = Color.FromRgb(0, 0, 0);
          Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
          if (db == null)
          {
            return color;
          }

          using (Autodesk.AutoCAD.DatabaseServices.Transaction transaction = db.TransactionManager.StartOpenCloseTransaction())
          {
            using (Autodesk.AutoCAD.DatabaseServices.LayerTable layerTable = transaction.GetObject(db.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTable)
            {
              string layerName = mLayerName;
              // A missing layer falls back to layer "0", so a name such as "Old" that no longer
              // exists shows layer 0's color.
              if (!layerTable.Has(mLayerName))
              {
                layerName = "0";
              }

              using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord layerTableRecord = transaction.GetObject(layerTable[layerName], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)
              {
                color = layerTableRecord.Color;
              }
            }
            transaction.Commit();
          }

          return color;
        }
      }
    }
  }
}
