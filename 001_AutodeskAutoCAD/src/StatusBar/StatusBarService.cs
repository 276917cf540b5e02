/*
 * Owns the one application status bar, created lazily on the first read of StatusBar, and serves
 * as the static entry point for other code. On creation it adds the built-in panes, mirrors the
 * host's tray items, tracks plot commands, computes dividers and raises StatusBarIsReady. Queries
 * that need the displayed control, such as an item's screen rectangle or container, and message
 * and progress updates go out as events whose Handled flag tells the caller whether a listener
 * answered. Profile changes re-read pane visibility once the bar exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Autodesk.AutoCAD.StatusBar
{
    internal static class StatusBarService
    {
		#region Member Variables
        /// <summary>
        /// Null until StatusBar is first read; IsStatusBarCreated checks it without creating the
        /// bar.
        /// </summary>
        static AppStatusBar mApplicationStatusBar;
        internal static event EventHandler StatusBarIsReady;
		#endregion

		#region Properties
        internal static bool IsStatusBarCreated
        {
            get { return mApplicationStatusBar != null; }
        }
		#endregion

		#region Constructors
        static StatusBarService()
        {
			AllowTrayItemAnimation = true;
			// Profile change and profile reset share one handler, which does nothing before the
			// bar exists.
			ApplicationServices.Core.Application.UserConfigurationManager.CurrentProfileChanged += UserConfigurationManager_CurrentProfileChanged;
			ApplicationServices.Core.Application.UserConfigurationManager.CurrentProfileReset += UserConfigurationManager_CurrentProfileChanged;
        }

        private static void UserConfigurationManager_CurrentProfileChanged(object sender, ProfileEventArgs e)
        {
            if (mApplicationStatusBar != null)
            {
                mApplicationStatusBar.UpdatePanesVisibility();
            }
        }
		#endregion

		#region Class Implementation
        internal static T GetItem<T>(string key) where T : StatusBarItem
        {
            // The item is looked up by key in the ribbon content resources; the callers here check
            // the result for null.
            return RibbonContent.GetControlFromResource<T>(key, true);
        }
		#endregion

		#region StatusBar Implementation
        public static StatusBar StatusBar
        {
            get
            {
                if (mApplicationStatusBar == null)
                {
                    // Assigned before the setup calls, because AddAdditionalItems and
                    // BridgeHostTray read the field.
                    mApplicationStatusBar = new AppStatusBar();

                    AddAdditionalItems();
                    BridgeHostTray();

                    Internal.Utils.NotifyStatusBarServiceReady();

                    // Dividers are computed directly here rather than on Idle, once all initial
                    // panes are in.
                    mApplicationStatusBar.UpdateDividers();

                    if (StatusBarIsReady != null)
                    {
                        StatusBarIsReady(mApplicationStatusBar, new EventArgs());
                    }
                }


                return mApplicationStatusBar;
            }
        }

        private static void AddAdditionalItems()
        {
            // Panes get a divider, then the hardware pane when the GRAPHICSCONFIG command is
            // enabled and the resource exists, then another divider. Without the hardware pane the
            // two dividers are adjacent, and the divider pass decides which of them show.
            mApplicationStatusBar.Panes.Add(new Divider());

            HardwareAccelerationPane hwPane;

            if (Internal.SubSetting.IsCommandEnabled("GRAPHICSCONFIG"))
            {
                hwPane = StatusBarService.GetItem<HardwareAccelerationPane>("AcSbHardwarePane");
                if (hwPane != null)
                {
                    mApplicationStatusBar.Panes.Add(hwPane);
                    hwPane.GoToState("Init");
                }
            }

            mApplicationStatusBar.Panes.Add(new Divider());

            // The clean-screen pane goes to AdditionalItems and the customization pane goes to
            // FixedItems, not to Panes.
            var item = StatusBarService.GetItem<Pane>("AcSbCleanScreen");
            if (item != null)
            {
                mApplicationStatusBar.AdditionalItems.Add(item);
            }

            item = StatusBarService.GetItem<Pane>("AcSbCustomization");
            if (item != null)
            {
                mApplicationStatusBar.FixedItems.Add(item);
            }
        }

        /// <summary>
        /// The host's tray items (Application.StatusBar) show in the bar's tray, and while a
        /// drawing plots or publishes the plot tray item shows its progress.
        /// </summary>
        static void BridgeHostTray()
        {
            // Host items present now are wrapped here; later additions are wrapped when the host
            // collection raises CollectionChanged.
            var hostTray = Autodesk.AutoCAD.ApplicationServices.Application.StatusBar.TrayItems;
            foreach (Autodesk.AutoCAD.Windows.TrayItem hostItem in hostTray)
                mApplicationStatusBar.TrayItems.Add(new HostTrayItem(hostItem));
            hostTray.CollectionChanged += (sender, e) =>
            {
                // NewItems is null for changes that add nothing, such as removals or a reset; the
                // empty array makes the loop do nothing then.
                foreach (Autodesk.AutoCAD.Windows.TrayItem hostItem in e.NewItems ?? new Autodesk.AutoCAD.Windows.TrayItem[0])
                    mApplicationStatusBar.TrayItems.Add(new HostTrayItem(hostItem));
            };

            // One plot item is shared by all documents; the Contains check keeps it from being
            // added twice when several plots or publishes start.
            var plotItem = new PlotTrayItem();
            CommandEventHandler started = (sender, e) =>
            {
                if ((e.GlobalCommandName == "PLOT" || e.GlobalCommandName == "PUBLISH") && !mApplicationStatusBar.TrayItems.Contains(plotItem))
                {
                    mApplicationStatusBar.TrayItems.Add(plotItem);
                    plotItem.GoToState("Image.PrintProgress");
                }
            };
            // Runs when any command ends, is cancelled or fails; when the plot item is not in the
            // tray, Remove returns false and the list is unchanged.
            CommandEventHandler ended = (sender, e) =>
            {
                plotItem.GoToState("Image.PrintProgress_1");
                mApplicationStatusBar.TrayItems.Remove(plotItem);
            };
            Action<Document> follow = doc =>
            {
                doc.CommandWillStart += started;
                doc.CommandEnded += ended;
                doc.CommandCancelled += ended;
                doc.CommandFailed += ended;
            };
            // Documents already open are hooked here, and each new document is hooked as it is
            // created.
            foreach (Document doc in ApplicationServices.Core.Application.DocumentManager)
                follow(doc);
            ApplicationServices.Core.Application.DocumentManager.DocumentCreated += (sender, e) => follow(e.Document);
        }

        /// <summary>
        /// Shows the balloon above the item until it is clicked away; its link opens in the
        /// browser. Closed tells why it closed.
        /// </summary>
        internal static void ShowBubbleWindow(BubbleWindow bubble, StatusBarItem item)
        {
            // Wrapped text at most 280 units wide: a bold title, then the text and the description
            // each on its own line when not empty, then the link if there is one.
            var text = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 280 };
            text.Inlines.Add(new System.Windows.Documents.Bold(new System.Windows.Documents.Run(bubble.Title)));
            foreach (string line in new[] { bubble.Text, bubble.Description })
            {
                if (!string.IsNullOrEmpty(line))
                    text.Inlines.AddRange(new System.Windows.Documents.Inline[] { new System.Windows.Documents.LineBreak(), new System.Windows.Documents.Run(line) });
            }
            var popup = new System.Windows.Controls.Primitives.Popup
            {
                Child = new Border { Background = SystemColors.InfoBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1), Padding = new Thickness(6), Child = text },
                PlacementTarget = GetItemContainer(item),
                Placement = System.Windows.Controls.Primitives.PlacementMode.Top,
                StaysOpen = false,
            };
            // Stays ClosedByUser unless the link is clicked; Closed reports whichever value is
            // current.
            var reason = BubbleWindowClosedReason.ClosedByUser;
            if (!string.IsNullOrEmpty(bubble.Hyperlink))
            {
                // Hypertext is the visible label, falling back to the URL itself.
                var link = new System.Windows.Documents.Hyperlink(new System.Windows.Documents.Run(bubble.Hypertext ?? bubble.Hyperlink));
                link.Click += (sender, e) =>
                {
                    reason = BubbleWindowClosedReason.HyperlinkClicked;
                    // The reason is set before the popup closes, so the Closed handler reports the
                    // link click.
                    popup.IsOpen = false;
                    Windows.Sync.SimpleShareWorker.OpenWebUrl(bubble.Hyperlink);
                };
                text.Inlines.AddRange(new System.Windows.Documents.Inline[] { new System.Windows.Documents.LineBreak(), link });
            }
            popup.Closed += (sender, e) => bubble.BubbleWindowBubbleWindowClosed(reason);
            popup.IsOpen = true;
        }

        public static void RemoveAdditionalItem(string RegKey)
        {
            // Only the first pane with a matching RegistryKey is removed; the loop breaks right
            // after Remove because the enumerator cannot go on over a changed collection.
            foreach(var item in mApplicationStatusBar.AdditionalItems)
            {
                if(item.RegistryKey == RegKey)
                {
                    mApplicationStatusBar.AdditionalItems.Remove(item);
                    break;
                }
            }
        }

        public static void RemoveAdditionalItems()
        {
            mApplicationStatusBar.AdditionalItems.Clear();
        }

        internal static void ShowContextMenu(System.Windows.Controls.MenuItem menuItem, StatusBarItem item, System.Windows.Point point)
        {
            System.Windows.Rect rect;

            if (item != null && GetItemRect(item, out rect))
            {
                // Anchors the menu just above and left of the item's top-left corner: two
                // horizontal scale units left and one vertical unit up. Without a rectangle the
                // cursor position is used.
                Vector vector = new Vector(2.0 * -Util.DeviceIndependentScale.X, -Util.DeviceIndependentScale.Y);
                point = rect.Location + vector;
            }            
            else
            {
                point = Util.GetCursorPosition(false);
            }


            ContextMenuHost.TrackPopupMenu(menuItem, point);          
        }

        internal static bool GetItemRect(StatusBarItem item, out System.Windows.Rect rect)
        {
            // Handled tells whether a listener filled Rect; with no listener the result is false
            // and rect is the default Rect.
            NeedItemRectEventArgs e = new NeedItemRectEventArgs(item);
            if (NeedItemRect != null)
            {
                NeedItemRect(null, e);
            }
            rect = e.Rect;
            return e.Handled;
        }

        /// <summary>
        /// The element that shows the item, from the same listeners; null when none shows it.
        /// </summary>
        internal static FrameworkElement GetItemContainer(StatusBarItem item)
        {
            NeedItemRectEventArgs e = new NeedItemRectEventArgs(item);
            // Handled is ignored here; only Container matters.
            NeedItemRect?.Invoke(null, e);
            return e.Container;
        }

        internal static event EventHandler<NeedItemRectEventArgs> NeedItemRect;
        #endregion

        #region Service Implementation

        /// <summary>
        /// One request per query: listeners set Rect and Handled, or Container, for the given Item.
        /// </summary>
        internal class NeedItemRectEventArgs : HandledEventArgs
        {
            public NeedItemRectEventArgs(StatusBarItem item)
            {
                Item = item;
            }

            public System.Windows.Rect Rect
            {
                get;
                set;
            }

            public StatusBarItem Item
            {
                get;
                private set;
            }

            public FrameworkElement Container { get; set; }
        }

        /// <summary>
        /// Only the fields that Type uses are filled: Message for SetMessage, Message with Minimum
        /// and Maximum for BeginProgress, and Value for UpdateProgress.
        /// </summary>
        internal class UpdateMessageEventArgs : HandledEventArgs
        {
            public UpdateMessageType Type { get; set; }
            public String Message { get; set; }
            public double Minimum { get; set; }
            public double Maximum { get; set; }
            public double Value { get; set; }
        }

        internal enum UpdateMessageType
        {
            SetMessage,
            BeginProgress,
            UpdateProgress
        }

        /// <summary>
        /// Returns whether a listener marked the message handled, and false when nobody listens.
        /// </summary>
        public static bool SetMessage(string message)
        {
            UpdateMessageEventArgs e = new UpdateMessageEventArgs() { Type = UpdateMessageType.SetMessage, Message = message };
            if (UpdateMessage != null)
            {
                UpdateMessage(null, e);
            }
            return e.Handled;
        }

        public static bool BeginProgress(string label, double min, double max)
        {
            UpdateMessageEventArgs e = new UpdateMessageEventArgs() { 
                    Type = UpdateMessageType.BeginProgress, 
                    Message = label,
                    Minimum = min,
                    Maximum = max 
                };
            if (UpdateMessage != null)
            {
                UpdateMessage(null, e);
            }
            return e.Handled;

        }

        public static bool UpdateProgress(double value)
        {
            UpdateMessageEventArgs e = new UpdateMessageEventArgs() {
                Type = UpdateMessageType.UpdateProgress,
                Value = value
            };

            if (UpdateMessage != null)
            {
                UpdateMessage(null, e);
            }
            return e.Handled;
        }

        internal static event EventHandler<UpdateMessageEventArgs> UpdateMessage;
        #endregion


        #region Global Settings

        /// <summary>
        /// True from the static constructor onward; TrayItemCollection reads it as items are
        /// inserted.
        /// </summary>
        internal static bool AllowTrayItemAnimation
        {
            get;
            set;
        }

        internal static void SetupStatusBarContainer(IntPtr hWnd, int width, int height)
        {
            const int WS_CHILD = 0x40000000;
            const int WS_VISIBLE = 0x10000000;

            // Creates a visible child window of hWnd at (0,0) with the given size and puts a new
            // StatusBarContainer in it as the WPF root.
            var source = new HwndSource(0, WS_CHILD | WS_VISIBLE, 0, 0, 0, width, height, "StatusBar Host", hWnd);
            source.RootVisual = new StatusBarContainer();
        }

        #endregion
    }
}
