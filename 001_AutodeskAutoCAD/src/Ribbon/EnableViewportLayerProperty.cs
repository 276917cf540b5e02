/*
 * EnableViewportLayerProperty exposes IsEnabled for a ribbon binding, based on the application's
 * current selection. Each selection change raises PropertyChanged for IsEnabled, and the value is
 * worked out again on every read.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Ribbon
{
    public class EnableViewportLayerProperty : INotifyPropertyChanged
    { 
        internal EnableViewportLayerProperty()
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
                return IsViewportLayerAvailable();
            }
        }
        /// <summary>
        /// The control is enabled when nothing is selected or when the selection holds only
        /// Viewport entities. Unlike the center and revcloud versions, there is no second check.
        /// </summary>
        private bool IsViewportLayerAvailable()
        {
            string[] fil = { "Viewport" };
            if (Application.UIBindings.Collections.Selection.Count == 0)
            {
                return true;
            }
            if (Application.UIBindings.Collections.Selection.ContainsOnly(fil))
            {
                return true;
            }
            return false;
        }
    }
}
