using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Autodesk.AutoCAD.Windows.Features;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Windows.Help
{
    /// <summary>
    /// A user interface element found for a command macro id or help topic; Show points the user
    /// to it.
    /// </summary>
    internal abstract class UIFinderItem
    {
        /// <summary>
        /// The element to show, or null when it is not on the screen.
        /// </summary>
        internal abstract FrameworkElement UIItem { get; }

        internal virtual void Show()
        {
            UIItem?.Highlight(true, UIHighlighter.AdornerType.Default);
        }
    }

    /// <summary>
    /// A ribbon or toolbar item on the screen.
    /// </summary>
    internal class UIFinderRibbonItem : UIFinderItem
    {
        internal enum RibbonItemLocation
        {
            Ribbon,
            Floating,
            Pin_flyout,
        }

        readonly FrameworkElement mUIItem;

        internal UIFinderRibbonItem(FrameworkElement uiItem)
        {
            mUIItem = uiItem;
        }

        internal RibbonItem Item => mUIItem.DataContext as RibbonItem;

        internal override FrameworkElement UIItem => mUIItem;

        internal RibbonItemLocation Location { get; set; } = RibbonItemLocation.Ribbon;

        internal bool IsMe(string sTopic, bool bTopic)
        {
            return Item != null && GetIdOrHelpTopic(Item, bTopic) == sTopic;
        }

        internal virtual bool IsMe(RibbonItem ribbonItem)
        {
            return Item == ribbonItem;
        }

        /// <summary>
        /// The item's help topic (the context) or its id (the macro).
        /// </summary>
        internal static string GetIdOrHelpTopic(RibbonItem item, bool bTopic)
        {
            return bTopic ? item.HelpTopic : item.Id;
        }

        /// <summary>
        /// True for an item shown on its own on a panel; separators are not.
        /// </summary>
        internal static bool IsNonFlyoutItem(RibbonItem item)
        {
            return !(item is RibbonSeparator);
        }

        /// <summary>
        /// Every item shown below the element, in order.
        /// </summary>
        internal static void LoadRibbonItem(FrameworkElement root, List<UIFinderRibbonItem> list)
        {
            var elements = new List<FrameworkElement>();
            UIFinderSource.FindDataContext<RibbonItem>(root, elements);
            list.AddRange(elements.Select(element => new UIFinderRibbonItem(element)));
        }
    }

    /// <summary>
    /// A list button: the button itself is what is shown.
    /// </summary>
    internal class UIFinderPopupItem : UIFinderRibbonItem
    {
        internal UIFinderPopupItem(FrameworkElement uiItem) : base(uiItem)
        {
        }
    }

    /// <summary>
    /// A button whose flyout holds the item sought (m_CurrentSubItem); the item is found once the
    /// flyout is open.
    /// </summary>
    internal abstract class UIFinderFlyoutItem : UIFinderRibbonItem
    {
        protected RibbonItem m_CurrentSubItem;

        internal UIFinderFlyoutItem(FrameworkElement uiItem) : base(uiItem)
        {
        }

        protected abstract Popup Flyout { get; }

        protected UIFinderRibbonItem FindSubItem()
        {
            if (!(Flyout?.Child is FrameworkElement content))
                return null;
            var items = new List<UIFinderRibbonItem>();
            LoadRibbonItem(content, items);
            return items.FirstOrDefault(item => item.IsMe(m_CurrentSubItem));
        }
    }

    /// <summary>
    /// A panel's flyout: the slide-out of a panel, or the whole panel when it is collapsed.
    /// </summary>
    internal class FlyoutSource : UIFinderItem
    {
        readonly FrameworkElement mButton;
        readonly Popup mPopup;

        internal FlyoutSource(FrameworkElement button, Popup popup)
        {
            mButton = button;
            mPopup = popup;
        }

        internal bool PanelCollapsed { get; set; }

        internal override FrameworkElement UIItem => mButton;

        IEnumerable<UIFinderRibbonItem> Items()
        {
            var items = new List<UIFinderRibbonItem>();
            if (mPopup?.Child is FrameworkElement content)
                UIFinderRibbonItem.LoadRibbonItem(content, items);
            if (PanelCollapsed && mButton != null)
                UIFinderRibbonItem.LoadRibbonItem(mButton, items);
            return items;
        }

        internal bool IsMe(string sTopic, bool bTopic) => Items().Any(item => item.IsMe(sTopic, bTopic));

        internal bool IsMe(RibbonItem ribbonItem) => Items().Any(item => item.IsMe(ribbonItem));
    }

    /// <summary>
    /// +FINDUI: finds the element of a command macro id or help topic on the ribbon's panels,
    /// then on the quick access toolbar, shows it, and tells where it is. The element shown last
    /// is no longer highlighted, and the toolbar's overflow it opened is closed again.
    /// </summary>
    internal static class UIFinder
    {
        static FrameworkElement sHighlighted;
        static QATFlyout sOpenFlyout;

        internal static string FindMe(string id, bool isContext)
        {
            sHighlighted?.Highlight(false, UIHighlighter.AdornerType.Default);
            sOpenFlyout?.CloseMe();
            sHighlighted = null;
            sOpenFlyout = null;
            UIFinderItem found = null;
            string where = null;
            RibbonControl ribbon = ComponentManager.Ribbon;
            if (ribbon != null)
            {
                var panels = new List<FrameworkElement>();
                UIFinderSource.FindDataContext<RibbonPanel>(ribbon, panels);
                foreach (FrameworkElement panel in panels)
                {
                    var source = new PanelSource(panel);
                    source.Load();
                    found = source.FindMe(id, isContext, true) ?? source.FindMe(id, isContext, false);
                    if (found != null)
                    {
                        where = source.Panel?.Source?.Id;
                        if ((found as UIFinderRibbonItem)?.Location == UIFinderRibbonItem.RibbonItemLocation.Floating)
                            where = string.Format(ResxResource.GetString("FindUI_FloatingPanel"), where);
                        break;
                    }
                }
            }
            if (found == null)
            {
                found = new QATSource().FindMe(id, isContext);
                where = ResxResource.GetString("FindUI_QuickAccessToolbar");
            }
            if (found == null)
                return string.Format(ResxResource.GetString("FindUI_NotFound"), id);

            // An item in the toolbar's overflow is shown in its opened overflow menu.
            if (found is QATFlyout flyout)
            {
                sOpenFlyout = flyout;
                found = flyout.OpenMe() ?? found;
            }
            found.Show();
            sHighlighted = found.UIItem;
            return string.Format(ResxResource.GetString("FindUI_Found"), id, where);
        }
    }
}
