/*
 * Adds a separate new-tab button element to a tab control's UI Automation tree as one more child
 * after the tab items, and reports a fixed class name for the control to automation clients.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
namespace Autodesk.AutoCAD.UserControls
{
    class CustomTabControlAutomationPeer : TabControlAutomationPeer
    {
        private UIElement mNewTabButtonUIElement;

        public CustomTabControlAutomationPeer(TabControl owner, UIElement newTabButtonUIElement) : base(owner)
        {
            mNewTabButtonUIElement = newTabButtonUIElement;
        }

        protected override string GetClassNameCore()
        {
            return "NewTabPageCustomButtonControl";
        }

        protected override System.Collections.Generic.List<AutomationPeer> GetChildrenCore()
        {
            System.Collections.Generic.List<AutomationPeer> children = base.GetChildrenCore();
            // When the base peer returns null, null is passed on as is and the button peer is not
            // added, so the button is exposed only alongside the tab item peers.
            if (children == null)
            {
                return null;
            }
            TabControl ownerTabControl = this.Owner as TabControl;
            if (ownerTabControl != null && mNewTabButtonUIElement != null)
            {
                // CreatePeerForElement returns the element's peer, creating it if needed; it is
                // appended last, so automation clients list it after every tab item.
                AutomationPeer tabNewPageButtonPeer = UIElementAutomationPeer.CreatePeerForElement(mNewTabButtonUIElement);
                if (tabNewPageButtonPeer != null)
                {
                    children.Add(tabNewPageButtonPeer);
                }
            }

            return children;
        }
    }
}
