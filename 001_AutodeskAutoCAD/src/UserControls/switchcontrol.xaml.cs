/*
 * Switches the holder element to the visual state named by the clicked button's Tag string.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.UserControls
{
    partial class SwitchControl : UserControl
    {
        public SwitchControl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Passing true plays the transitions defined between the states.
            VisualStateManager.GoToState(holder, (sender as Button).Tag as string, true);
        }
    }
}
