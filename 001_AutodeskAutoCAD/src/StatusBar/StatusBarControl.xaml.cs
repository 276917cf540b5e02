/*
 * Hosts the status bar's item lists and serves other code that needs screen positions of items or
 * must free width. Loading finds the parent StatusBarContainer and the StackPanel that hosts
 * mItems. RemoveControlsForTargetWidth uses that panel and returns an empty list until it is
 * found. The NeedItemRect subscription follows visibility, so only a shown bar answers requests.
 */
using Autodesk.AutoCAD.Internal;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;


namespace Autodesk.AutoCAD.StatusBar
{
	internal partial class StatusBarControl
	{
        // back-reference to the StatusBarContainer
		StatusBarContainer mParentControl;
		/// <summary>
		/// Items-host panel of mItems, found on load; stays null if none exists.
		/// </summary>
		StackPanel mContainerPanel;

		public StatusBarControl()
		{
			InitializeComponent();
			this.MouseLeave += new MouseEventHandler(StatusBarControl_MouseLeave);
			this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(StatusBarControl_IsVisibleChanged);

		}
        
        /// <summary>
        /// Unsubscribing when hidden keeps a hidden bar from answering.
        /// </summary>
        private void StatusBarControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
	        if (IsVisible)
				StatusBarService.NeedItemRect += StatusBarService_NeedItemRect;
	        else
				StatusBarService.NeedItemRect -= StatusBarService_NeedItemRect;
        }

		private void StatusBarService_NeedItemRect(object sender, StatusBarService.NeedItemRectEventArgs e)
        {
            if (e.Handled)
                return;
			// Tray items and panes live in separate ItemsControls, so the lookup must use the
			// matching one; a pane is either an ordinary or an additional item.
			FrameworkElement container = e.Item is TrayItem ? mTrayItems.FindContainer(e.Item) : mItems.FindContainer(e.Item) ?? mAdditionalItems.FindContainer(e.Item);
			// A missing or hidden container leaves Handled false, so another handler can still
			// answer.
			if (container != null && container.IsVisible)
			{
				Point p = container.PointToScreen(new Point(0, 0));
				Size s = new Size(container.ActualWidth, container.ActualHeight);
				e.Rect = new Rect(p, s);
				e.Container = container;
				e.Handled = true;
			}
        }

		/// <summary>
		/// Focus left inside the bar is handed back to the drawing view.
		/// </summary>
		void StatusBarControl_MouseLeave(object sender, MouseEventArgs e)
        {
			if (IsKeyboardFocusWithin)
				Utils.SetFocusToDwgView();
        }

        /// <summary>
        /// The same args are re-raised on the parent container.
        /// </summary>
        private void StatusBar_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (mParentControl != null)
                mParentControl.RaiseEvent(e);
		}

        // Attempts to remove enough controls to target width but granularity is groups of controls
        public List<Pane> RemoveControlsForTargetWidth(double targetWidth)
        {
            List<Pane> removedItems = new List<Pane>();
            // A zero or negative target returns an empty list.
            if (targetWidth > 0)
            {
                var panel = mContainerPanel;
                if (panel != null)
                {
                    var item_groups = panel.GetGroupedItemsFromFront();
                    foreach (var item_group in item_groups)
                    {
                        foreach (var item in item_group)
                        {
                            // Items without a Pane DataContext are neither counted nor returned.
                            var pane = item.DataContext as Pane;
                            if (pane != null)
                            {
                                targetWidth -= item.ActualWidth;
                                removedItems.Add(pane);
                            }
                        }
                        // The check runs only after a whole group, so removal may overshoot. With
                        // target 50 and a group of widths 30 and 40, both go and the target
                        // reaches -20.
                        if (targetWidth <= 0)
                            break;
                    }
                }
            }
            return removedItems;
        }

		void StatusBarControlLoaded(object sender, RoutedEventArgs e)
		{
			mParentControl = this.FindVisualParent<StatusBarContainer>();
			mContainerPanel = mItems.FindVisualChild<StackPanel>();
            // Descends through nested StackPanels until reaching the one marked as items host.
            while (mContainerPanel != null && !(bool)mContainerPanel.GetValue(Panel.IsItemsHostProperty))
            {
                mContainerPanel = mContainerPanel.FindVisualChild<StackPanel>();
            }
            // The parent resizes once both references are set.
            mParentControl.ForceResize();
		}

		internal double GetStatusbarItemsWidth()
		{
			return mStatusbarItemsContainer.ActualWidth;
		}
	}
}
