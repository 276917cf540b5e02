/*
 * Tree view that creates MTreeViewItem containers and remembers one selected container. Selection
 * flows both ways: assigning SelectedTreeItem changes an item's IsSelected, while each item's
 * selection handlers call RegisterSelected to record itself without setting IsSelected again.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.ViewModel.PointCloudManager
{
    public class TreeListView : TreeView
    {
        static TreeListView()
        {
            // Reuses the standard TreeView style key, so the control looks like a plain TreeView.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListView),
                new FrameworkPropertyMetadata(typeof(TreeView)));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MTreeViewItem();
        }

        private MTreeViewItem selectedTreeItem;
        public MTreeViewItem SelectedTreeItem
        {
            get
            {
                return selectedTreeItem;
            }
            set
            {
                // Null deselects the current item, whose unselect handler also clears the
                // registration; assigning null when nothing is selected does nothing.
                if (value == null)
                {
                    if (selectedTreeItem != null)
                    {
                        selectedTreeItem.IsSelected = false;
                        selectedTreeItem = null;
                        return;
                    }
                }
                else
                {
                    // The field is set before IsSelected, so the item's select handler registers
                    // the same value again.
                    selectedTreeItem = value;
                    selectedTreeItem.IsSelected = true;
                }
            }
        }

        #region System.Windows.Controls.Primitives.MultiSelector Support
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public void RegisterSelected(MTreeViewItem item)
        {
            // Writes only the field, so calls from item selection handlers do not re-enter the
            // setter.
            selectedTreeItem = item;
        }
        #endregion System.Windows.Controls.Primitives.MultiSelector Support
    } // end class
}// end namespace

//eof
