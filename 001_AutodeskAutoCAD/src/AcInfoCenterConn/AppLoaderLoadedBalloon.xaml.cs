/*
 * Balloon content for an application-loaded notice. It shows a message held in the TextMessage
 * dependency property, and when its hyperlink is clicked it opens, through the shell, the readme
 * path or URL given at construction.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Interaction logic for AppLoaderLoaded.xaml
    /// </summary>
    public partial class AppLoaderLoadedBalloon : StackPanel
    {
        public AppLoaderLoadedBalloon(string readme, string message)
        {
            // Both values are set before InitializeComponent loads the markup.
            _readme = readme;
            TextMessage = message;
            InitializeComponent();
        }

        public string TextMessage
        {
            get { return ((string)GetValue(TextMessageProperty)); }
            set { SetValue(TextMessageProperty, value); }
        }

        /// <summary>TextMessageProperty Dependency Property</summary>
        public static readonly DependencyProperty TextMessageProperty =
            DependencyProperty.Register("TextMessage", typeof(string), typeof(AppLoaderLoadedBalloon),
            new PropertyMetadata(string.Empty));

        string _readme;

        /// <summary>
        /// Hands _readme to the shell so its default handler opens it.
        /// </summary>
        private void OnClickHyperLink(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.UseShellExecute = true;
            startInfo.FileName = _readme;
            System.Diagnostics.Process.Start(startInfo);
        }
    }
}
