using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ViewModel.PointCloudManager;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.UserControls
{
    /// <summary>
    /// The POINTCLOUDMANAGER palette: the point clouds of the current drawing as a tree of
    /// PointCloudItems (Data.DataItems), read when the palette opens and when another drawing
    /// becomes active: each point cloud's scans, and its regions with the unassigned points. The
    /// entry selected in a drawing is kept when the drawing is left and selected again when it
    /// comes back. The context menu offers what the menu converters allow for the selected entry.
    /// </summary>
    public partial class PointCloudManagerUserControl : UserControl
    {
        readonly Dictionary<Document, string> mSelectedItems = new Dictionary<Document, string>();

        public PointCloudManagerUserControl()
        {
            InitializeComponent();
            DataContext = Data;
            Load(Application.DocumentManager.MdiActiveDocument);
            Application.DocumentManager.DocumentActivated += (sender, e) =>
            {
                Load(e.Document);
                RestoreSelectedItemsState(e.Document);
            };

            var menu = new ContextMenu();
            AddMenuItem(menu, "POINTCLOUD_Menu_Rename", new RenameMenuConverter(), item =>
            {
                var dlg = new Windows.Features.PointCloudManager.RenameDlg(item.Name);
                if (Application.ShowModalWindow(dlg) == true)
                    item.Cloud.Rename(item.Name, dlg.TextName);
            });
            AddMenuItem(menu, "POINTCLOUD_Menu_Restore", new RestoreMenuConverter(), item => item.Cloud.Restore());
            AddMenuItem(menu, "POINTCLOUD_Menu_TurnOnOff", new TurnOnOffMenuConverter(), item => TurnOnOff(item));
            AddMenuItem(menu, "POINTCLOUD_Menu_Isolate", new IsolateMenuConverter(), item => item.Cloud.Isolate(item.Name));
            AddMenuItem(menu, "POINTCLOUD_Menu_DeleteRegion", new MenuItemConverter(), item => item.Cloud.RemoveRegion(item.Name));
            mTree.ContextMenu = menu;
            // A root entry has no menu.
            mTree.ContextMenuOpening += (sender, e) => e.Handled = (Visibility)new TreeViewRootItemConverter().Convert(mTree.SelectedTreeItem, typeof(Visibility), null, null) != Visibility.Visible;
        }

        /// <summary>
        /// A menu entry, enabled when its converter allows it for the selected entry; it acts on
        /// that entry and the tree is read again.
        /// </summary>
        void AddMenuItem(ContextMenu menu, string key, System.Windows.Data.IValueConverter converter, Action<PointCloudItem> action)
        {
            var menuItem = new MenuItem { Header = Windows.ResxResource.GetString(key) };
            menu.Opened += (sender, e) => menuItem.IsEnabled = (bool)converter.Convert(mTree.SelectedItem, typeof(bool), null, null);
            menuItem.Click += (sender, e) =>
            {
                if (!(mTree.SelectedItem is PointCloudItem item) || item.Cloud == null)
                    return;
                action(item);
                SaveSelectedItemsState();
                Load(Application.DocumentManager.MdiActiveDocument);
                RestoreSelectedItemsState(Application.DocumentManager.MdiActiveDocument);
            };
            menu.Items.Add(menuItem);
        }

        /// <summary>
        /// An entry is turned off or on; a group turns all its entries.
        /// </summary>
        static void TurnOnOff(PointCloudItem item)
        {
            bool visible = !item.Cloud.IsVisible(item.Children.Count > 0 ? item.Children[0].Name : item.Name);
            foreach (PointCloudItem entry in item.Children.Count > 0 ? item.Children : new System.Collections.ObjectModel.ObservableCollection<PointCloudItem> { item })
                item.Cloud.SetVisibility(entry.Name, visible);
        }

        /// <summary>
        /// The drawing's point clouds as the tree's entries.
        /// </summary>
        void Load(Document doc)
        {
            var items = new List<System.ComponentModel.ICustomTypeDescriptor>();
            foreach (Autodesk.AutoCAD.DatabaseServices.PointCloudEx cloud in doc?.Database.PointClouds ?? new List<Autodesk.AutoCAD.DatabaseServices.PointCloudEx>())
            {
                var scans = new PointCloudItem(cloud.Name, PointCloudItemType.ScanGroup) { Cloud = cloud };
                cloud.Scans.ForEach(scan => scans.Children.Add(new PointCloudItem(scan, PointCloudItemType.Scan) { Cloud = cloud }));
                var regions = new PointCloudItem(Windows.ResxResource.GetString("POINTCLOUD_PointCloudItemRegion"), PointCloudItemType.RegionGroup) { Cloud = cloud };
                cloud.Regions.ForEach(region => regions.Children.Add(new PointCloudItem(region, PointCloudItemType.Region) { Cloud = cloud }));
                regions.Children.Add(new PointCloudItem(Windows.ResxResource.GetString("POINTCLOUD_PointCloudItemUnassignedPoints"), PointCloudItemType.UnassignedPoints) { Cloud = cloud });
                items.Add(scans);
                items.Add(regions);
            }
            Data.DataItems = items;
        }

        internal PointCloudsData Data { get; } = new PointCloudsData();

        /// <summary>
        /// Remembers the entry selected in the active drawing.
        /// </summary>
        public void SaveSelectedItemsState()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
                mSelectedItems[doc] = (mTree.SelectedItem as PointCloudItem)?.Name;
        }

        void RestoreSelectedItemsState(Document doc)
        {
            if (doc == null || !mSelectedItems.TryGetValue(doc, out string name) || name == null)
                return;
            for (int i = 0; i < mTree.Items.Count; i++)
            {
                if (mTree.Items[i] is PointCloudItem item && item.Name == name && mTree.ItemContainerGenerator.ContainerFromIndex(i) is MTreeViewItem container)
                {
                    mTree.SelectedTreeItem = container;
                    return;
                }
            }
        }
    }
}
