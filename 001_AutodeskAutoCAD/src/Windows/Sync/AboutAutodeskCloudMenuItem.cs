/*
 * Adds one learn-more item, preceded by a separator, to the sign-in button's dropdown when the
 * user is not signed in. The class also serves as that item's command handler and opens a fixed
 * web address through the shell when the item is chosen.
 */
using System;
using System.Windows.Input;
using Autodesk.Windows;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.AutoCAD.Windows.Sync
{
    internal class AboutAutodeskCloudMenuItem : ICommand
    {
        private RibbonMenuItem menuItemAboutAutodeskCloud;
        public AboutAutodeskCloudMenuItem()
        {
            menuItemAboutAutodeskCloud = new RibbonMenuItem();
            menuItemAboutAutodeskCloud.Text = ResxResource.GetString("Sync_MenuItem_LearnMore");
            menuItemAboutAutodeskCloud.CommandHandler = this;
            menuItemAboutAutodeskCloud.IsToolTipEnabled = false;

            // The handler stays attached for the object's lifetime, and the toolbar and its login
            // button must already exist when this constructor runs.
            Autodesk.Windows.ComponentManager.InfoCenterToolBar.WebServicesLoginButton.DropDownOpened += this.WebServicesLoginButton_DropDownOpened;
        }

        private void WebServicesLoginButton_DropDownOpened(object sender, EventArgs e)
        {
            WebServicesLoginButton loginButton = sender as WebServicesLoginButton;
            if (loginButton == null)
            {
                return;
            }

            // The Contains check keeps repeated dropdown openings from stacking copies. The item
            // is not removed here, so once added it stays after sign-in.
            if (!loginButton.IsLoggedIn && !loginButton.Items.Contains(menuItemAboutAutodeskCloud))
            {
                loginButton.Items.Add(new RibbonSeparator());
                loginButton.Items.Add(menuItemAboutAutodeskCloud);
            }
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        private void RaiseCanExecuteChangedEvent()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public void Execute(object parameter)
        {
            // Only clicks on this class's own item do anything. Other parameters, or a null
            // parameter, are ignored.
            RibbonMenuItem selectedItem = parameter as RibbonMenuItem;
            if (selectedItem == null)
            {
                return;
            }

            if (menuItemAboutAutodeskCloud == selectedItem)
            {
                // UseShellExecute makes the address open in the default handler rather than being
                // launched as an executable.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://cloud.example") { UseShellExecute = true });
            }
        }
    }
}
