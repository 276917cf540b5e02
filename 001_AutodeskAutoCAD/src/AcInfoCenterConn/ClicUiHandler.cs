/*
 * Connects a clicui service to the InfoCenter toolbar. Initialize subscribes to the login button's
 * drop-down and to the service's display event. Each display event rebuilds a list of ribbon menu
 * items from the fixed UI, then renders the temporal UI into a ClicControl. That control is
 * created on first use inside the toolbar item "ID_IC_ClicUIButton". When the login drop-down
 * opens, entries it lacks are merged in from the list. Clicks on the control and on menu items go
 * back to the service as UTF-8 bytes through SendUiAction; the class serves as the ICommand behind
 * those menu items.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.AutoCAD.Windows.InfoCenterAcconn;
using Autodesk.Windows;
using Autodesk.Internal.InfoCenter;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public class ClicUiHandler : ICommand
    {
        /// <summary>
        /// One shared instance, reached through Instance; Initialize must be called on it before
        /// any event reaches this class.
        /// </summary>
        private static ClicUiHandler clicUi = new ClicUiHandler();
        private ClicControl cliccontrol;
        private Autodesk.Windows.RibbonItemControl ribbonitemcontrol;

        /// <summary>
        /// Rebuilt on each display event; these same item objects are what get inserted into the
        /// login drop-down.
        /// </summary>
        private List<RibbonMenuItem> menuitems = new List<RibbonMenuItem>();

        public static ClicUiHandler Instance { get { return clicUi; } }

        internal void Initialize()
        {
            Autodesk.Windows.ComponentManager.InfoCenterToolBar.WebServicesLoginButton.DropDownOpened += WebServicesLoginButton_DropDownOpened;
            ClicUi.Instance().ClicUiDisplay += ClicControl_ClicUiDisplay;
        }
        

        #region event

        private void ClicControl_ClicUiDisplay(object sender, ClicUiEventArgs e)
        {

            // Cleared first so the list holds only the menu from the latest display event.
            menuitems.Clear();
            foreach (Autodesk.AutoCAD.Internal.Windows.ClicMenuUi clicui in e.FixedUi.MenuItems)
            {
                RibbonMenuItem ribbonItem = new RibbonMenuItem();
                ribbonItem.Text = clicui.Text;
                ribbonItem.IsEnabled = clicui.Enabled;
                // The whole action byte array is decoded, so any trailing zero bytes stay in the
                // UID as '\0' characters; Execute encodes the UID back to bytes to send the
                // action.
                ribbonItem.UID = Encoding.UTF8.GetString(clicui.Action, 0, clicui.Action.Length);
                // With this class as handler, choosing the item calls Execute with the item as
                // parameter.
                ribbonItem.CommandHandler = this;
                menuitems.Add(ribbonItem);
            }

            DisplayClicUi(e.TemporalUi);
        }

        private void WebServicesLoginButton_DropDownOpened(object sender, EventArgs e)
        {
            WebServicesLoginButton webBtn = sender as WebServicesLoginButton;
            if (webBtn == null)
            {
                return;
            }

            // Before the first display event there is nothing to merge.
            if (menuitems.Count <= 0)
            {
                return;
            }

            bool hasSignOutAndQuit = false;
            // UIDs compare without regard to case, and existing entries with an empty UID are not
            // counted.
            HashSet<String> existingUids = new HashSet<String>(StringComparer.OrdinalIgnoreCase);
            foreach (var existingItem in webBtn.Items)
            {
                if (!String.IsNullOrEmpty(existingItem.UID))
                    existingUids.Add(existingItem.UID);
            }
            // A separator goes before the entries only when some entry is not there yet.
            if (menuitems.Exists(item => !existingUids.Contains(item.UID)))
                webBtn.Items.Add(new RibbonSeparator());
            
            foreach (var item in menuitems)
            {
                // Entries already present are skipped, so opening the drop-down again does not
                // duplicate them; the sign-out check below still looks at every entry.
                if (!existingUids.Contains(item.UID))
                {
                    webBtn.Items.Add(item);
                }

                // The constant ends in two NUL characters, so it matches only a UID whose action
                // bytes ended with exactly two zero bytes.
                if (string.Compare(item.UID, "ACTION_SIGN_OUT_AND_QUIT\0\0", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    hasSignOutAndQuit = true;
                }
            }

            // identical features were added in AutoCAD-2020 in clicui So use them rather than our inserted
            // AutoCAD login integration features.
            if (hasSignOutAndQuit)
            {
                // The item is found in one loop and removed after it, since removing from Items
                // while enumerating it would throw; only the first ID_SIGN_OUT entry is removed.
                RibbonItem itemRemove = null;
                foreach (RibbonItem item in webBtn.Items)
                {
                    if (string.Compare(item.Id, "ID_SIGN_OUT", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        itemRemove = item;
                        break;
                    }
                }

                if (itemRemove != null)
                {
                    webBtn.Items.Remove(itemRemove);
                }
            }
        }
        #endregion event

        #region ClicUi

        internal void DisplayClicUi(Autodesk.AutoCAD.Internal.Windows.ClicTemporalUi temporalUi)
        {
            // The control is built lazily; the second check is needed because CreateControl leaves
            // it null when the toolbar item is not found, and the display is then dropped.
            if (cliccontrol == null)
            {
                CreateControl();
            }
            if (cliccontrol == null)
            {
                return;
            }
            // With no action, UserData keeps its earlier value; while it is still null, clicks on
            // the control are ignored.
            if (temporalUi.Action != null)
            {
                string dataStr = Encoding.UTF8.GetString(temporalUi.Action, 0, temporalUi.Action.Length);
                cliccontrol.UserData = dataStr;
            }

            // Bytes 1, 2 and 3 of each color array become red, green and blue; byte 0 is not read.
            cliccontrol.ClicBackgroundBrush = new SolidColorBrush(Color.FromRgb(temporalUi.Style.Normal.BackgroundColor[1], temporalUi.Style.Normal.BackgroundColor[2], temporalUi.Style.Normal.BackgroundColor[3]));
            cliccontrol.ClicBorderBrush = new SolidColorBrush(Color.FromRgb(temporalUi.Style.Normal.BorderColor[1], temporalUi.Style.Normal.BorderColor[2], temporalUi.Style.Normal.BorderColor[3]));
            cliccontrol.ClicForegroundBrush = new SolidColorBrush(Color.FromRgb(temporalUi.Style.Normal.FontColor[1], temporalUi.Style.Normal.FontColor[2], temporalUi.Style.Normal.FontColor[3]));
            cliccontrol.ClicHoverBackgroundBrush = new SolidColorBrush(Color.FromRgb(temporalUi.Style.Hover.BackgroundColor[1], temporalUi.Style.Hover.BackgroundColor[2], temporalUi.Style.Hover.BackgroundColor[3]));
            cliccontrol.ClicHoverBorderBrush = new SolidColorBrush(Color.FromRgb(temporalUi.Style.Hover.BorderColor[1], temporalUi.Style.Hover.BorderColor[2], temporalUi.Style.Hover.BorderColor[3]));
            cliccontrol.ClicHoverForegroundBrush = new SolidColorBrush(Color.FromRgb(temporalUi.Style.Hover.FontColor[1], temporalUi.Style.Hover.FontColor[2], temporalUi.Style.Hover.FontColor[3]));
            cliccontrol.mText.FontFamily = new FontFamily(temporalUi.Style.FontFamily);
            cliccontrol.mText.FontSize = temporalUi.Style.FontSize;
            if (temporalUi.Style.FontBold)
            {
                cliccontrol.mText.FontWeight = FontWeights.Bold;
            }
            if (temporalUi.Style.FontItalic)
            {
                cliccontrol.mText.FontStyle = FontStyles.Italic;
            }
            cliccontrol.mText.Text = temporalUi.Text;

            if (!string.IsNullOrEmpty(temporalUi.Badge))
            {
                // BeginInit and EndInit group the settings into one load; DecodePixelWidth decodes
                // the badge at the image's width, and Freeze makes the bitmap read-only.
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(temporalUi.Badge, UriKind.RelativeOrAbsolute);
                bitmapImage.DecodePixelWidth = (int)cliccontrol.mImage.Width;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                cliccontrol.mImage.Source = bitmapImage;
            }


            // The host item is hidden together with the control so the toolbar slot collapses as
            // well.
            if (temporalUi.Display)
            {
                cliccontrol.Visibility = Visibility.Visible;
                ribbonitemcontrol.Visibility = Visibility.Visible;
            }
            else
            {
                cliccontrol.Visibility = Visibility.Collapsed;
                ribbonitemcontrol.Visibility = Visibility.Collapsed;
            }
        }

        private void CreateControl()
        {
            if (cliccontrol != null)
            {
                return;
            }
            // Searches the whole InfoCenter toolbar visual tree for the ribbon item whose Id is
            // "ID_IC_ClicUIButton".
            ribbonitemcontrol = FindChildById(Autodesk.Windows.ComponentManager.InfoCenterToolBar, "ID_IC_ClicUIButton") as Autodesk.Windows.RibbonItemControl;
            if (ribbonitemcontrol == null)
            {
                return;
            }
            cliccontrol = new ClicControl();
            cliccontrol.mButton.Click += Cliccontrol_Click;

            // The width is text plus image plus the outer margins, e.g. a text width of 60, image
            // width of 16, image left margin 4 and text right margin 4 give 84.
            double width = cliccontrol.mText.Width + cliccontrol.mImage.Width + cliccontrol.mImage.Margin.Left + cliccontrol.mText.Margin.Right;
            Autodesk.Windows.RibbonItem row = ribbonitemcontrol.DataContext as Autodesk.Windows.RibbonItem;
            if (row != null)
            {
                row.Width = width;
            }
            
            // Set the width & height since we replace default RibbonItemControl
            DockPanel dpanel = FindChildByType(ribbonitemcontrol, typeof(DockPanel)) as DockPanel;
            if (dpanel != null)
            {
                if (dpanel.Children.Count > 0)
                {
                    // Destroy existing window handle in DockPanel. 
                    // This will handle the issue that call DestroyWindow in HwndHost destructure cause RibbonControl exception
                    // since its window handle can't be found.
                    System.Windows.Interop.HwndHost host = dpanel.Children[0] as System.Windows.Interop.HwndHost;
                    if (host != null)
                    {
                        IntPtr hWnd = host.Handle;
                        // The native window is destroyed before the children are cleared.
                        Win32.DestroyWindow(host.Handle);
                    }

                    dpanel.Children.Clear();
                }

                dpanel.Children.Add(cliccontrol);
                dpanel.Width = width;
                dpanel.MinWidth = width;
                // The panel is 2 units shorter than the toolbar's rendered height.
                dpanel.Height = (Autodesk.Windows.ComponentManager.InfoCenterToolBar.ActualHeight - 2);
                ribbonitemcontrol.Width = Double.NaN; // Set RibbonItemControl's width by ClicUi component's width.
                ribbonitemcontrol.ToolTip = null;  // Set RibbonItemControl's tooltip to null since ClicUi component has its own tooltip
                // Called only after the control has been placed in the panel.
                ComponentManager.ShowClicUI();
            }
        }

        /// <summary>
        /// Depth-first search that tests each node before its children and returns the first match;
        /// the type test is exact, so a subclass of RibbonItemControl is never matched.
        /// </summary>
        private static Visual FindChildById(Visual element, string id)
        {
            if (element == null)
                return null;
            if (element.GetType() == typeof(RibbonItemControl))
            {
                RibbonItemControl ribbonitemControl = element as RibbonItemControl;
                if (ribbonitemControl != null && ribbonitemControl.DataContext != null && (ribbonitemControl.DataContext as RibbonItem).Id == id)
                {
                    return element;
                }
            }

            Visual foundElement = null;
            
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                foundElement = FindChildById(VisualTreeHelper.GetChild(element, i) as Visual, id);
                if (foundElement != null)
                {
                    break;
                }
            }

            return foundElement;
        }
      
        /// <summary>
        /// Unlike FindChildById, IsInstanceOfType also matches derived types, and the element
        /// itself is tested first, so passing a DockPanel returns it.
        /// </summary>
        private static Visual FindChildByType(Visual element, Type typeToFind)
        {
            if (element == null)
                return null;

            if (typeToFind.IsInstanceOfType(element))
            {
                return element;
            }

            Visual foundElement = null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                foundElement = FindChildByType(VisualTreeHelper.GetChild(element, i) as Visual, typeToFind);
                if (foundElement != null)
                {
                    break;
                }
            }

            return foundElement;
        }
        #endregion ClicUi

        private void Cliccontrol_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            FrameworkElement fsender = sender as FrameworkElement;
            if (fsender == null || cliccontrol.UserData == null)
            {
                return;
            }


            // Without a presentation source, x and y stay 0 and w and h remain the size rather
            // than right and bottom edges.
            int x = 0;
            int y = 0;
            int w = (int)fsender.ActualWidth;
            int h = (int)fsender.ActualHeight;

            Point point = fsender.PointToScreen(new Point(0d, 0d));
            PresentationSource presentationSource = PresentationSource.FromVisual(fsender);
            if (presentationSource != null)
            {
                // Converts device pixels to device-independent units, then w and h become edges:
                // at 1.5 scale a corner at (150, 30) becomes (100, 20), and an 80 by 24 button
                // gives w 180 and h 44.
                Point p = presentationSource.CompositionTarget.TransformFromDevice.Transform(point);
                x = (int)p.X;
                y = (int)p.Y;
                w += x;
                h += y;
            }

            byte[] byteData = Encoding.UTF8.GetBytes(cliccontrol.UserData);
            ClicUi.Instance().SendUiAction(byteData, x, y, w, h);
        }

        // ICommand - Determines whether this instance can execute the specified parameter
        public bool CanExecute(object parameter)
        {
            // Returns true for every parameter; whether an item is enabled comes from IsEnabled
            // set in ClicControl_ClicUiDisplay.
            return true;
        }
        // ICommand - Sends the menu item's UID value to run clicui
        public void Execute(object parameter)
        {
            RibbonMenuItem item = parameter as RibbonMenuItem;
            if (item == null)
            {
                return;
            }

            byte[] byteData = Encoding.UTF8.GetBytes(item.UID);
            // Menu actions send a zero rectangle, while control clicks send the button's screen
            // bounds.
            ClicUi.Instance().SendUiAction(byteData, 0, 0, 0, 0);

            // Raised after every executed action.
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, new EventArgs());
        }
        public event EventHandler CanExecuteChanged;
    }
}
