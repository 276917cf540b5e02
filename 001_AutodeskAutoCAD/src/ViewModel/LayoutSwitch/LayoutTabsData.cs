using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Features;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.ViewModel.LayoutSwitch
{
    /// <summary>
    /// The layout tabs of the active drawing, in tab order, kept around the current layout. They
    /// are read again when another drawing becomes active and when a layout is created, removed
    /// or renamed.
    /// </summary>
    internal class LayoutTabsData : CollectionTabsData
    {
        public LayoutTabsData()
        {
            Application.DocumentManager.DocumentActivated += (sender, e) => Load(e.Document);
            LayoutManager.Current.LayoutCreated += (sender, e) => Load(Application.DocumentManager.MdiActiveDocument);
            LayoutManager.Current.LayoutRemoved += (sender, e) => Load(Application.DocumentManager.MdiActiveDocument);
            LayoutManager.Current.LayoutRenamed += (sender, e) => Load(Application.DocumentManager.MdiActiveDocument);
            Load(Application.DocumentManager.MdiActiveDocument);
        }

        /// <summary>
        /// Fills the tabs with the drawing's layouts, the current one shown and selected.
        /// </summary>
        void Load(Document doc)
        {
            foreach (LayoutData item in DropDownCollection)
                item.Dispose();
            Clear();
            if (doc == null)
                return;

            var layouts = new List<Layout>();
            using (Transaction trans = doc.Database.TransactionManager.StartOpenCloseTransaction())
            {
                var dictionary = (DBDictionary)trans.GetObject(doc.Database.LayoutDictionaryId, OpenMode.ForRead);
                foreach (DBDictionaryEntry entry in dictionary)
                    layouts.Add((Layout)trans.GetObject(entry.Value, OpenMode.ForRead));
            }

            LayoutData current = null;
            foreach (Layout layout in layouts.OrderBy(l => l.TabOrder))
            {
                bool selected = string.Equals(layout.LayoutName, LayoutManager.Current.CurrentLayout, StringComparison.OrdinalIgnoreCase);
                var item = new LayoutData(layout.ObjectId, doc, layout.LayoutName, !layout.ModelType, selected);
                if (selected)
                    current = item;
                UpdateTabs(TabAction.Add, item);
            }
            if (current != null)
                UpdateTabs(TabAction.Activate, current);
        }

        /// <summary>
        /// The bar's width changed: more tabs are shown when it grew, fewer when it shrank.
        /// </summary>
        public void LayoutPalleteSizeChanged(object sender, PaletteSetSizeEventArgs e)
        {
            Resize(e.Width);
        }
    }
}
