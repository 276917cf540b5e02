/*
 * Finds a quick access toolbar command, given its id or help topic, in the live WPF visual tree.
 * QATSource.FindMe first matches the command in the toolbar's item model, then locates the toolbar
 * element, either on the ribbon or in a separate window. It then walks that element's visual
 * items. A visible match is returned directly. Otherwise a QATFlyout wrapping the overflow button
 * and its popup is returned, and it opens that popup on demand to search inside.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Autodesk.Windows;
using Autodesk.Windows.ToolBars;

namespace Autodesk.AutoCAD.Windows.Help
{
    /// <summary>
    /// Stands for the toolbar's overflow popup, used when the wanted command has no visible element
    /// on the toolbar itself.
    /// </summary>
    internal class QATFlyout : UIFinderFlyoutItem
    {
        private Popup m_Flyout;

        internal QATFlyout(FrameworkElement overflowBtn, Popup popup)
            : base(overflowBtn)
        {
            m_Flyout = popup;
        }

        /// <summary>
        /// Accepts any item without checking it and only stores it as the sub-item that FindSubItem
        /// later searches for.
        /// </summary>
        internal override bool IsMe(RibbonItem ribbonItem)
        {
            m_CurrentSubItem = ribbonItem;
            return (true);
        }

        protected override Popup Flyout
        {
            get { return (m_Flyout); }
        }

        /// <summary>
        /// IsOpen is set before FindSubItem, so the search runs against the opened popup. The popup
        /// stays open until the caller calls CloseMe.
        /// </summary>
        internal UIFinderRibbonItem OpenMe()
        {
            m_Flyout.IsOpen = true;
            return (FindSubItem());
        }

        internal void CloseMe()
        {
            m_Flyout.IsOpen = false;
        }
    }

    /////////////////////////////////////////////////////////////////////////

    internal class QATSource : UIFinderSource
    {
        internal QATSource()
        {
        }

        /// <summary>
        /// Returns null when no visible toolbar item matches, when the toolbar element cannot be
        /// found, or when the match is hidden and no overflow button is listed.
        /// </summary>
        internal override UIFinderItem FindMe(string sTopic, bool bTopic)
        {
            RibbonItem item = FindItem(sTopic, bTopic);
            if (item != null)
            {
                FrameworkElement qat = FindQAT();
                if (qat != null)
                {
                    UIFinderItem uiFinderItem = null;
                    List<UIFinderRibbonItem> list = new List<UIFinderRibbonItem>();
                    UIFinderRibbonItem.LoadRibbonItem(qat, list);
                    foreach (UIFinderRibbonItem uiRibbonItem in list)
                    {
                        // Only the first matching item with a visible model is considered.
                        if (uiRibbonItem.Item.IsVisible && uiRibbonItem.IsMe(item))
                        {
                            // A match whose element is hidden leaves uiFinderItem null, so the
                            // overflow search below runs instead.
                            if (!uiRibbonItem.UIItem.IsVisible)
                                break;
                            uiRibbonItem.Location = UIFinderRibbonItem.RibbonItemLocation.Pin_flyout;
                            uiFinderItem = uiRibbonItem;
                            break;
                        }
                    }
                    if (uiFinderItem == null)
                    {
                        foreach (UIFinderRibbonItem uiRibbonItem in list)
                        {
                            // The overflow button is identified by reference against the toolbar
                            // model's OverflowButton.
                            if (uiRibbonItem.Item == ComponentManager.QuickAccessToolBar.OverflowButton)
                            {
                                Popup popup = FindOverflowPopup(qat);
                                QATFlyout qatFlyout = new QATFlyout(uiRibbonItem.UIItem, popup);
                                // The return value is ignored because this IsMe always returns
                                // true.
                                qatFlyout.IsMe(item);
                                uiFinderItem = qatFlyout;
                                break;
                            }
                        }
                    }
                    return (uiFinderItem);
                }
            }
            return (null);
        }

        /// <summary>
        /// Returns null when the toolbar is on a disabled ribbon or no presentation source carries
        /// a QuickAccessToolBarSource data context.
        /// </summary>
        private FrameworkElement FindQAT()
        {
            FrameworkElement qat = null;
            if (ComponentManager.QuickAccessToolBarLocation == QuickAccessToolBarLocation.Ribbon)
            {
                if (ComponentManager.Ribbon.IsEnabled)
                    qat = FindDataContext<QuickAccessToolBarSource>(ComponentManager.Ribbon);
            }
            else
            {
                foreach (PresentationSource pSource in PresentationSource.CurrentSources)
                {
                    // Roots of these four window types are skipped, so the scan only looks through
                    // the other presentation sources.
                    if ((pSource.RootVisual is Autodesk.AutoCAD.Ribbon.RibbonControlDockContainer) ||
                        (pSource.RootVisual is Autodesk.Internal.Windows.RibbonPanelFrame) ||
                        (pSource.RootVisual is Autodesk.Internal.InfoCenter.InfoToolbar) ||
                        (pSource.RootVisual is Autodesk.AutoCAD.StatusBar.StatusBarContainer))
                        continue;

                    FrameworkElement QATSource =
                        FindDataContext<QuickAccessToolBarSource>(pSource.RootVisual);
                    // The first source that yields a toolbar ends the scan, so later sources are
                    // never examined.
                    if (QATSource != null)
                    {
                        qat = QATSource;
                        break;
                    }
                }
            }
            return (qat);
        }

        private RibbonItem FindItem(string sTopic, bool bTopic)
        {
            // Hidden top-level items are skipped, but sub-items of a visible list button are
            // compared without checking their own visibility.
            foreach (RibbonItem ribbitem in ComponentManager.QuickAccessToolBar.Items)
            {
                if (ribbitem.IsVisible)
                {
                    // A list button is matched only through its sub-items, never by its own id or
                    // topic.
                    if (ribbitem is RibbonListButton)
                    {
                        foreach (RibbonItem sub in (ribbitem as RibbonListButton).Items)
                        {
                            if (UIFinderRibbonItem.GetIdOrHelpTopic(sub, bTopic) == sTopic)
                                return (sub);
                        }
                    }
                    else
                    {
                        if (UIFinderRibbonItem.GetIdOrHelpTopic(ribbitem, bTopic) == sTopic)
                            return (ribbitem);
                    }
                }
            }
            return (null);
        }

        /// <summary>
        /// Depth-first search of the visual tree for the popup named mOverflowPopup. A Popup with
        /// any other name ends that branch without looking at its children.
        /// </summary>
        private Popup FindOverflowPopup(DependencyObject element)
        {
            Popup popup = (element as Popup);
            if (popup != null)
            {
                if (popup.Name == "mOverflowPopup")
                    return (popup);
            }
            else
            {
                int count = VisualTreeHelper.GetChildrenCount(element);
                for (int i = 0; i < count; ++i)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(element, i);
                    Popup sub = FindOverflowPopup(child);
                    if (sub != null)
                        return (sub);
                }
            }
            return (null);
        }
    }
}
