using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Internal.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// The ribbon's palette set: its ribbon control, and whether the ribbon stays enabled while a
    /// modal window is up.
    /// </summary>
    public class RibbonPaletteSet : Autodesk.AutoCAD.Windows.PaletteSet
    {
        public RibbonPaletteSet() : base("Ribbon")
        {
        }

        public Autodesk.Windows.RibbonControl RibbonControl { get; internal set; }

        public bool SuppressDisableRibbonInModal { get; set; }
    }

    /// <summary>
    /// The ribbon's palette set, null until the ribbon is first shown.
    /// </summary>
    public static class RibbonServices
    {
        public static RibbonPaletteSet RibbonPaletteSet { get; private set; }

        static Dictionary<string, CustomizationSection> sSections;

        /// <summary>
        /// Makes the ribbon's palette set with its ribbon control, once: docked at the top, the
        /// ribbon the host's components use, with its contextual tabs following the tab rules.
        /// </summary>
        public static void CreateRibbonPaletteSet()
        {
            if (RibbonPaletteSet != null)
                return;
            var control = new Autodesk.Windows.RibbonControl();
            Autodesk.Windows.ComponentManager.Ribbon = control;
            RibbonPaletteSet = new RibbonPaletteSet
            {
                RibbonControl = control,
                DockEnabled = Autodesk.AutoCAD.Windows.DockSides.Top,
                Dock = Autodesk.AutoCAD.Windows.DockSides.Top,
            };
            RibbonPaletteSet.AddVisual("Ribbon", control, true);
            LoadWorkspaceTabs(control);
            SelectionMonitor.Start();
        }

        /// <summary>
        /// Fills the ribbon with the tabs of the current workspace (WSCURRENT), built from the
        /// tab and panel sources of the customization files. Each panel and item carries the
        /// element it came from (CustomizationBridgeData), and each tab the id "MENUGROUP.TABID",
        /// so the ribbon can be written back and the workspace saved.
        /// </summary>
        static void LoadWorkspaceTabs(Autodesk.Windows.RibbonControl control)
        {
            List<MenuGroupData> menuGroups = RibbonData.GetMenuGroups();
            if (menuGroups == null)
                return;
            sSections = new Dictionary<string, CustomizationSection>(StringComparer.OrdinalIgnoreCase);
            foreach (MenuGroupData menuGroup in menuGroups)
                sSections[menuGroup.Name] = new CustomizationSection(menuGroup.FileName, menuGroup.Name, true, false, null);
            Workspace workspace = sSections[menuGroups[0].Name].getWorkspace(ApplicationServices.Core.Application.GetSystemVariable("WSCURRENT") as string);
            if (workspace == null)
                return;
            foreach (WSRibbonTabSourceReference tabReference in workspace.WorkspaceRibbonRoot.WorkspaceTabs)
            {
                Autodesk.Windows.RibbonTab tab = CreateTab(tabReference.MenuGroup, tabReference.TabId);
                if (tab == null)
                    continue;
                tab.IsVisible = tabReference.Show;
                tab.IsActive = tabReference.IsActive;
                control.Tabs.Add(tab);
                if (tab.IsActive)
                    control.ActiveTab = tab;
            }
        }

        /// <summary>
        /// Adds, hidden, the tabs the tab rules name ("MENUGROUP.TABID") that the customization
        /// files hold and the ribbon lacks, as contextual tabs for the rules to show.
        /// </summary>
        internal static void AddContextualTabs(IEnumerable<string> tabIds)
        {
            Autodesk.Windows.RibbonControl control = RibbonPaletteSet?.RibbonControl;
            if (control == null || sSections == null)
                return;
            foreach (string tabId in tabIds.Distinct().Where(id => !control.Tabs.Any(tab => tab.Id == id)))
            {
                RibbonUtil.SplitId(tabId, out string menuGroup, out string id);
                Autodesk.Windows.RibbonTab tab = CreateTab(menuGroup, id);
                if (tab == null)
                    continue;
                tab.IsContextualTab = true;
                tab.IsVisible = false;
                control.Tabs.Add(tab);
            }
        }

        /// <summary>
        /// The ribbon tab of a tab source of the customization files, with its panels; null when
        /// no file holds it.
        /// </summary>
        static Autodesk.Windows.RibbonTab CreateTab(string menuGroup, string tabId)
        {
            if (!sSections.TryGetValue(menuGroup, out CustomizationSection section))
                return null;
            RibbonTabSource tabSource = section.MenuGroup.RibbonRoot.FindTab(tabId);
            if (tabSource == null)
                return null;
            var tab = new Autodesk.Windows.RibbonTab { Id = RibbonUtil.FormatId(menuGroup, tabId), Title = tabSource.Text };
            foreach (string panelId in tabSource.PanelIds)
            {
                RibbonPanelSource panelSource = section.MenuGroup.RibbonRoot.FindPanel(panelId);
                if (panelSource == null)
                    continue;
                var source = new Autodesk.Windows.RibbonPanelSource { Id = panelSource.ElementID, Title = panelSource.Text, SourceObject = new CustomizationBridgeData(panelSource.ElementID, menuGroup) };
                AddItems(source.Items, panelSource.Items, section, menuGroup);
                tab.Panels.Add(new Autodesk.Windows.RibbonPanel { UID = panelSource.ElementID, Source = source });
            }
            return tab;
        }

        /// <summary>
        /// The ribbon items of customization items: a row's items end with a row break before the
        /// next row; only the kinds that ResolveContentReverse reads back.
        /// </summary>
        static void AddItems(Autodesk.Windows.RibbonItemCollection target, RibbonItemCollection items, CustomizationSection section, string menuGroup)
        {
            foreach (RibbonItem item in items)
            {
                Autodesk.Windows.RibbonItem ribbonItem;
                switch (item)
                {
                    case RibbonRow row:
                        if (target.Count > 0)
                            target.Add(new Autodesk.Windows.RibbonRowBreak());
                        AddItems(target, row.Items, section, menuGroup);
                        continue;
                    case RibbonRowPanel rowPanel:
                        var ribbonRowPanel = new Autodesk.Windows.RibbonRowPanel();
                        AddItems(ribbonRowPanel.Items, rowPanel.Items, section, menuGroup);
                        ribbonItem = ribbonRowPanel;
                        break;
                    case RibbonSplitButton splitButton:
                        var ribbonSplitButton = new Autodesk.Windows.RibbonSplitButton();
                        AddItems(ribbonSplitButton.Items, splitButton.Items, section, menuGroup);
                        ribbonItem = ribbonSplitButton;
                        break;
                    case Autodesk.AutoCAD.Customization.RibbonCommandButton button:
                        string macro = section.getMenuMacro(button.MacroID)?.Command;
                        ribbonItem = new Autodesk.Windows.RibbonButton
                        {
                            Id = button.MacroID,
                            Size = button.ButtonStyle <= RibbonButtonStyle.LargeWithoutText ? Autodesk.Windows.RibbonItemSize.Large : Autodesk.Windows.RibbonItemSize.Standard,
                            ShowText = button.ButtonStyle != RibbonButtonStyle.LargeWithoutText && button.ButtonStyle != RibbonButtonStyle.SmallWithoutText,
                            Orientation = button.ButtonStyle == RibbonButtonStyle.LargeWithText ? System.Windows.Controls.Orientation.Vertical : System.Windows.Controls.Orientation.Horizontal,
                            CommandHandler = Util.CreateDelegateCommand(() => RibbonUtil.SendStringToExecute(macro, true, false, false, true, null, Autodesk.Internal.Windows.RibbonItemHost.Ribbon, true, true)),
                        };
                        break;
                    case RibbonSeparator:
                        ribbonItem = new Autodesk.Windows.RibbonSeparator();
                        break;
                    default:
                        continue;
                }
                ribbonItem.Text = item.Text;
                ribbonItem.SourceObject = new CustomizationBridgeData(item.ElementID, menuGroup);
                target.Add(ribbonItem);
            }
        }
    }
}
