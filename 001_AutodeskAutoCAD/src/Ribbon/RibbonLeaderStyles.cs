/*
 * Holds the ribbon converters behind multileader settings. DropdownTransparencyConverter maps a
 * transparency item to a RibbonCommandButton built from its TransparencyMethod number. In the
 * other direction, it maps a button's user data back to a ByLayer, ByBlock or "0" transparency
 * value. MleaderLayerConverter binds the multileader layer dropdown to MLEADERLAYER. Its Convert
 * resolves a name to an existing layer entry, to a MleaderLayerUseCurrentItem for ".", or to a
 * MleaderLayerItem wrapper. Its ConvertBack sends chprop when the selection contains MLeader
 * objects. Otherwise it sets MLEADERLAYER directly during a running command or sends an
 * mleaderlayer command. The use-current item raises "Color" whenever MLEADERLAYER or the effective
 * properties change.
 */
namespace Autodesk.AutoCAD.Ribbon
{
  using System;
  using System.Linq;
  using System.Text;
  using System.Windows.Data;
  using Autodesk.Internal.Windows;
  using Autodesk.Windows;
  using System.ComponentModel;

  using Autodesk.AutoCAD.Runtime;
  using Autodesk.AutoCAD.Colors;
  /// <summary>
  /// A converter to turn the transparency item to and back from the dropdown control
  /// </summary>
  internal class DropdownTransparencyConverter : IValueConverter
  {
    /// <summary>
    /// Convert to the drop down value
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // A null source yields null, so the dropdown shows no selection.
      if (value == null)
      {
        return null;
      }

      // Any non-null value is cast to TransparencyItem without a type check, so another type
      // throws here.
      Autodesk.AutoCAD.Colors.TransparencyMethod method = RibbonUtil.GetTransparencyEnum((Autodesk.AutoCAD.Windows.Data.TransparencyItem)value);
      // ErrorValue, and any fall-through, returns null instead of a button.
      if (method != Autodesk.AutoCAD.Colors.TransparencyMethod.ErrorValue)
      {
        // The enum's numeric value, converted to a short, is what the created button carries.
        return new RibbonCommandButton(System.Convert.ToInt16(method));
      }

      return null;
    }

    /// <summary>
    /// Convert back to the AutoCAD Named Value to use
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Expects a RibbonCommandButton; the value is compared as the text form of its UserData.
      string transPercent = ((RibbonCommandButton)value).UserData.ToString();

      // "0" and "1" become the localized ByLayer and ByBlock reserved strings, as the inline notes
      // say.
      if (transPercent == "0")        //by layer
      {
        transPercent = Autodesk.AutoCAD.Runtime.Utilities.GetReservedString(Autodesk.AutoCAD.DatabaseServices.ReservedStringEnumType.ByLayer, true);
      }
      else if (transPercent == "1")    //by block
      {
        transPercent = Autodesk.AutoCAD.Runtime.Utilities.GetReservedString(Autodesk.AutoCAD.DatabaseServices.ReservedStringEnumType.ByBlock, true);
      }
      else
      {
        // Every other number, for example "2", becomes "0" before conversion.
        transPercent = "0";
      }

      return RibbonUtil.GetTransparencyValue(transPercent);
    }
  }

  /// <summary>
  /// Use Current layer item
  /// </summary>
  internal class MleaderLayerUseCurrentItem : INotifyPropertyChanged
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

    public MleaderLayerUseCurrentItem()
    {
      // The MLEADERLAYER binding may be absent, so the subscription below is guarded against null.
      Autodesk.AutoCAD.Windows.Data.SystemVariable CclayerSysVar = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["MLEADERLAYER"];

      if (CclayerSysVar != null)
      {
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

        using (Autodesk.AutoCAD.DatabaseServices.Transaction transaction = db.TransactionManager.StartOpenCloseTransaction())
        {
          // Reads the layer referenced by the database's Clayer id, which is the current layer,
          // not the one named in MLEADERLAYER.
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
        // Notifies only when the value differs from the last one set; the getter ignores the
        // stored value.
        if (value != mycolor)
        {
          mycolor = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Color"));
        }
      }
    }
  }

  /// <summary>
  /// Converts the Multileader Layer
  /// </summary>
  internal class MleaderLayerConverter : IValueConverter
  {
    /// <summary>
    /// Takes the automation value & converts to the dropdown value
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Accepts a named value or a plain string; a null or empty name returns null.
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
      if (string.IsNullOrEmpty(nameVal))
        return null;

      //Try find match in a layer
      foreach (Autodesk.AutoCAD.Windows.Data.INamedValue layer in Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Layers)
      {
        // The match ignores case and returns the existing entry object, for example "Notes" for
        // input "notes".
        if (string.Compare(layer.Name, nameVal, StringComparison.OrdinalIgnoreCase) == 0)
          return layer;
      }

      //Check if it Use current
      if (0 == string.Compare(nameVal, ".", StringComparison.OrdinalIgnoreCase))
        return new MleaderLayerUseCurrentItem();

      // Names with no matching layer entry get a wrapper so the dropdown can still display them.
      return new MleaderLayerItem(nameVal);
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
        // The use-current entry is written back as "."; any other value, including a
        // MleaderLayerItem, returns UnsetValue.
        if (value is MleaderLayerUseCurrentItem)
        {
          layerVal = ".";
        }
        else
        {
          return System.Windows.DependencyProperty.UnsetValue;
        }
      }

      // Unlike a plain empty-selection test, this re-layers objects only when the selection
      // contains at least one object of the "MLeader" kind.
      string[] cmdNames = new string[] { "MLeader" };
      if ((Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.ContainsAny(cmdNames)))
      {
        // For layer "Notes" this builds "^R_chprop\n_layer\nNotes\n\n"; the final empty line
        // answers chprop's next prompt.
        cmdString = string.Format("^R_chprop\n_layer\n{0}\n\n", layerVal);
      }
      else
      {
        string strCmd = null;
        if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != null)
        {
          strCmd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandInProgress;
        }
        // While a command is running the variable is set directly and cmdString stays empty.
        if (!string.IsNullOrEmpty(strCmd))
        {
          Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("MLEADERLAYER", layerVal);
        }
        else
        {
          // For layer "Notes" this builds "^R_mleaderlayer\nNotes\n".
          cmdString = string.Format("^R_mleaderlayer\n{0}\n", layerVal);
        }
      }

      Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.IsContinuing = true;
      // Reached on every path, including the direct SetSystemVariable one, where the empty
      // cmdString is still passed.
      RibbonUtil.SendStringToExecute(cmdString, true, false, false, true, null, RibbonItemHost.Core, true, true);

      // DoNothing keeps the binding from writing to its source; the change arrives only through
      // the command or the variable.
      return System.Windows.Data.Binding.DoNothing;
    }

    /// <summary>
    /// Wraps a layer name that Convert could not find; Name, IsValid and Color are computed on each
    /// access.
    /// </summary>
    private class MleaderLayerItem
    {
      private string mLayerName;
      public MleaderLayerItem(string layerName)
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
          // An empty name, or no working database, gives false without opening a transaction.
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
              // Valid only if the current drawing's layer table contains this name.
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
              // A missing layer falls back to layer "0", so a deleted layer's name shows layer 0's
              // color.
              if (!layerTable.Has(mLayerName))
              {
                layerName = "0";
              }

              using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord layerTableRecord = transaction.GetObject(layerTable[layerName], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)
              {
                color = layerTableRecord.Color;
              }
            }
            // The commit only closes the read-only open-close transaction.
            transaction.Commit();
          }

          return color;
        }
      }
    }
  }
}
