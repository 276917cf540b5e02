/*
 * Turns app-loader callbacks into InfoCenter balloons and drives one shared download-progress
 * dialog. The static constructor creates that dialog, hooks its cancel event and loads the
 * localized strings. OnDownloadStart resets the dialog and stores the job token in its Tag. It
 * then shows a balloon whose action opens the dialog through AppLoaderDownloadProgressCallback,
 * while OnDownloadProgress feeds it byte counts. The complete, error, loaded and failed callbacks
 * each call Stop to hide and reset the dialog before showing their own balloon. A cancel from the
 * dialog reads the token back from Tag, stops, and cancels that job.
 */
using System;
using System.IO;
using System.Windows;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows;
using Autodesk.Private.InfoCenter;
using Autodesk.Internal.InfoCenter;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public class AppLoaderBalloonHelper
    {
        public enum AppLoaderStatus
        {    
                DownloadStart,
                DownloadComplete,
                DownloadError,
                ApplicationLoaded,
                ApplicationFailed
        }
        
        /// <summary>
        /// Read once, when the type initializes; every status callback checks it and returns early
        /// when it is null.
        /// </summary>
        static PaletteMgr mInfoCenter = Autodesk.Windows.ComponentManager.InfoCenterPaletteManager;

        static DownloadMgrDlg mDlg;
        
        static string mAppName;

        /// <summary>
        /// The static constructor runs before any member is used, so every method here can rely on
        /// mDlg existing and on mAppName being loaded.
        /// </summary>
        static AppLoaderBalloonHelper()
        {
            mDlg = new DownloadMgrDlg();
            mDlg.DownloadCancelled += DownloadCancelled;
            mDlg.DownloadUnits = ResxResource.GetString("MLibDownload_Download_Bytes");
            mAppName = ResxResource.GetString("AppLoader_Balloon_AppName");
        }

        /// <summary>
        /// Hides the dialog and zeroes its sizes and token, so the next OnDownloadStart begins from
        /// a blank state; each finishing callback and the cancel handler call it.
        /// </summary>
        public static void Stop()
        {
            mDlg.Hide();
            mDlg.TotalSize = 0;
            mDlg.DownloadSoFar = 0;
            mDlg.Tag = null;
        }

        //ProgressCallback
        public static void OnDownloadProgress(
            uint nToken, 
            uint nBytesRead, 
            uint nBytesTotal
        )
        {
            // The total is set on every report, not only at start, so the dialog follows a total
            // that arrives late or changes; nToken is not read.
            mDlg.TotalSize = (int)nBytesTotal;
            mDlg.UpdateDownloadSize(nBytesRead);
        }

        //StartCallback
        public static void OnDownloadStart(string productName, uint nToken)
        {
            if (mInfoCenter == null)
                return;

            // An empty or null name becomes a localized placeholder, so every format string below
            // always gets a value.
            if (string.IsNullOrEmpty(productName))
                productName = ResxResource.GetString("AppLoader_Unnamed_Plugin");

            mDlg.Title = ResxResource.GetString("AppLoader_DownloadProgressDialog_Title");
            mDlg.DownloadTitle = string.Format(
                ResxResource.GetString("AppLoader_DownloadProgressDialog_Banner"),
                productName
            );
            mDlg.CancelButton = ResxResource.GetString("AppLoader_DownloadProgressDialog_CancelButton");
            mDlg.TotalSize = 0;
            mDlg.DownloadSoFar = 0;
            // The token is stored boxed as a uint; DownloadCancelled unboxes it to cancel the
            // matching job.
            mDlg.Tag = nToken;
            
            string messageId = ResxResource.GetString("AppLoader_Downloading_MessageID");
            string title = ResxResource.GetString("AppLoader_Downloading_Title");
            string message = string.Format(
                ResxResource.GetString("AppLoader_Downloading_Message"),
                productName
            );
            string action = ResxResource.GetString("AppLoader_Downloading_Action");
            
            // Passing an action label and a handler makes this balloon clickable; a click goes to
            // AppLoaderDownloadProgressCallback, which opens the progress dialog.
            mInfoCenter.ShowBalloon(
                messageId,
                mAppName,
                title,
                message,
                action,
                new BalloonFunctionClickedEventHandler(
                    AppLoaderDownloadProgressCallback
                )
            );
        }

        //EndCallback
        public static void OnDownloadComplete(string productName)
        {
            if (mInfoCenter == null)
                return;

            if (string.IsNullOrEmpty(productName))
                productName = ResxResource.GetString("AppLoader_Unnamed_Plugin");

            // Stop comes first so the progress dialog is closed before the result balloon appears.
            Stop();

            string messageId = ResxResource.GetString("AppLoader_DownloadComplete_MessageID");
            string title = ResxResource.GetString("AppLoader_DownloadComplete_Title");
            string message = string.Format(
                ResxResource.GetString("AppLoader_DownloadComplete_Message"),
                productName
            );

            // A null action and handler give a balloon with no clickable action.
            mInfoCenter.ShowBalloon(
                messageId,
                mAppName,
                title,
                message,
                null,
                null
            );
        }

        //ErrorCallback
        public static void OnDownloadError(string productName)
        {
            if (mInfoCenter == null)
                return;
    
            if (string.IsNullOrEmpty(productName))
                productName = ResxResource.GetString("AppLoader_Unnamed_Plugin");

            Stop();

            string messageId = ResxResource.GetString("AppLoader_DownloadError_MessageID");
            string title = ResxResource.GetString("AppLoader_DownloadError_Title");
            string message = string.Format(
                ResxResource.GetString("AppLoader_DownloadError_Message"),
                productName
            );

            mInfoCenter.ShowBalloon(
                messageId,
                mAppName,
                title,
                message,
                null,
                null
            );
        }

        //AppLoadedCallback
        public static void OnApplicationLoaded(
            string productName,
            string readme,
            string message
        )
        {
            if (mInfoCenter == null)
                return;

            if (string.IsNullOrEmpty(productName))
                productName = ResxResource.GetString("AppLoader_Unnamed_Plugin");

            Stop();

            string messageId = ResxResource.GetString("AppLoader_AppLoaded_MessageID");
            string title = string.Format(
                ResxResource.GetString("AppLoader_AppLoaded_Title"),
                productName
            );

            // Whether the readme file exists picks the balloon: with it, a custom
            // AppLoaderLoadedBalloon carries the readme path and the message; without it, the
            // message parameter is not shown at all.
            FileInfo f = new FileInfo(readme);
            if (f.Exists)
            {
                mInfoCenter.ShowBalloon(
                    messageId,
                    mAppName,
                    title,
                    new AppLoaderLoadedBalloon(readme,message)
                );
            }
            else
            {
                string action = null;
                BalloonFunctionClickedEventHandler handler = null;
                
                mInfoCenter.ShowBalloon(
                    messageId,
                    mAppName,
                    title,
                    null,
                    action,
                    handler
                );
            }
        }
        
        //AppStartFailedCallback
        public static void OnApplicationFailed(string productName, string logFile)
        {
            if (mInfoCenter == null)
                return;

            if (string.IsNullOrEmpty(productName))
                productName = ResxResource.GetString("AppLoader_Unnamed_Plugin");

            Stop();

            string messageId = ResxResource.GetString("AppLoader_AppLoad_Failed_MessageID");
            string title = string.Format(
                ResxResource.GetString("AppLoader_AppLoad_Failed_Title"),
                productName
            );
            string message = ResxResource.GetString("AppLoader_AppLoad_Failed_Message");
            string action = ResxResource.GetString("AppLoader_AppLoad_Failed_Action");

            // The failed balloon is a custom AppLoaderFailedBalloon built from the log file path;
            // the message and action strings above are not passed to it.
            mInfoCenter.ShowBalloon(
                messageId,
                mAppName,
                title,
                new AppLoaderFailedBalloon(logFile)
            );
        }

        //AppLoaderDownloadProgressCallback
        public static void AppLoaderDownloadProgressCallback(
            object sender,
            EventArgs e
        )
        {
            // Uses the same message ID that OnDownloadStart showed, so the downloading balloon is
            // closed before the dialog opens.
            string messageId = ResxResource.GetString("AppLoader_Downloading_MessageID");
            mInfoCenter.CloseBalloon(messageId);
            
            mDlg.Show();
        }

        static void DownloadCancelled(object sender)
        {
            // The token must be read before Stop, because Stop clears Tag.
            uint token = (uint)mDlg.Tag;

            Stop();

            AppLoaderDownloadUtils.CancelDownloadJob(token);
        }
    }
}
