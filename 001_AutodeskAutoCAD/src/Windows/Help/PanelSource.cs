namespace Autodesk.AutoCAD.Windows.Help {
    using Autodesk.Windows;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    internal class PanelSource : UIFinderSource {
        private Collection<UIFinderRibbonItem> m_items; // Source of panel Slide Outs, Flyout Menus created in Load
        private FlyoutSource m_flyout;
        private FrameworkElement m_root;
        private bool m_collapseBySetting; // Collapse because of AutoHide or Is Collapsed

        internal PanelSource(FrameworkElement root) {
            m_root = root;
            // A floating panel is never treated as collapsed by the auto-hide mode, only by its
            // own IsCollapsed flag.
            m_collapseBySetting = !Panel.IsFloating && ((ComponentManager.Ribbon.CurrentAutoHideMode == Autodesk.Internal.Windows.RibbonAutoHideMode.Focus)    ||
                                                        (ComponentManager.Ribbon.CurrentAutoHideMode == Autodesk.Internal.Windows.RibbonAutoHideMode.Toggle) ||
                                                        Panel.IsCollapsed);
        }

        internal RibbonPanel Panel {
            get { return m_root.DataContext as RibbonPanel; }
        }

        internal override UIFinderItem FindMe(String sTopic, Boolean bTopic) {
            if (!PanelCollapsed) {
                foreach (UIFinderRibbonItem item in m_items) {
                    if (item.IsMe(sTopic, bTopic)) {
                        return item;
                    }
                }
            }

            // Load must run first; m_flyout is null until then.
            if (!m_flyout.IsMe(sTopic, bTopic)) {
                return null;
            }
            return m_flyout;
        }

        /// <summary>
        /// With bVisible false, only the pop-out area of an unpinned panel is searched.
        /// </summary>
        internal UIFinderItem FindMe(String sTopic, Boolean bTopic, Boolean bVisible) {
            if (bVisible && !PanelCollapsed) {
                foreach (UIFinderRibbonItem item in m_items) {
                    if (item.IsMe(sTopic, bTopic)) {
                        // The location is overwritten on the shared item, so a later search sees
                        // Floating even after the panel docks.
                        if (Panel.IsFloating) {
                            item.Location = UIFinderRibbonItem.RibbonItemLocation.Floating;
                        }
                        return item;
                    }
                }
            }

            // Check and determine if this is the dialog launcher
            if (bVisible && (Panel.Source.DialogLauncher != null)) {
                // The launcher counts only when the panel is expanded and unpinned, or the ribbon
                // auto-hides on focus; a match that the flyout does not own returns null rather
                // than searching further.
                if (((!Panel.IsPinned && !PanelCollapsed) || (Autodesk.Windows.ComponentManager.Ribbon.CurrentAutoHideMode == Autodesk.Internal.Windows.RibbonAutoHideMode.Focus)) &&
                    ((UIFinderRibbonItem.GetIdOrHelpTopic(Panel.Source.DialogLauncher, bTopic) == sTopic))) {
                    if (!m_flyout.IsMe(Panel.Source.DialogLauncher)) {
                        return null;
                    }
                    return m_flyout;
                }
            }

            // If it's pinned, then slide out would be visible, thus
            // it would check for a match in FindMe above
            if (bVisible == Panel.IsPinned) {
                if (!m_flyout.IsMe(sTopic, bTopic)) {
                    return null;
                }
                return m_flyout;
            }
            return null;
        }

        internal UIFinderItem FindMe(RibbonItem findItem) {
            if (!PanelCollapsed) {
                foreach (UIFinderRibbonItem item in m_items) {
                    if (item.IsMe(findItem)) {
                        return item;
                    }
                }
            }

            if (!m_flyout.IsMe(findItem)) {
                return null;
            }
            return m_flyout;
        }

        private ICollection<UIFinderRibbonItem> Items {
            get {
                if (m_items == null) {
                    m_items = new Collection<UIFinderRibbonItem>();
                }
                return m_items;
            }
        }

        internal void Load() {
            Popup popup = null;
            FrameworkElement flyoutBtn = null;
            LoadItem(m_root, ref popup, ref flyoutBtn);
            // A collapsed panel shows as a flyout itself, so the root stands in for the title-bar
            // button; flyoutBtn may be null when no PART_PanelTitleBar was found.
            m_flyout = new FlyoutSource((PanelCollapsed ? m_root : flyoutBtn), popup); // if collapsed, panel is flyout panel
            m_flyout.PanelCollapsed = PanelCollapsed;
        }

        /// <summary>
        /// Load ribbon items in slideout panels when first show selected
        /// Items with help will be shown, but will exclude:
        /// 1) Small items in Flyout dropdown
        /// 2) Flyout dropdown button
        /// m_items will not be set unless AutoHideMode is off
        /// </summary>
        private void LoadItem(FrameworkElement uiItem, ref Popup flyout, ref FrameworkElement flyoutBtn) {
            RibbonItem item = uiItem.DataContext as RibbonItem;
            if (item != null) {
                // When collapsed by setting, nothing is added, m_items stays null, and every later
                // search falls through to the flyout.
                if (!m_collapseBySetting && uiItem.IsVisible) { // Add visible elements to source list
                    if (item is RibbonListButton) {
                        Items.Add(new UIFinderPopupItem(uiItem));
                    }
                    else if (UIFinderRibbonItem.IsNonFlyoutItem(item)) { // Large buttons, flyout buttons with arrow
                        Items.Add(new UIFinderRibbonItem(uiItem));
                    }
                }
            }
            else if (uiItem is Popup) {
                // Recursion stops at a Popup and at the title bar, so items inside them are never
                // added to the visible list.
                flyout = uiItem as Popup;
            }
            else if (uiItem.Name == "PART_PanelTitleBar") {
                flyoutBtn = uiItem;
            }
            else {
                // Only elements without a RibbonItem DataContext are descended into; a matched
                // RibbonItem element hides its own children from the scan.
                for (int i = 0, length = VisualTreeHelper.GetChildrenCount(uiItem); i < length; ++i) {
                    FrameworkElement element = VisualTreeHelper.GetChild(uiItem, i) as FrameworkElement;
                    if (element != null) {
                        LoadItem(element, ref flyout, ref flyoutBtn);
                    }
                }
            }
        }

        /// <summary>
        /// Not to be confused with CollapsedBySetting, Panel may be Collapsed by
        /// * User selection
        /// * Resolution (Will lose AutoHide as well)
        /// </summary>
        private Boolean PanelCollapsed {
            // Collapsed means no item was added during Load: m_items stays null until the first
            // visible item is added, so an empty scan also counts as collapsed.
            get { return m_items == null; }
        }
    }
}
