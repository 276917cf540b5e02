// Stand-in for the CAD host's Autodesk.AutoCAD.Customization namespace. A customization file is
// read as plain text, one entry a line: "partial <path>" for a partial menu file loaded into it,
// "toolbar <name>" for a toolbar of its menu group. Save writes the entries back.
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

        public CustomizationSection(string fileName, string menuGroupName, bool readOnly, bool loadPartials, string[] bootStrapFileNames)
            : this(fileName)
        {
            MenuGroupName = menuGroupName;
        }

        public CustomizationSection(string fileName)
        {
            this.fileName = fileName;
            if (!File.Exists(fileName)) return;
            foreach (string line in File.ReadAllLines(fileName))
            {
                if (line.StartsWith("partial ")) PartialCuiFiles.Files.Add(line.Substring(8).Trim());
                else if (line.StartsWith("toolbar ")) MenuGroup.Toolbars.Add(new Toolbar(line.Substring(8).Trim()));
            }
        }

        public PartialCuiFileCollection PartialCuiFiles { get; } = new PartialCuiFileCollection();
        public MenuGroup MenuGroup { get; } = new MenuGroup();
        public bool IsModified { get; private set; }
        public string MenuGroupName { get; set; }

        public ElementBase LookupElement(string elementId) => elements.TryGetValue(elementId, out ElementBase e) ? e : null;

        public void ReplaceElement(string elementId, ElementBase element)
        {
            elements[elementId] = element;
            IsModified = true;
        }

        public MenuMacro getMenuMacro(string macroId) => LookupElement(macroId) as MenuMacro;

        public MenuMacro CloneMenuMacro(MenuMacro macro, bool keepId)
        {
            var clone = new MenuMacro { ElementID = keepId ? macro.ElementID : Guid.NewGuid().ToString(), Parent = macro.Parent };
            ReplaceElement(clone.ElementID, clone);
            return clone;
        }

        public bool Save(bool forceSave) => Save();

        public bool RemovePartialMenu(string fileName, string menuGroupName)
        {
            IsModified |= PartialCuiFiles.Files.Remove(fileName);
            return IsModified;
        }

        public bool Save()
        {
            File.WriteAllLines(fileName, PartialCuiFiles.Select(f => "partial " + f).Concat(MenuGroup.Toolbars.Select(t => "toolbar " + t.Name)));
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

    public class MenuMacro : ElementBase { }

    public class RibbonItem : ElementBase
    {
        public string Id { get; set; }
        public CustomizationSection CustomizationSection { get; set; }
        public bool IsModified { get; private set; }
        public void SetIsModified() { IsModified = true; }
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
