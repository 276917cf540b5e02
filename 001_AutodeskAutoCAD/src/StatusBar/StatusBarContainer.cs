using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Autodesk.AutoCAD.StatusBar
{
    /// <summary>
    /// Root of the status bar's window: the application status bar in a StatusBarControl, with
    /// the message and progress bar that StatusBarService's SetMessage, BeginProgress and
    /// UpdateProgress ask for. Panes that do not fit the width move to the overflow list, a whole
    /// group at a time from the front, shown by the bar's overflow button, and come back when the
    /// bar is resized.
    /// </summary>
    public class StatusBarContainer : DockPanel
    {
        readonly TextBlock mMessage = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        readonly ProgressBarWrapper mProgress = new ProgressBarWrapper { Width = 120, Visibility = Visibility.Collapsed };
        readonly StatusBarControl mControl = new StatusBarControl { HorizontalAlignment = HorizontalAlignment.Right };
        readonly AppStatusBar mStatusBar = (AppStatusBar)StatusBarService.StatusBar;
        bool mResizing;

        public StatusBarContainer()
        {
            mControl.mItems.ItemsSource = mStatusBar.Panes;
            mControl.mTrayItems.ItemsSource = mStatusBar.TrayItems;
            mControl.mOverflowItems.ItemsSource = mStatusBar.OverflowPanes;
            mControl.mAdditionalItems.ItemsSource = new CompositeCollection
            {
                new CollectionContainer { Collection = mStatusBar.AdditionalItems },
                new CollectionContainer { Collection = mStatusBar.FixedItems },
            };

            SetDock(mMessage, Dock.Left);
            SetDock(mProgress, Dock.Left);
            Children.Add(mMessage);
            Children.Add(mProgress);
            Children.Add(mControl);

            SizeChanged += (sender, e) => ForceResize();
            Loaded += (sender, e) => StatusBarService.UpdateMessage += OnUpdateMessage;
            Unloaded += (sender, e) => StatusBarService.UpdateMessage -= OnUpdateMessage;
        }

        void OnUpdateMessage(object sender, StatusBarService.UpdateMessageEventArgs e)
        {
            switch (e.Type)
            {
                case StatusBarService.UpdateMessageType.SetMessage:
                    mMessage.Text = e.Message;
                    mProgress.Visibility = Visibility.Collapsed;
                    break;
                case StatusBarService.UpdateMessageType.BeginProgress:
                    mMessage.Text = e.Message;
                    mProgress.Minimum = e.Minimum;
                    mProgress.Maximum = e.Maximum;
                    // Moved off first, so the bar shows the start even when the value already is
                    // the minimum.
                    mProgress.Value = e.Minimum + 1;
                    mProgress.Value = e.Minimum;
                    mProgress.Visibility = Visibility.Visible;
                    break;
                case StatusBarService.UpdateMessageType.UpdateProgress:
                    mProgress.Value = e.Value;
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Puts the overflowed panes back in front, then moves out as many front groups as the
        /// width needs. The result depends only on the width, so the size change it causes
        /// settles at once.
        /// </summary>
        public void ForceResize()
        {
            if (mResizing || ActualWidth <= 0)
                return;
            mResizing = true;
            mStatusBar.NotifyOnRemove = false;
            try
            {
                for (int i = mStatusBar.OverflowPanes.Count - 1; i >= 0; i--)
                {
                    Pane pane = mStatusBar.OverflowPanes[i];
                    mStatusBar.OverflowPanes.RemoveAt(i);
                    mStatusBar.Panes.Insert(0, pane);
                }
                // The overflow button is shown for the count, and stays only when panes move out.
                ToggleButton button = mControl.mOverflowButton;
                button.Visibility = Visibility.Visible;
                UpdateLayout();

                double excess = mControl.GetStatusbarItemsWidth() + mMessage.ActualWidth + mProgress.ActualWidth - ActualWidth;
                if (excess <= button.ActualWidth + button.Margin.Left + button.Margin.Right)
                    excess = 0;
                foreach (Pane pane in mControl.RemoveControlsForTargetWidth(excess))
                {
                    mStatusBar.Panes.Remove(pane);
                    mStatusBar.OverflowPanes.Add(pane);
                }
                button.Visibility = mStatusBar.OverflowPanes.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                // The shrink and the button are laid out under the guard, so they start no second run.
                UpdateLayout();
            }
            finally
            {
                mStatusBar.NotifyOnRemove = true;
                mResizing = false;
            }
        }
    }
}
