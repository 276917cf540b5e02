using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Autodesk.AutoCAD.ViewModel.PointCloudManager
{
    /// <summary>
    /// What an entry of the point cloud manager's tree is.
    /// </summary>
    public enum PointCloudItemType
    {
        Scan,
        ScanGroup,
        Legacy,
        Region,
        RegionGroup,
        UnassignedPoints,
        SettingsGroup,
    }

    /// <summary>
    /// An entry of the point cloud manager's tree: a scan, a region, the unassigned points, a
    /// group of them, or a group of saved settings; Children are the entries under it. Its
    /// properties are described by its type, so the tree's bindings see them.
    /// </summary>
    public class PointCloudItem : CustomTypeDescriptor
    {
        public PointCloudItem(string name, PointCloudItemType categoryId)
            : base(TypeDescriptor.GetProvider(typeof(PointCloudItem)).GetTypeDescriptor(typeof(PointCloudItem)))
        {
            Name = name;
            CategoryId = categoryId;
        }

        public string Name { get; }

        public PointCloudItemType CategoryId { get; }

        /// <summary>
        /// The point cloud the entry belongs to.
        /// </summary>
        public Autodesk.AutoCAD.DatabaseServices.PointCloudEx Cloud { get; set; }

        public ObservableCollection<PointCloudItem> Children { get; } = new ObservableCollection<PointCloudItem>();
    }
}
