/*
 * Progress window for a download, holding title, byte counts, percentage, remaining-time text and
 * button text in dependency properties. The caller sets TotalSize, then repeatedly calls
 * UpdateDownloadSize with the amount received so far, which derives the percentage and a
 * remaining-time estimate. Setting DownloadTitle starts a new download: it zeroes the counters and
 * clears the timing baseline. The timing baseline lives in static fields, so every instance shares
 * it. Closing, Escape and Cancel hide the window rather than destroy it, so the same instance can
 * be shown again.
 */
using System;
using System.Windows;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Interaction logic for DownloadMgrDlg.xaml
    /// </summary>
    public partial class DownloadMgrDlg : System.Windows.Window
    {
        public static readonly DependencyProperty DownloadTitleProperty = DependencyProperty.Register(
                                                                                "DownloadTitle",
                                                                                typeof(string), 
                                                                                typeof(DownloadMgrDlg),
                                                                                new PropertyMetadata(string.Empty) );
        public string DownloadTitle
        {
            get { return (string)this.GetValue(DownloadTitleProperty); }
            set
            {
                this.SetValue(DownloadTitleProperty, value);
                // Because the timing flag is reset, the next UpdateDownloadSize call takes a fresh
                // baseline for the new download.
                TotalSize = DownloadSoFar = DownloadPercentage = 0;
                RemainingTime = Autodesk.AutoCAD.Windows.ResxResource.GetString("MLibDownload_Download_EstimatingRemainingTime");
                bStartTimeInited = false;
            }
        }
        
        public static readonly DependencyProperty DownloadPercentageProperty = DependencyProperty.Register(
                                                                                    "DownloadPercentage",
                                                                                    typeof(int), 
                                                                                    typeof(DownloadMgrDlg),
                                                                                    new PropertyMetadata(0));
        public int DownloadPercentage
        {
            get { return (int)this.GetValue(DownloadPercentageProperty); }
            set
            {
                this.SetValue(DownloadPercentageProperty, value);
            }
        }
        
        public static readonly DependencyProperty DownloadSoFarProperty = DependencyProperty.Register(
                                                                                     "DownloadSoFar",
                                                                                     typeof(int),
                                                                                     typeof(DownloadMgrDlg),
                                                                                     new PropertyMetadata(0));        
        public int DownloadSoFar
        {
            get { return (int)this.GetValue(DownloadSoFarProperty); }
            set
            {
                this.SetValue(DownloadSoFarProperty, value);
            }
        }

        public static readonly DependencyProperty TotalSizeProperty = DependencyProperty.Register(
                                                                                "TotalSize",
                                                                                typeof(int),
                                                                                typeof(DownloadMgrDlg),
                                                                                new PropertyMetadata(0));
        public int TotalSize
        {
            get { return (int)this.GetValue(TotalSizeProperty); }
            set
            {
                this.SetValue(TotalSizeProperty, value);
            }
        }

        public static readonly DependencyProperty RemainingTimeProperty = DependencyProperty.Register(
                                                                                    "RemainingTime",
                                                                                    typeof(string),
                                                                                    typeof(DownloadMgrDlg),
                                                                                    new PropertyMetadata(string.Empty));
        public string RemainingTime
        {
            get { return (string)this.GetValue(RemainingTimeProperty); }
            set
            {
                this.SetValue(RemainingTimeProperty, value);
            }
        }


        public static readonly DependencyProperty DownloadUnitsProperty = DependencyProperty.Register(
                                                                                    "DownloadUnits",
                                                                                    typeof(string),
                                                                                    typeof(DownloadMgrDlg),
                                                                                    new PropertyMetadata(string.Empty));
        public string DownloadUnits
        {
            get { return (string)this.GetValue(DownloadUnitsProperty); }
            set
            {
                this.SetValue(DownloadUnitsProperty, value);
            }
        }

        public static readonly DependencyProperty CancelButtonProperty = DependencyProperty.Register(
                                                                                 "CancelButton",
                                                                                 typeof(string),
                                                                                 typeof(DownloadMgrDlg),
                                                                                 new PropertyMetadata(string.Empty));
        public string CancelButton
        {
            get { return (string)this.GetValue(CancelButtonProperty); }
            set
            {
                this.SetValue(CancelButtonProperty, value);
            }
        }

        /// <summary>
        /// These static timing fields are shared by all instances, so only one download's timing
        /// can be tracked at a time.
        /// </summary>
        static DateTime downloadStartTime;
        static double lastDownloadSoFar = 0;
        static bool bStartTimeInited = false;

        public DownloadMgrDlg()
        {
            InitializeComponent();
            // PreviewKeyDown tunnels from the window down, so Escape is seen even when a child
            // control has focus.
            PreviewKeyDown += new System.Windows.Input.KeyEventHandler(HideOnEscape);
            // The assignment runs right to left: RemainingTime becomes empty, then the
            // DownloadTitle setter runs and replaces RemainingTime with the "estimating" text,
            // which is what the window starts with.
            DownloadTitle = RemainingTime = string.Empty;
            TotalSize = DownloadSoFar = DownloadPercentage = 0;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // These helpers take the window once its native handle exists, which is from
            // OnSourceInitialized onward.
            Win32.RemoveIcon(this);
            Win32.RemoveSizeContextMenu(this);
        }

        /// <summary>
        /// Estimates the rate as the average since the first non-zero update. Example: TotalSize
        /// 1000, first call with 100, a call 4 s later with 500 gives 50 %, speed (500-100)/4 = 100
        /// per second, and (1000-500)/100 = 5 seconds remaining.
        /// </summary>
        public void UpdateDownloadSize(double downloadSoFar)
        {
            // A zero TotalSize would divide by zero in the percentage, and skipping a zero amount
            // puts the baseline at the first real progress.
            if (TotalSize == 0 || downloadSoFar.Equals(0) )
                return;
            //record time
            if (!bStartTimeInited)
            {
                lastDownloadSoFar = downloadSoFar;
                downloadStartTime = DateTime.Now;
                bStartTimeInited = true;
            }

            // Rounded rather than truncated, so 499.6 of 1000 shows 50 %; DownloadSoFar below is
            // truncated to an int.
            DownloadPercentage = (int) (Math.Round( downloadSoFar * 100 / TotalSize));
            DownloadSoFar = (int)downloadSoFar;
            int seconds = 0;
            // Only an exact match with TotalSize counts as finished and shows zero seconds
            // remaining.
            if ( !downloadSoFar.Equals(((double)TotalSize)) )
            {
                TimeSpan esp = DateTime.Now.Subtract( downloadStartTime );
                // Within the first second after the baseline, RemainingTime keeps its previous
                // text, which after a new title is the "estimating" text.
                if ( esp.TotalSeconds >= 1 )
                {
                    double newSpeed = ( downloadSoFar - lastDownloadSoFar )/esp.TotalSeconds;
                    // With no progress since the baseline the speed is 0 and the text is left
                    // unchanged, which also avoids dividing by zero.
                    if (newSpeed > 0)
                    {
                        seconds = (int)Math.Ceiling( (TotalSize - downloadSoFar)/newSpeed);
                        RemainingTime = TimeFormat(seconds) + ResxResource.GetString("MLibDownload_Download_Remaining");
                    }
                }
            }
            else
            {
                RemainingTime = TimeFormat(0) + ResxResource.GetString("MLibDownload_Download_Remaining");
            }

        }

        /// <summary>
        /// Builds hours, minutes and seconds with resource unit strings, leaving out zero hours and
        /// zero minutes. Example: 3725 gives 1 hour, 2 minutes and 5 seconds; 0 gives just "0" plus
        /// the seconds unit.
        /// </summary>
        private string TimeFormat(int seconds)
        {
            string timeString = string.Empty;
            int hours = seconds/3600;
            if (hours > 0)
            {
                timeString = timeString + hours.ToString() + ResxResource.GetString("MLibDownload_Download_Hour");
            }
            seconds -= 3600 * hours;
            int minutes = seconds/60;
            if (minutes > 0)
            {
                timeString = timeString + minutes.ToString() + ResxResource.GetString("MLibDownload_Download_Minute");
            }
            seconds -= 60 * minutes;
            // For a non-negative input the remainder here is 0 to 59, so the seconds part is
            // always appended.
            if (seconds >= 0)
            {
                timeString = timeString + seconds.ToString() + ResxResource.GetString("MLibDownload_Download_Second");
            }
            return timeString;
        }

        /// <summary>
        /// Raised with the dialog itself as the argument before the window is asked to close.
        /// </summary>
        internal event DownloadCancelledEventHandler DownloadCancelled;

        protected virtual void OnCancel(object sender, RoutedEventArgs e)
        {
            if (DownloadCancelled != null)
                DownloadCancelled(this);
            Close();
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close and hiding instead keeps the window object usable, so it can be
            // shown again later.
            e.Cancel = true;
            Hide();
        }

        private void HideOnEscape(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
                Hide();
        }
    }
}
