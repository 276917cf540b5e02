/*
 * Tree view item container that reports its own selection to the nearest enclosing TreeListView,
 * so that control can track one selected item. When selected or unselected, the item walks up the
 * chain of item containers to find that TreeListView and calls RegisterSelected with itself or
 * with null. The child containers it creates are also MTreeViewItem, so every level of the tree
 * follows the same path. It also exposes its root status and its position among its siblings for
 * the converters that set its visuals.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.AutoCAD.ViewModel.PointCloudManager
{
    public class MTreeViewItem : TreeViewItem
    {
        /// <summary>
        /// Points the default style lookup at this type, so the theme must supply a style keyed by
        /// MTreeViewItem.
        /// </summary>
        static MTreeViewItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MTreeViewItem),
                new FrameworkPropertyMetadata(typeof(MTreeViewItem)));
        }

        internal ItemsControl ParentItemsControl
        {
            get
            {
                return ItemsControl.ItemsControlFromItemContainer(this) as ItemsControl;
            }
        } // end property

        #region System.Windows.Controls.Primitives.MultiSelector Support

        /// <summary>
        /// Climbs one container at a time, because a nested item reports its parent item rather
        /// than the tree. Returns null when no TreeListView is an ancestor, for example for a
        /// detached container.
        /// </summary>
        protected TreeListView ParentTreeView
        {
            get
            {
                ItemsControl itemsControl = ParentItemsControl;
                while (itemsControl != null)
                {
                    TreeListView treeListView = itemsControl as TreeListView;
                    if (treeListView != null)
                    {
                        return treeListView;
                    }
                    else
                    {
                        itemsControl = ItemsControl.ItemsControlFromItemContainer(itemsControl) as ItemsControl;
                    }
                }
                return null;
            }
        }

        internal bool IsRootNode
        {
            // True for top-level items, whose owner is the tree itself; TreeListView is a
            // TreeView, so that case counts.
            get { return ParentItemsControl is TreeView; }
        }

        internal int Index
        {
            // Looks up this item's Header in the parent's Items, so it matches the sibling
            // position only when Header holds the bound data item, and gives -1 when the Header is
            // not found.
            get { return ((ItemsControl)ParentItemsControl).Items.IndexOf(this.Header); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MTreeViewItem();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability"
            , "CA2001:AvoidCallingProblematicMethods"
            , Justification = "Reviewed")]
        protected override void OnUnselected(RoutedEventArgs e)
        {
            base.OnUnselected(e);
            TreeListView treeListView = ParentTreeView;
            if (treeListView == null)
            {
                return;
            }
            // Clears the registration only if this item is the one recorded, so an unselect that
            // arrives after another item registered does not wipe the newer selection.
            if (treeListView.SelectedTreeItem == this)
            {
                treeListView.RegisterSelected(null);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            TreeListView treeListView = ParentTreeView;
            ItemsControl itemsControl = ParentItemsControl;
            if (treeListView == null)
            {
                return;
            }

            treeListView.RegisterSelected(this);
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // Right-click takes focus, and marks the event handled only when nothing handled it
            // yet and focus succeeds; the base handler still runs.
            if (!e.Handled && IsEnabled && Focus())
                e.Handled = true;
            base.OnMouseRightButtonDown(e);
        }
        #endregion System.Windows.Controls.Primitives.MultiSelector Support
    } // end class
} // end namespace

//eof
