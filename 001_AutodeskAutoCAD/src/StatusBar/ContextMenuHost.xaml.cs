using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Ribbon;
using Point = System.Windows.Point;
using MenuItem = System.Windows.Controls.MenuItem;
using Application = System.Windows.Application;
using Window = System.Windows.Window;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.StatusBar
{
    /// <summary>
    /// Interaction logic for ContextMenuHost.xaml
    /// </summary>
    internal partial class ContextMenuHost : Window
    {
        public ContextMenuHost()
        {
            InitializeComponent();
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(ModalContextMenu_IsVisibleChanged);
        }

        private void ModalContextMenu_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                ShowMenu();
            }
        }

        /// <summary>
        /// The menu is opened while the host window is shown; if it fails to open, the host closes
        /// at once so ShowDialog does not stay blocked on an empty window.
        /// </summary>
        private void ShowMenu()
        {        
            PART_Menu.PlacementTarget = LayoutRoot;            
            PART_Menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            PART_Menu.IsOpen = true;
            Focus();

            if (!PART_Menu.IsOpen)
            {
                Close();
            }
        }

        /// <summary>
        /// Closing the menu ends the modal host, returning control to TrackPopupMenu.
        /// </summary>
        private void PART_Menu_Closed(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// This function creates a new ContextMenu on the same thread as the caller with the same parameters and style of
        /// a MenuItem context menu, then puts it in HwndSource object then render it to the screen.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="point"></param>
        internal static void TrackPopupMenu(System.Windows.Controls.MenuItem item, Point point)
        {           
            ContextMenuHost menuHost = new ContextMenuHost();
            // Callers pass pixels; the window's Left and Top are in device-independent units.
            point = point.FromPixelToDIP();
            menuHost.Left = point.X;
            menuHost.Top = point.Y;

            //Transfer items from Menu MenuItem to the ContextMenu MenuItem            
            var menuItems = new object[item.Items.Count];
            // Items are moved, not copied, because an element can have only one logical parent;
            // afterwards the source MenuItem is empty.
            item.Items.CopyTo(menuItems, 0);            
            item.Items.Clear();            
            foreach (var menuItem in menuItems)
                menuHost.PART_Menu.Items.Add(menuItem);           
            
            if (RibbonServices.RibbonPaletteSet == null) //This happens when you run script with no Ribbon
            {
                menuHost.ShowDialog();
            }
            else //This is the default flow, show the window without ribbon disabled
            {
                // The ribbon stays enabled during this modal loop, and the previous setting is put
                // back even if ShowDialog throws.
                bool orig = RibbonServices.RibbonPaletteSet.SuppressDisableRibbonInModal;
                try
                {
                    RibbonServices.RibbonPaletteSet.SuppressDisableRibbonInModal = true;
                    menuHost.ShowDialog();
                }
                catch (System.Exception)
                { }
                finally
                {
                    RibbonServices.RibbonPaletteSet.SuppressDisableRibbonInModal = orig;
                }
            }

            // The items go back to their menu once it has closed, for the next right click.
            menuItems = new object[menuHost.PART_Menu.Items.Count];
            menuHost.PART_Menu.Items.CopyTo(menuItems, 0);
            menuHost.PART_Menu.Items.Clear();
            foreach (var menuItem in menuItems)
                item.Items.Add(menuItem);
        }
    }
}
