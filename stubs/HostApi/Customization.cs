// Stand-in for the CAD host's Autodesk.AutoCAD.Customization namespace. A customization file is
// read as plain text, one entry a line: "partial <path>" for a partial menu file loaded into it,
// "toolbar <name>" for a toolbar of its menu group. Save writes the entries back.
using System;
using System.Collections;
using System.Collections.Generic;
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
