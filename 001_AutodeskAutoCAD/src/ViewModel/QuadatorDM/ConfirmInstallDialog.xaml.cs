/*
 * Shows a confirmation window whose install button stays disabled until a toggle control is
 * checked, then reports the choice through DialogResult. Clicks on the license and help links set
 * two flags the caller can read after the window closes.
 */
using System;
using System.Windows;
using System.Windows.Navigation;

namespace Autodesk.AutoCAD.ViewModel.QuadatorDM
{
    /// <summary>
    /// Interaction logic for ConfirmInstallDialog.xaml
    /// </summary>
    public partial class ConfirmInstallDialog : Window
    {
        public bool EulaClicked { get; set; }
        public bool LearnMoreClicked { get; set; }

        public ConfirmInstallDialog()
        {
            InitializeComponent();
            // Starts disabled, so installing needs the checked event first.
            Install.IsEnabled = false;
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void HandleCheck(object sender, RoutedEventArgs e)
        {
            Install.IsEnabled = true;
        }

        private void HandleUnchecked(object sender, RoutedEventArgs e)
        {
            Install.IsEnabled = false;
        }

        private void OnInstall(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog also closes it.
            DialogResult = true;
        }

        private void Hyperlink_RequestEULA(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute makes the shell open the link's URI in its default handler.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                UseShellExecute = true,
                FileName = e.Uri.AbsoluteUri,
            });
            // Marking it handled stops the hyperlink's own navigation.
            e.Handled = true;
            EulaClicked = true;
        }
        private void Hyperlink_RequestHelp(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Errors here are swallowed, so LearnMoreClicked is still set.
                Autodesk.AutoCAD.Internal.Utils.DoHelpForCommand("SAVETOWEBMOBILE");
            }
            catch (Exception)
            {
            }
            e.Handled = true;
            LearnMoreClicked=true;
        }
    }
}
