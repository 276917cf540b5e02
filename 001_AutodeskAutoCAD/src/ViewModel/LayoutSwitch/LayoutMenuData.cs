using System.Collections.ObjectModel;
using Autodesk.AutoCAD.Windows;
using LayoutTabCtrl;

namespace Autodesk.AutoCAD.ViewModel.LayoutSwitch
{
    /// <summary>
    /// The entries of a layout tab's context menu. Update fills them for the layout at an index:
    /// removed entries are left out; disabled ones, and on the Model tab (index 0) the ones only a
    /// layout has, are shown but cannot be chosen.
    /// </summary>
    internal class LayoutMenuData : ObservableCollection<CommandUIItem>
    {
        static readonly Menu[] mLayoutOnly = { Menu.DELETE, Menu.RENAME, Menu.MOVECOPY };

        readonly Func<Menu, bool> mHandler;
        readonly HashSet<Menu> mDisabled = new HashSet<Menu>();
        readonly HashSet<Menu> mRemoved = new HashSet<Menu>();

        LayoutMenuData(Func<Menu, bool> handler)
        {
            mHandler = handler;
        }

        /// <summary>
        /// The menu whose chosen entries go to the handler.
        /// </summary>
        internal static LayoutMenuData ContextMenu(Func<Menu, bool> handler)
        {
            return new LayoutMenuData(handler);
        }

        internal void Disable(params Menu[] menu) => mDisabled.UnionWith(menu);

        internal void Remove(params Menu[] menu) => mRemoved.UnionWith(menu);

        internal void Reset()
        {
            mDisabled.Clear();
            mRemoved.Clear();
        }

        internal void Update(int selected)
        {
            Clear();
            foreach (Menu menu in Enum.GetValues(typeof(Menu)))
            {
                if (menu == Menu.NULL || mRemoved.Contains(menu))
                    continue;
                bool enabled = !mDisabled.Contains(menu) && !(selected == 0 && mLayoutOnly.Contains(menu));
                Add(new CommandUIItem(menu, ResxResource.GetString("LayoutMenu_" + menu), enabled));
            }
        }

        internal void Execute(CommandUIItem item)
        {
            mHandler?.Invoke((Menu)item.Id);
        }
    }
}
