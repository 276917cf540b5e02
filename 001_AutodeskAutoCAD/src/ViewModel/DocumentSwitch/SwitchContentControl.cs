using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    /// <summary>
    /// An entry of the switch bars and their menus. A click sends ApplicationCommands.NotACommand
    /// with the entry's content, for the command bindings around it to act on.
    /// </summary>
    public class SwitchContentControl : ContentControl
    {
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ApplicationCommands.NotACommand.Execute(Content, this);
        }
    }
}
