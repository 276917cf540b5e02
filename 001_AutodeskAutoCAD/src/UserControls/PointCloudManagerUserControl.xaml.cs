using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ViewModel.PointCloudManager;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.UserControls
{
    /// <summary>
    /// The POINTCLOUDMANAGER palette: the point clouds of the current drawing as a tree of
    /// PointCloudItems (Data.DataItems). The entry selected in a drawing is kept when the drawing
    /// is left and selected again when it comes back.
    /// </summary>
    public partial class PointCloudManagerUserControl : UserControl
    {
        readonly Dictionary<Document, string> mSelectedItems = new Dictionary<Document, string>();

        public PointCloudManagerUserControl()
        {
            InitializeComponent();
            DataContext = Data;
            Application.DocumentManager.DocumentActivated += (sender, e) => RestoreSelectedItemsState(e.Document);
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
