/*
 * Gives TabsData's tab-fitting logic two observable collections: DropDownCollection holds every
 * tab, and the dependency property TabsCollection holds the tabs shown. The overrides answer the
 * base class's queries (membership, counts, the selected tab, each tab's width, the main window's
 * device-independent width) and carry out its adds and removes. A running total,
 * mCurrentTabItemsWidth, tracks the width of the tabs shown. Edits to the shown tabs go to a copy,
 * which is then assigned as a whole.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Autodesk.AutoCAD.Windows.Features;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.ViewModel
{
    /// <summary>
    /// Tabs kept in two collections: every tab in the drop-down, in order, and the ones the bar's
    /// width holds in TabsCollection, which TabsData keeps around the current tab.
    /// </summary>
    internal abstract class CollectionTabsData : TabsData
    {
        public static readonly DependencyProperty TabsCollectionProperty =
            DependencyProperty.Register("TabsCollection", typeof(ObservableCollection<TabItemData>), typeof(CollectionTabsData),
                new PropertyMetadata(null));

        protected CollectionTabsData()
        {
            TabsCollection = new ObservableCollection<TabItemData>();
            mLastTotalAvailableWidth = mTabItemsTotalAvailableWidth;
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
        /// Every tab, in order.
        /// </summary>
        public ObservableCollection<TabItemData> DropDownCollection { get; } = new ObservableCollection<TabItemData>();

        protected void Clear()
        {
            DropDownCollection.Clear();
            // A new collection is assigned rather than cleared, so bindings get one replaced
            // value. The zeroed width total and mCanAddMoreTabs start the next fill from an empty
            // bar.
            TabsCollection = new ObservableCollection<TabItemData>();
            mCurrentTabItemsWidth = 0;
            mCanAddMoreTabs = true;
        }

        /// <summary>
        /// The bar's width changed: more tabs are shown when it grew, fewer when it shrank.
        /// </summary>
        protected void Resize(double width)
        {
            // This is computed before the field is overwritten; compared afterwards it would
            // always be false. For example, a change from 800 to 1000 gives true.
            bool grew = width > mTabItemsTotalAvailableWidth;
            mTabItemsTotalAvailableWidth = width;
            mLastTotalAvailableWidth = width;
            UpdateTabs(TabAction.Resize, null, grew);
        }

        protected override double GetTabItemWidth(TabItemData tabItemData) => tabItemData.GetTabItemWidth();

        protected override double GetTabItemsTotalAvailableWidth() => Application.MainWindow.DeviceIndependentSize.Width;

        /// <summary>
        /// Null when no tab is selected.
        /// </summary>
        protected override TabItemData GetCurrentTabItem() => DropDownCollection.FirstOrDefault(item => item.IsSelected);

        protected override double UpdateTabWidth(TabItemData tabItemData, bool remove)
        {
            // For example, with a total of 300 and a tab 60 wide, adding gives 360 and removing
            // gives 240.
            mCurrentTabItemsWidth += (remove ? -1 : 1) * GetTabItemWidth(tabItemData);
            return mCurrentTabItemsWidth;
        }

        protected override int GetTabsCount() => TabsCollection.Count;

        protected override bool IsInTab(TabItemData tabItemData) => TabsCollection.Contains(tabItemData);

        protected override void AddToTab(TabItemData tabItemData) => TabsCollection.Add(tabItemData);

        protected override void RemoveFromTab(TabItemData tabItemData) => TabsCollection.Remove(tabItemData);

        protected override bool IsInDropDown(TabItemData tabItemData) => DropDownCollection.Contains(tabItemData);

        protected override void AddToDropDown(TabItemData tabItemData) => DropDownCollection.Add(tabItemData);

        protected override void RemoveFromDropDown(TabItemData tabItemData) => DropDownCollection.Remove(tabItemData);

        protected override int GetDropDownItemsCount() => DropDownCollection.Count;

        /// <summary>
        /// Tab changes are made on this copy, so the bound TabsCollection only changes when
        /// AssignUpdatedTabCollection replaces it.
        /// </summary>
        protected override void CreateNewTabCollection() => mNewTabCollection = new ObservableCollection<TabItemData>(TabsCollection);

        /// <summary>
        /// No copy is made here, so drop-down changes apply to the live collection at once.
        /// </summary>
        protected override void CreateNewDropDownCollection() => mDropDownCollection = DropDownCollection;

        protected override void AssignUpdatedTabCollection() => TabsCollection = mNewTabCollection;
    }
}
