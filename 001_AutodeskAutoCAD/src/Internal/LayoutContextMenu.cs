using System;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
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
