/*
 * A StackPanel built from its XAML markup that holds the log file path passed to its constructor,
 * and opens that file through the Windows shell when its hyperlink is clicked.
 */
using Autodesk.AutoCAD.Internal;
using System.Diagnostics;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Web;
using System.Xml.XPath;

using Mail = System.Net.Mail;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using System.ComponentModel.Design;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Interaction logic for AppLoaderFailedBalloon.xaml
    /// </summary>
    public partial class AppLoaderFailedBalloon : StackPanel
    {
        string _logfile;
        public AppLoaderFailedBalloon(string logfile)
        {
            _logfile = logfile;
            InitializeComponent();
        }

        /// <summary>
        /// UseShellExecute hands the path to the shell, so the program registered for the file's
        /// type opens the log, not this process.
        /// </summary>
        private void OnClickHyperLink(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = true;
            startInfo.FileName = _logfile;
            Process.Start(startInfo);
        }
    }
}
