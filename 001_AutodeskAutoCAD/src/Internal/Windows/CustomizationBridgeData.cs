/*
 * Pairs an element ID with a menu group name and lets ribbon code read that pair back from any
 * RibbonItem or RibbonPanelSource whose SourceObject holds it. Every static helper does an "as"
 * cast on SourceObject, so an object carrying any other source, or none, reads as having no data
 * rather than throwing.
 */
using System.Windows;
using System.Xml.XPath;
using System.Security.Permissions;
using System.Windows.Controls;
using AcConstDef = Autodesk.AutoCAD.Ribbon.Constants;

using AdWindows = Autodesk.AutoCAD.Windows;

using Autodesk.Windows;

using Autodesk.AutoCAD.Ribbon;



namespace Autodesk.AutoCAD.Internal.Windows
{
    class CustomizationBridgeData
    {
        string msElementID;
        string msMenuGroupName;

        /// <summary>
        /// Stores both strings as given, with no check, so either may be null or empty.
        /// </summary>
        public CustomizationBridgeData(string elementID, string menuGroupName)
        {
            msElementID = elementID;
            msMenuGroupName = menuGroupName;
        }

        internal string ElementID
        {
            get { return msElementID; }
            set { msElementID = value; }
        }

        internal string MenuGroupName
        {
            get { return msMenuGroupName; }
            set { msMenuGroupName = value; }
        }

        /// <summary>
        /// True only when SourceObject is this type; the panel-source overload below applies the
        /// same test.
        /// </summary>
        public static bool HasData(RibbonItem item)
        {
            CustomizationBridgeData cbd = item.SourceObject as CustomizationBridgeData;
            return cbd != null;
        }

        public static bool HasData(RibbonPanelSource panelSource)
        {
            CustomizationBridgeData cbd = panelSource.SourceObject as CustomizationBridgeData;
            return cbd != null;
        }

        /// <summary>
        /// Returns null both when SourceObject is not this type and when the stored ID is itself
        /// null, so call HasData first if the two cases must be told apart.
        /// </summary>
        public static string GetElementID(RibbonItem item)
        {
            CustomizationBridgeData cbd = item.SourceObject as CustomizationBridgeData;
            if (cbd != null)
            {
                return cbd.ElementID;                                
            }
            return null;
        }

        public static string GetElementID(RibbonPanelSource panelSource)
        {
            CustomizationBridgeData cbd = panelSource.SourceObject as CustomizationBridgeData;
            if (cbd != null)
            {
                return cbd.ElementID;
            }
            return null;
        }

        /// <summary>
        /// Mirrors GetElementID but reads the menu group name, with the same null result when no
        /// data is attached.
        /// </summary>
        public static string GetMenuGroupName(RibbonItem item)
        {
            CustomizationBridgeData cbd = item.SourceObject as CustomizationBridgeData;
            if (cbd != null)
            {
                return cbd.MenuGroupName;
            }
            return null;
        }

        public static string GetMenuGroupName(RibbonPanelSource panelSource)
        {
            CustomizationBridgeData cbd = panelSource.SourceObject as CustomizationBridgeData;
            if (cbd != null)
            {
                return cbd.MenuGroupName;
            }
            return null;
        }
    }
}
