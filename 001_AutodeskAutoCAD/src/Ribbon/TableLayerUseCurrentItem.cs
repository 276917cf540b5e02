/*
 * Provides the "." entry of the table layer dropdown. Name returns the localized "UseCurrent"
 * text, and Color reads the current layer's color from the working database, or black when there
 * is none. Any change reported by the TABLELAYER binding or by the effective properties raises a
 * "Color" notification, so bound views read the color again.
 */
namespace Autodesk.AutoCAD.Ribbon
{
  using System.Text;
  using Autodesk.Internal.Windows;
  using Autodesk.Windows;
  using System.ComponentModel;

  using Autodesk.AutoCAD.Runtime;
  using Autodesk.AutoCAD.Colors;

  /// <summary>
  /// Use Current layer item
  /// </summary>
  internal class TableLayerUseCurrentItem : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    private Autodesk.AutoCAD.Colors.Color mycolor = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);

    public TableLayerUseCurrentItem()
    {
      // The TABLELAYER binding may be absent, so the subscription below is guarded against null.
      Autodesk.AutoCAD.Windows.Data.SystemVariable CclayerSysVar = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["TABLELAYER"];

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
        // Reports "Color" whatever property changed at the source.
        this.PropertyChanged(this, new PropertyChangedEventArgs("Color"));
      }
    }

    public string Name
    {
      get
      {
        return Autodesk.AutoCAD.Windows.ResxResource.GetString("UseCurrent");
      }
    }

    public Autodesk.AutoCAD.Colors.Color Color
    {
      get
      {
        Color color = Color.FromRgb(0, 0, 0);
        Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
        if (db == null)
        {
          return color;
        }

        using (Autodesk.AutoCAD.DatabaseServices.Transaction transaction = db.TransactionManager.StartOpenCloseTransaction())
        {
          // Reads the layer referenced by the database's Clayer id, which is the current layer,
          // not a layer named in TABLELAYER.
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
}
