// Stand-in for the CAD host's Autodesk.AutoCAD.Customization namespace. A customization file is
// read as plain text, one entry a line: "partial <path>" for a partial menu file loaded into it,
// "toolbar <name>" for a toolbar of its menu group, and its ribbon: "macro <id> <command>",
// "tab <id> <text>", "panel <tab id> <id> <text>" (a panel of one row on that tab),
// "button <panel id> <id> <macro id> <text>" and "workspace <name> <tab id> [active]" (a tab the
// workspace shows). The main file (MENUNAME), while it does not exist, holds DefaultRibbon: a
// small workspace with two tabs. Save writes the entries back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Autodesk.AutoCAD.Customization
{
    public class Toolbar
    {
        internal Toolbar(string name) { Name = name; }
        public string Name { get; }
    }

    public class MenuGroup
    {
        public List<Toolbar> Toolbars { get; } = new List<Toolbar>();
        public RibbonRoot RibbonRoot { get; } = new RibbonRoot();
    }

    // The ribbon's tab and panel sources of a menu group.
    public class RibbonRoot
    {
        internal readonly List<RibbonTabSource> Tabs = new List<RibbonTabSource>();
        internal readonly List<RibbonPanelSource> Panels = new List<RibbonPanelSource>();
        public RibbonTabSource FindTab(string id) => Tabs.FirstOrDefault(tab => tab.ElementID == id);
        public RibbonPanelSource FindPanel(string id) => Panels.FirstOrDefault(panel => panel.ElementID == id);
    }

    // A ribbon tab: its text and the ids of its panels, in order.
    public class RibbonTabSource : ElementBase
    {
        public string Text { get; set; }
        public List<string> PanelIds { get; } = new List<string>();
    }

    public class Workspace
    {
        public string Name { get; set; }
        public WSRibbonRoot WorkspaceRibbonRoot { get; } = new WSRibbonRoot();
    }

    public class PartialCuiFileCollection : IEnumerable<string>
    {
        internal readonly List<string> Files = new List<string>();

        // A name without a folder matches an entry of that file name; matching ignores case.
        public bool Contains(string fileName)
        {
            return Files.Any(f => string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(f.Substring(f.LastIndexOfAny(new[] { '\\', '/' }) + 1), fileName, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator<string> GetEnumerator() => Files.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CustomizationSection
    {
        private readonly string fileName;

        private readonly Dictionary<string, ElementBase> elements = new Dictionary<string, ElementBase>();

        /// <summary>
        /// This stub ignores readOnly, loadPartials and bootStrapFileNames. The host's class uses
        /// them, loading the partial files when loadPartials is true.
        /// </summary>
        public CustomizationSection(string fileName, string menuGroupName, bool readOnly, bool loadPartials, string[] bootStrapFileNames)
            : this(fileName)
        {
            MenuGroupName = menuGroupName;
        }

        private static readonly string[] DefaultRibbon =
        {
            "macro ID_Line ^C^C_line", "macro ID_Circle ^C^C_circle", "macro ID_Insert ^C^C_insert",
            "tab ID_TabHome Home", "panel ID_TabHome ID_PanelDraw Draw",
            "button ID_PanelDraw ID_ButtonLine ID_Line Line", "button ID_PanelDraw ID_ButtonCircle ID_Circle Circle",
            "tab ID_TabInsert Insert", "panel ID_TabInsert ID_PanelBlock Block",
            "button ID_PanelBlock ID_ButtonInsert ID_Insert Insert",
            "workspace Drafting ID_TabHome active", "workspace Drafting ID_TabInsert",
        };

        private readonly List<string> ribbonLines = new List<string>();
        private readonly List<Workspace> workspaces = new List<Workspace>();

        /// <summary>
        /// Reads the file as plain text lines, where the host's class reads a packaged CUIX file.
        /// </summary>
        public CustomizationSection(string fileName)
        {
            this.fileName = fileName;
            MenuGroupName = Path.GetFileNameWithoutExtension(fileName);
            bool mainFile = string.Equals(MenuGroupName, ApplicationServices.Core.Application.GetSystemVariable("MENUNAME") as string, StringComparison.OrdinalIgnoreCase);
            foreach (string line in File.Exists(fileName) ? File.ReadAllLines(fileName) : mainFile ? DefaultRibbon : new string[0])
            {
                if (line.StartsWith("partial ")) PartialCuiFiles.Files.Add(line.Substring(8).Trim());
                else if (line.StartsWith("toolbar ")) MenuGroup.Toolbars.Add(new Toolbar(line.Substring(8).Trim()));
                else ReadRibbonLine(line);
            }
        }

        private void ReadRibbonLine(string line)
        {
            string[] w = line.Split(new[] { ' ' }, line.StartsWith("button ") ? 5 : line.StartsWith("panel ") ? 4 : 3, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length < 3) return;
            ribbonLines.Add(line);
            RibbonRoot root = MenuGroup.RibbonRoot;
            switch (w[0])
            {
                case "macro": elements[w[1]] = new MenuMacro { ElementID = w[1], Command = w[2] }; break;
                case "tab": root.Tabs.Add(new RibbonTabSource { ElementID = w[1], Text = w[2] }); break;
                case "panel":
                    var panel = new RibbonPanelSource { ElementID = w[2], Text = w.Length > 3 ? w[3] : w[2], CustomizationSection = this };
                    panel.Items.Add(new RibbonRow(panel) { ElementID = w[2] + "_Row" });
                    root.Panels.Add(panel);
                    root.FindTab(w[1])?.PanelIds.Add(panel.ElementID);
                    elements[panel.ElementID] = panel;
                    break;
                case "button":
                    if (w.Length < 5 || !(root.FindPanel(w[1])?.Items[0] is RibbonRow row)) return;
                    var button = new RibbonCommandButton { ElementID = w[2], MacroID = w[3], Text = w[4], CustomizationSection = this };
                    row.Items.Add(button);
                    elements[button.ElementID] = button;
                    break;
                case "workspace":
                    Workspace workspace = getWorkspace(w[1]);
                    if (workspace == null) workspaces.Add(workspace = new Workspace { Name = w[1] });
                    string[] tab = w[2].Split(' ');
                    workspace.WorkspaceRibbonRoot.WorkspaceTabs.Add(new WSRibbonTabSourceReference { MenuGroup = MenuGroupName, TabId = tab[0], IsActive = tab.Contains("active") });
                    break;
            }
        }

        public Workspace getWorkspace(string name) => workspaces.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase));

        public PartialCuiFileCollection PartialCuiFiles { get; } = new PartialCuiFileCollection();
        public MenuGroup MenuGroup { get; } = new MenuGroup();
        public bool IsModified { get; private set; }
        public string MenuGroupName { get; set; }

        /// <summary>
        /// Only macros, panels and buttons read from the file, or added by ReplaceElement, are in
        /// this table. A tab or row id gives null here, unlike the host, which finds any element by
        /// its id.
        /// </summary>
        public ElementBase LookupElement(string elementId) => elements.TryGetValue(elementId, out ElementBase e) ? e : null;

        public void ReplaceElement(string elementId, ElementBase element)
        {
            elements[elementId] = element;
            IsModified = true;
        }

        public MenuMacro getMenuMacro(string macroId) => LookupElement(macroId) as MenuMacro;

        public MenuMacro CloneMenuMacro(MenuMacro macro, bool keepId)
        {
            // The clone takes no Command from the macro in this stub. The host's clone copies the
            // macro's content.
            var clone = new MenuMacro { ElementID = keepId ? macro.ElementID : Guid.NewGuid().ToString(), Parent = macro.Parent };
            ReplaceElement(clone.ElementID, clone);
            return clone;
        }

        /// <summary>
        /// forceSave is ignored, and Save always writes the file.
        /// </summary>
        public bool Save(bool forceSave) => Save();

        public bool RemovePartialMenu(string fileName, string menuGroupName)
        {
            // menuGroupName is ignored. The result is IsModified, so it stays true after an
            // earlier change even when this file was not in the list.
            IsModified |= PartialCuiFiles.Files.Remove(fileName);
            return IsModified;
        }

        public bool Save()
        {
            File.WriteAllLines(fileName, PartialCuiFiles.Select(f => "partial " + f).Concat(MenuGroup.Toolbars.Select(t => "toolbar " + t.Name)).Concat(ribbonLines));
            IsModified = false;
            return true;
        }
    }
}

namespace Autodesk.AutoCAD.Customization
{
    public class ElementBase
    {
        public string ElementID { get; set; }
        public ElementBase Parent { get; set; }
    }

    public class MenuMacro : ElementBase
    {
        public string Command { get; set; }
    }

    public class RibbonItem : ElementBase
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public CustomizationSection CustomizationSection { get; set; }
        /// <summary>
        /// Does nothing in this stub, so IsModified does not change. In the host this marks the
        /// section as modified.
        /// </summary>
        public void SetIsModified() { }
    }

    // Adding an item makes the collection's owner its parent.
    public class RibbonItemCollection : Collection<RibbonItem>
    {
        private readonly ElementBase owner;
        public RibbonItemCollection(ElementBase owner) { this.owner = owner; }
        public ElementBase GetOwner() => owner;

        protected override void InsertItem(int index, RibbonItem item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class RibbonPanelSource : RibbonItem
    {
        public RibbonPanelSource() { Items = new RibbonItemCollection(this); }
        public RibbonItemCollection Items { get; }
    }

    public class RibbonRow : RibbonItem
    {
        public RibbonRow(ElementBase owner) { Parent = owner; Items = new RibbonItemCollection(this); }
        public RibbonItemCollection Items { get; }
    }

    public class RibbonRowPanel : RibbonItem
    {
        public RibbonRowPanel(ElementBase owner) { Parent = owner; Items = new RibbonItemCollection(this); }
        public RibbonItemCollection Items { get; }
    }

    public enum RibbonButtonStyle { LargeWithText, LargeWithHorizontalText, LargeWithoutText, SmallWithText, SmallWithoutText }

    public class RibbonCommandButton : RibbonItem
    {
        public string MacroID { get; set; }
        public RibbonButtonStyle ButtonStyle { get; set; }
    }

    public class RibbonSplitButton : RibbonItem
    {
        public RibbonSplitButton() { Items = new RibbonItemCollection(this); }
        public RibbonItemCollection Items { get; }
    }

    public enum RibbonSeparatorStyle { Line, Spacer }

    public class RibbonSeparator : RibbonItem
    {
        public RibbonSeparatorStyle SeparatorStyle { get; set; }
    }

    public enum RibbonAutoHideMode { None, Focus, Toggle }

    [Flags]
    public enum RibbonLockModes { None = 0, FloatingPanels = 1, DockedPanels = 2 }

    public class WSRibbonPanelSourceReference : ElementBase
    {
        public string PanelId { get; set; }
        public bool Show { get; set; } = true;
    }

    public class WSRibbonTabSourceReference : ElementBase
    {
        public string MenuGroup { get; set; }
        public string TabId { get; set; }
        public bool Show { get; set; } = true;
        public bool IsActive { get; set; }
        public string ToolPaletteGroupName { get; set; }
        public Collection<WSRibbonPanelSourceReference> Panels { get; } = new Collection<WSRibbonPanelSourceReference>();
    }

    public class WSRibbonRoot : ElementBase
    {
        public bool ShowPanelTitleInHorizontalOrientation { get; set; } = true;
        public bool ShowPanelTitleInVerticalOrientation { get; set; } = true;
        public RibbonAutoHideMode AutoHideMode { get; set; }
        public RibbonLockModes LockMode { get; set; }
        public Collection<WSRibbonTabSourceReference> WorkspaceTabs { get; } = new Collection<WSRibbonTabSourceReference>();

        public void CopyFrom(WSRibbonRoot source)
        {
            ShowPanelTitleInHorizontalOrientation = source.ShowPanelTitleInHorizontalOrientation;
            ShowPanelTitleInVerticalOrientation = source.ShowPanelTitleInVerticalOrientation;
            AutoHideMode = source.AutoHideMode;
            LockMode = source.LockMode;
            WorkspaceTabs.Clear();
            foreach (WSRibbonTabSourceReference tab in source.WorkspaceTabs) WorkspaceTabs.Add(tab);
        }
    }

    public class WorkspaceQuickAccessToolbar : ElementBase { }
}
