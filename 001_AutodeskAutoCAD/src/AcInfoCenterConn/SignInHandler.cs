using System;
using System.Windows;
using System.Windows.Input;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// InfoCenter UI command that signs the user in.
    /// </summary>
    public class SignInHandler : ICommand
    {
        public bool CanExecute(object parameter)
        {
            // always can execute
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            WSUtils.Login();
            // Raised after login so bound UI re-queries CanExecute and refreshes its signed-in
            // state.
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, new EventArgs());
        }
    }
}
