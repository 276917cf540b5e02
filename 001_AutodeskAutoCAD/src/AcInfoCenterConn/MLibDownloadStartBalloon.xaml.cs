/*
 * Balloon content for a started download whose hyperlink shows a single progress window shared by
 * every balloon.
 */
using System.Windows;
using System.Windows.Controls;


namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Interaction logic for MLibDownloadStartBalloon.xaml
    /// </summary>
    public partial class MLibDownloadStartBalloon : StackPanel
    {
        /// <summary>
        /// Created once for the type, so every balloon shows the same dialog instance.
        /// </summary>
        public static DownloadMgrDlg mDlg = new DownloadMgrDlg();

        public MLibDownloadStartBalloon()
        {
            InitializeComponent();
        }

        private void OnClickHyperLink(object sender, RoutedEventArgs e)
        {
            mDlg.Show();
        }
    }
}
