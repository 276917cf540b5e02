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
            var sections = new Dictionary<string, CustomizationSection>(StringComparer.OrdinalIgnoreCase);
            foreach (MenuGroupData menuGroup in menuGroups)
                sections[menuGroup.Name] = new CustomizationSection(menuGroup.FileName, menuGroup.Name, true, false, null);
            Workspace workspace = sections[menuGroups[0].Name].getWorkspace(ApplicationServices.Core.Application.GetSystemVariable("WSCURRENT") as string);
            if (workspace == null)
                return;
            foreach (WSRibbonTabSourceReference tabReference in workspace.WorkspaceRibbonRoot.WorkspaceTabs)
            {
                if (!sections.TryGetValue(tabReference.MenuGroup, out CustomizationSection section))
                    continue;
                RibbonTabSource tabSource = section.MenuGroup.RibbonRoot.FindTab(tabReference.TabId);
                if (tabSource == null)
                    continue;
                var tab = new Autodesk.Windows.RibbonTab { Id = RibbonUtil.FormatId(tabReference.MenuGroup, tabReference.TabId), Title = tabSource.Text, IsVisible = tabReference.Show, IsActive = tabReference.IsActive };
                foreach (string panelId in tabSource.PanelIds)
                {
                    RibbonPanelSource panelSource = section.MenuGroup.RibbonRoot.FindPanel(panelId);
                    if (panelSource == null)
                        continue;
                    var source = new Autodesk.Windows.RibbonPanelSource { Id = panelSource.ElementID, Title = panelSource.Text, SourceObject = new CustomizationBridgeData(panelSource.ElementID, tabReference.MenuGroup) };
                    AddItems(source.Items, panelSource.Items, section, tabReference.MenuGroup);
                    tab.Panels.Add(new Autodesk.Windows.RibbonPanel { UID = panelSource.ElementID, Source = source });
                }
                control.Tabs.Add(tab);
                if (tab.IsActive)
                    control.ActiveTab = tab;
            }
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
                            CommandHandler = Util.CreateDelegateCommand(() => Util.SendStringToExecute(null, macro, true, false, false, false)),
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
