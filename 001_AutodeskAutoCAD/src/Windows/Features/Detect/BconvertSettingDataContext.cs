/*
 * Exposes a bindable flag telling whether the active drawing qualifies for text-to-attribute
 * conversion, and raises change notifications by property name.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Internal;

using System.ComponentModel;

namespace Autodesk.AutoCAD.Windows.Features.Detect;

internal class BconvertSettingDataContext : INotifyPropertyChanged
{
    public BconvertSettingDataContext() { }

    public void NotifyPropertyChanged(string name)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
    public event PropertyChangedEventHandler? PropertyChanged;

    public bool IsValidForTextToAttribute {
        get => BlockSpotTools.IsValidForTextToAttribute(Application.DocumentManager.MdiActiveDocument);
        // Assignments are discarded, and every read recomputes the flag from the current active
        // document.
        set { }
    }
}
