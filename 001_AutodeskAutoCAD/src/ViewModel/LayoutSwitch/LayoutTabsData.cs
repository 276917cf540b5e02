using System.Collections.ObjectModel;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Features;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.ViewModel.LayoutSwitch
{
    /// <summary>
    /// The layout tabs of the active drawing, in tab order: all of them in the drop-down, and as
    /// many as the bar's width holds in TabsCollection, kept around the current layout. They are
    /// read again when another drawing becomes active.
    /// </summary>
    internal class LayoutTabsData : TabsData
    {
        public static readonly DependencyProperty TabsCollectionProperty =
            DependencyProperty.Register("TabsCollection", typeof(ObservableCollection<TabItemData>), typeof(LayoutTabsData),
                new PropertyMetadata(null));

        readonly ObservableCollection<TabItemData> mDropDown = new ObservableCollection<TabItemData>();

        public LayoutTabsData()
        {
            TabsCollection = new ObservableCollection<TabItemData>();
            mLastTotalAvailableWidth = mTabItemsTotalAvailableWidth;
            Application.DocumentManager.DocumentActivated += (sender, e) => Load(e.Document);
            Load(Application.DocumentManager.MdiActiveDocument);
        }

        /// <summary>
        /// The tabs shown.
        /// </summary>
        public ObservableCollection<TabItemData> TabsCollection
        {
            get { return (ObservableCollection<TabItemData>)GetValue(TabsCollectionProperty); }
            set { SetValue(TabsCollectionProperty, value); }
        }

        /// <summary>
        /// Fills the tabs with the drawing's layouts, the current one shown and selected.
        /// </summary>
        void Load(Document doc)
        {
            foreach (LayoutData item in mDropDown)
                item.Dispose();
            mDropDown.Clear();
            TabsCollection = new ObservableCollection<TabItemData>();
            mCurrentTabItemsWidth = 0;
            mCanAddMoreTabs = true;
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
            bool grew = e.Width > mTabItemsTotalAvailableWidth;
            mTabItemsTotalAvailableWidth = e.Width;
            mLastTotalAvailableWidth = e.Width;
            UpdateTabs(TabAction.Resize, null, grew);
        }

        protected override double GetTabItemWidth(TabItemData tabItemData) => tabItemData.GetTabItemWidth();

        protected override double GetTabItemsTotalAvailableWidth() => Application.MainWindow.DeviceIndependentSize.Width;

        protected override TabItemData GetCurrentTabItem() => mDropDown.FirstOrDefault(item => item.IsSelected);

        protected override double UpdateTabWidth(TabItemData tabItemData, bool remove)
        {
            mCurrentTabItemsWidth += (remove ? -1 : 1) * GetTabItemWidth(tabItemData);
            return mCurrentTabItemsWidth;
        }

        protected override int GetTabsCount() => TabsCollection.Count;

        protected override bool IsInTab(TabItemData tabItemData) => TabsCollection.Contains(tabItemData);

        protected override void AddToTab(TabItemData tabItemData) => TabsCollection.Add(tabItemData);

        protected override void RemoveFromTab(TabItemData tabItemData) => TabsCollection.Remove(tabItemData);

        protected override bool IsInDropDown(TabItemData tabItemData) => mDropDown.Contains(tabItemData);

        protected override void AddToDropDown(TabItemData tabItemData) => mDropDown.Add(tabItemData);

        protected override void RemoveFromDropDown(TabItemData tabItemData) => mDropDown.Remove(tabItemData);

        protected override int GetDropDownItemsCount() => mDropDown.Count;

        protected override void CreateNewTabCollection() => mNewTabCollection = new ObservableCollection<TabItemData>(TabsCollection);

        protected override void CreateNewDropDownCollection() => mDropDownCollection = mDropDown;

        protected override void AssignUpdatedTabCollection() => TabsCollection = mNewTabCollection;
    }
}
