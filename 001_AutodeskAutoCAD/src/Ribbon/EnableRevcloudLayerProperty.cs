/*
 * EnableRevcloudLayerProperty exposes IsEnabled for a ribbon binding, based on the application's
 * current selection. Every change to the selection collection raises PropertyChanged for
 * IsEnabled, so bindings read it again. The value is worked out on each read and never cached.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Ribbon
{
    public class EnableRevcloudLayerProperty : INotifyPropertyChanged
    { 
        /// <summary>
        /// The subscription is made once per instance, at construction, on the application-wide
        /// selection collection.
        /// </summary>
        internal EnableRevcloudLayerProperty()
        {
            Application.UIBindings.Collections.Selection.CollectionChanged += Selection_CollectionChanged;
        }
        private void Selection_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("IsEnabled"));
            }
        }
        public event PropertyChangedEventHandler? PropertyChanged;
        public bool IsEnabled
        {
            get
            {
                return IsRevcloudLayerAvailable();
            }
        }
        /// <summary>
        /// An empty selection enables the control. A selection of only Polyline entities enables it
        /// only when ContainsOnlyRevcloudEntities also returns true. Anything else disables it.
        /// </summary>
        private bool IsRevcloudLayerAvailable()
        {
            string[] fil = { "Polyline" };
            if (Application.UIBindings.Collections.Selection.Count == 0)
            {
                return true;
            }
            if(Application.UIBindings.Collections.Selection.ContainsOnly(fil))
            {
                return Application.UIBindings.Collections.Selection.ContainsOnlyRevcloudEntities();
            }
            return false;
        }
    }
}
