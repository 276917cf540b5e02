using System;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ViewModel.DocumentSwitch;
using Autodesk.AutoCAD.ViewModel.LayoutSwitch;
using LayoutTabCtrl;
using static Autodesk.AutoCAD.ViewModel.DocumentSwitch.SwitchResource;

namespace Autodesk.AutoCAD.Internal;

public sealed class LayoutContextMenu
{
    readonly LayoutMenuData _data;
    Popup          _popup;

    readonly Func<LayoutTabCtrl.Menu, bool> _handler;
    bool _execute;
    Document _doc;
    int _index;

    /// <summary>
    /// The entries as the caller's handler sees them; CANCEL is the menu dismissed without a
    /// choice.
    /// </summary>
    public enum Command
    {
        CANCEL,
        NEWLAYOUT,
        FROMTEMPLATE,
        DELETE,
        RENAME,
        MOVECOPY,
        PAGESETUP,
        PLOT,
        UPDATETHUMBNAIL,
    }

    /// <summary>
    /// The handler gets each chosen entry first; an entry it does not take over (it returns
    /// false) runs as the layout command of the drawing given to Invoke.
    /// </summary>
    public LayoutContextMenu(Func<Command, bool> handler)
    {
        _handler = menu => handler(menu == LayoutTabCtrl.Menu.NULL ? Command.CANCEL : (Command)Enum.Parse(typeof(Command), menu.ToString()))
                           || RunDefault(menu);
        _data    = LayoutMenuData.ContextMenu(_handler);
    }

    /// <summary>
    /// Shows the menu for the layout at the index of the drawing, at the pointer, and returns once
    /// it has closed.
    /// </summary>
    public void Invoke(Document doc, int index, IntPtr hwnd)
    {
        _doc = doc;
        _index = index;
        Show(index);
        if (_popup == null || !_popup.IsOpen) return;

        var frame = new DispatcherFrame();
        EventHandler closed = (s, e) => frame.Continue = false;
        _popup.Closed += closed;
        Dispatcher.PushFrame(frame);
        _popup.Closed -= closed;
    }

    /// <summary>
    /// The commands name the right-clicked layout; page setup and plot make it current first.
    /// </summary>
    bool RunDefault(LayoutTabCtrl.Menu menu)
    {
        string command;
        string layout = "\"" + LayoutName() + "\" ";
        switch (menu)
        {
            case LayoutTabCtrl.Menu.NEWLAYOUT:       command = "._LAYOUT _N "; break;
            case LayoutTabCtrl.Menu.FROMTEMPLATE:    command = "._LAYOUT _T "; break;
            case LayoutTabCtrl.Menu.DELETE:          command = "._LAYOUT _D " + layout; break;
            case LayoutTabCtrl.Menu.RENAME:          command = "._LAYOUT _R " + layout; break;
            case LayoutTabCtrl.Menu.MOVECOPY:        command = "._LAYOUT _C " + layout; break;
            case LayoutTabCtrl.Menu.PAGESETUP:       command = "._LAYOUT _S " + layout + "._PAGESETUP "; break;
            case LayoutTabCtrl.Menu.PLOT:            command = "._LAYOUT _S " + layout + "._PLOT "; break;
            case LayoutTabCtrl.Menu.UPDATETHUMBNAIL: command = "._UPDATETHUMBSNOW "; break;
            default: return false;
        }
        _doc?.SendStringToExecute(command, true, false, false);
        return true;
    }

    /// <summary>
    /// The name of the layout at the menu's index, in tab order.
    /// </summary>
    string LayoutName()
    {
        if (_doc == null) return "";
        using (var trans = _doc.Database.TransactionManager.StartOpenCloseTransaction())
        {
            var dictionary = (DatabaseServices.DBDictionary)trans.GetObject(_doc.Database.LayoutDictionaryId, DatabaseServices.OpenMode.ForRead);
            return dictionary.Select(entry => (DatabaseServices.Layout)trans.GetObject(entry.Value, DatabaseServices.OpenMode.ForRead))
                             .OrderBy(layout => layout.TabOrder).ElementAtOrDefault(_index)?.LayoutName ?? "";
        }
    }

    public LayoutContextMenu(Func<LayoutTabCtrl.Menu, bool> handler)
    {
        _handler = handler;
        _data    = LayoutMenuData.ContextMenu(handler);
    }

    public void Disable(params LayoutTabCtrl.Menu[] menu) => _data.Disable(menu);
    public void Remove(params LayoutTabCtrl.Menu[] menu) => _data.Remove(menu);
    public void Reset() => _data.Reset();

    public void Show(int selected)
    {
        _data.Update(selected);
        // With no entries left after the update, no popup opens and the handler gets NULL at once,
        // so callers always get an answer.
        if (_data.Count <= 0) { _handler?.Invoke(LayoutTabCtrl.Menu.NULL); return; }

        // The popup and its handlers are built once and reused, so later calls add no duplicate
        // handlers.
        if (_popup == null)
        {
            _popup = MenuPopup(_data);
            _popup.Closed += (s, e) =>
            {
                if (!_execute) _handler?.Invoke(LayoutTabCtrl.Menu.NULL);
                // Cleared on every close so the next showing starts unexecuted.
                _execute = false;
                AppMenuUtil.SuspendAlt(false);
            };

            CommandManager.AddPreviewExecutedHandler(_popup, (s, e) =>
            {
                // Marks that a menu item ran a command, so the Closed handler skips reporting
                // NULL; a close without such a command reports NULL instead.
                if (e.Command == ApplicationCommands.NotACommand                                   && 
                    e.OriginalSource is SwitchContentControl                                       && 
                    e.Parameter is Autodesk.AutoCAD.CommandUIItem) _execute = true;
            });
        }

        // Alt stays suspended until the Closed handler restores it.
        AppMenuUtil.SuspendAlt(true);
        _popup.IsOpen = true;
    }
}
