namespace Autodesk.AutoCAD.Ribbon
{
  /// <summary>
  /// Models the "use current layer" entry in the viewport layer picker, exposing a localized name
  /// and the current layer's color. The constructor subscribes to VIEWPORTLAYER changes, if that
  /// variable is found, and to the effective properties source. Either event raises PropertyChanged
  /// for "Color", so bound views re-query the getter, which reads the current layer's color from
  /// the drawing each time.
  /// </summary>
  class ViewportLayerUseCurrentItem :
                    System.ComponentModel.INotifyPropertyChanged
  {
    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
    Autodesk.AutoCAD.Colors.Color mycolor = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);
    public ViewportLayerUseCurrentItem()
    {
      var viewportLayerSysVar = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["VIEWPORTLAYER"];
      if (viewportLayerSysVar != null)
      {
        viewportLayerSysVar.PropertyChanged += NotifyColorChanged;
      }
      Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.EffectivePropertySource.EffectiveProperties.PropertyChanged += NotifyColorChanged;
    }

    private void NotifyColorChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Color"));
      }
    }

    public string Name
    {
      // Displayed text comes from the "UseCurrent" resource string, not from a layer name.
      get { return Autodesk.AutoCAD.Windows.ResxResource.GetString("UseCurrent"); }
    }

    public Autodesk.AutoCAD.Colors.Color Color
    {
      get
      {
        // Black when no working database is open.
        Autodesk.AutoCAD.Colors.Color result = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);
        Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
        if (db == null)
          return result;

        using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
        {
          using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)trans.GetObject(db.Clayer, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead))
          {
            result = ltr.Color;
          }
          trans.Commit();
        }

        return result;
      }
      set
      {
        // Raises the event only when the new value differs from the stored one, so a repeated
        // assignment of the same color is silent.
        if (value != mycolor)
        {
          mycolor = value;
          PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Color"));
        }
      }
    }

  }
}
