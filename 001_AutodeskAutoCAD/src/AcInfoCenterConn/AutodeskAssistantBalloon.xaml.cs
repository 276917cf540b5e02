/*
 * Balloon content whose click handler opens the assistant palette by running the shared
 * OpenAssistantPaletteCommand instance, passing the balloon itself as the command parameter.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Interaction logic for AutodeskAssistantBalloon.xaml
    /// </summary>
    public partial class AutodeskAssistantBalloon : StackPanel
    {
        public AutodeskAssistantBalloon()
        {
            InitializeComponent();
        }
        private void OnClickLaunchAssistant(object sender, RoutedEventArgs e)
        {
            OpenAssistantPaletteCommand.Instance.Execute(this);
        }
    }
}
