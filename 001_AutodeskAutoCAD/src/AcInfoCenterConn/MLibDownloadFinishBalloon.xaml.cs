/*
 * Balloon content for a finished download, showing a resource message followed by the host product
 * name.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DatabaseServices;


namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Interaction logic for MLibDownloadFinishBalloon.xaml
    /// </summary>
    public partial class MLibDownloadFinishBalloon : StackPanel
    {
        public MLibDownloadFinishBalloon()
        {
            InitializeComponent();
            // The product name is appended directly to the resource text.
            textBlock1.Text = ResxResource.GetString("MLibDownload_FinishBalloon_Text") +
                HostApplicationServices.Current.Product;
        }
    }
}
