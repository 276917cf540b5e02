using System.IO;
using Autodesk.AutoCAD.Customization;

namespace Autodesk.AutoCAD.Internal.Windows
{
    internal enum MenuGroupTypeEnum
    {
        Primary,
        Partial,
    }

    /// <summary>
    /// A loaded customization file: its menu group name, file and, for the primary file, the
    /// partial files loaded into it.
    /// </summary>
    internal class MenuGroupData
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public MenuGroupTypeEnum MenuGroupType { get; set; }
        public IEnumerable<MenuGroupData> PartialMenus { get; set; } = new List<MenuGroupData>();
    }

    internal static class RibbonData
    {
        /// <summary>
        /// The host's main customization file (MENUNAME) and its partial files; a menu group is
        /// named after its file. Null when no main file is loaded.
        /// </summary>
        internal static List<MenuGroupData> GetMenuGroups()
        {
            string menuName = ApplicationServices.Core.Application.GetSystemVariable("MENUNAME") as string;
            if (string.IsNullOrEmpty(menuName))
                return null;

            string fileName = menuName + ".cuix";
            var partials = new List<MenuGroupData>();
            foreach (string partial in new CustomizationSection(fileName).PartialCuiFiles)
            {
                partials.Add(new MenuGroupData { Name = Path.GetFileNameWithoutExtension(partial), FileName = partial, MenuGroupType = MenuGroupTypeEnum.Partial });
            }

            var primary = new MenuGroupData { Name = Path.GetFileNameWithoutExtension(fileName), FileName = fileName, MenuGroupType = MenuGroupTypeEnum.Primary, PartialMenus = partials };
            var groups = new List<MenuGroupData> { primary };
            groups.AddRange(partials);
            return groups;
        }
    }
}
