/*
 * Watches a background library download and extraction from the UI thread and reports progress in
 * the InfoCenter through balloons and a progress dialog. RegisterTimerCallback must run first: it
 * creates the timer and hands beginDownloadServiceTimer to the download utilities, which call it
 * to start polling. Each tick reads the download state and moves the dialog from download text to
 * extract text, and the timer stops on ready, error or cancel. All state is static and shared by
 * these methods.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Internal.InfoCenter;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
	public class MLibDownloadHelper
	{
		/// <summary>
		/// Ensures the progress balloon and the extract captions are shown once per run;
		/// beginDownloadServiceTimer sets both flags back to true.
		/// </summary>
		private static bool bFirstBalloon = true;
		private static bool bFirstExtract = true;
		/// <summary>
		/// Read once, when the type is first used; ShowDownloadBallon does nothing if it is null.
		/// </summary>
		private static Autodesk.Internal.InfoCenter.PaletteMgr mInfoCenter = Autodesk.Windows.ComponentManager.InfoCenterPaletteManager;
		private static DispatcherTimer mDownloadTimer = null;
		private enum DownlaodBallonType
		{
			kError,
			kDownloading,
			kFinish
		};

        public static void RegisterTimerCallback()
        {
			mDownloadTimer = new System.Windows.Threading.DispatcherTimer();
			mDownloadTimer.Tick += new EventHandler(ShowDownloadBalloonAndProgress);
			mDownloadTimer.Interval = new TimeSpan(0, 0, 1); 

			MLibDownloadStartBalloon.mDlg.DownloadCancelled += new DownloadCancelledEventHandler(DownloadCancelled);

			MLibDownloadUtils.RegisterTimerCallback(beginDownloadServiceTimer);
		}

		private static void DownloadCancelled(object sender)
		{
			MLibDownloadUtils.CancelDownloadJob();
		}

		/// <summary>
		/// The states are tested in a fixed order (downloading, complete, extracting, ready, error,
		/// cancelled), and only the first true state is handled on each tick.
		/// </summary>
		private static void ShowDownloadBalloonAndProgress(object sender, EventArgs e)
		{
			if(MLibDownloadUtils.IsMLibDownloading())
			{
				if (bFirstBalloon)
				{
					bFirstBalloon = false;
					MLibDownloadStartBalloon.mDlg.DownloadTitle = ResxResource.GetString("MLibDownload_Download_Title");
					MLibDownloadStartBalloon.mDlg.CancelButton = ResxResource.GetString("MLibDownload_Download_Cancel");
					MLibDownloadStartBalloon.mDlg.DownloadUnits = ResxResource.GetString("MLibDownload_Download_Megabytes");
					ShowDownloadBallon(DownlaodBallonType.kDownloading);
				}

				if(MLibDownloadUtils.DownloadTotalSize() > 0)
				{
					// Sizes are divided by 1,000,000 to show megabytes; 0.5 is added to the total
					// before it is truncated to int.
					MLibDownloadStartBalloon.mDlg.TotalSize = (int)(MLibDownloadUtils.DownloadTotalSize() / (1000*1000)+0.5);
					MLibDownloadStartBalloon.mDlg.UpdateDownloadSize(MLibDownloadUtils.DownloadCurrentSize() / (1000*1000));
				}
			}
			else if(MLibDownloadUtils.IsMLibDownloadComplete())
			{
				// A finished download starts extraction, so later ticks fall into the extracting
				// branch.
				MLibDownloadUtils.BeginToExtract();
			}
			else if(MLibDownloadUtils.IsMLibExtracting())
			{
				// Shows the progress balloon when extraction is the first state seen in this run.
				if (bFirstBalloon)
				{
					bFirstBalloon = false;
					ShowDownloadBallon(DownlaodBallonType.kDownloading);
				}

				if (bFirstExtract)
				{
					bFirstExtract = false;
					MLibDownloadStartBalloon.mDlg.DownloadTitle = ResxResource.GetString("MLibDownload_Extract_Title");
					MLibDownloadStartBalloon.mDlg.CancelButton = ResxResource.GetString("MLibDownload_Extract_Cancel");
					MLibDownloadStartBalloon.mDlg.DownloadUnits = ResxResource.GetString("MLibDownload_Download_Megabytes");
				}

				if (MLibDownloadUtils.DownloadTotalSize() > 0)
				{
					MLibDownloadStartBalloon.mDlg.TotalSize = (int)(MLibDownloadUtils.DownloadTotalSize() / (1000 * 1000) + 0.5);
					MLibDownloadStartBalloon.mDlg.UpdateDownloadSize(MLibDownloadUtils.DownloadCurrentSize() / (1000 * 1000));
				}
			}
			else if (MLibDownloadUtils.IsMLibReadyToInstall())
			{
				// Ready, error and cancelled are end states, so polling stops; only ready and
				// error hide the dialog and show a balloon.
				mDownloadTimer.Stop();
				MLibDownloadStartBalloon.mDlg.Hide();
				ShowDownloadBallon(DownlaodBallonType.kFinish);
			}
			else if(MLibDownloadUtils.IsMLibError())
			{
				mDownloadTimer.Stop();
				MLibDownloadStartBalloon.mDlg.Hide();
				ShowDownloadBallon(DownlaodBallonType.kError);
			}
			else if (MLibDownloadUtils.IsMLibCancelled())
			{
				mDownloadTimer.Stop();
			}

		}

		public static void DownloadServiceStartUp()
		{
			MLibDownloadUtils.DownloadServiceStartUp();

			// Reports a finished or failed state found right after startup, without starting the
			// timer.
			if(MLibDownloadUtils.IsMLibReadyToInstall())
			{
				ShowDownloadBallon(DownlaodBallonType.kFinish);
			}
			else if(MLibDownloadUtils.IsMLibError())
			{
				ShowDownloadBallon(DownlaodBallonType.kError);
			}
		}

		public static void DownloadServicEndUp()
		{
			MLibDownloadUtils.DownloadServicEndUp();
		}

		private static void beginDownloadServiceTimer()
		{
			// The flags are reset so each new run shows its balloon and captions again.
			mDownloadTimer.Start();

			bFirstBalloon = true;
			bFirstExtract = true;
		}

		private static void ShowDownloadBallon(DownlaodBallonType type)
		{
			if (mInfoCenter == null)
				return;
			string appName = ResxResource.GetString("MLibDownload_Balloon_AppName");
			switch (type)
			{
				default:
					break;
				case DownlaodBallonType.kDownloading:
				{
					string title = ResxResource.GetString("MLibDownload_Start_Title");
					string messageID = ResxResource.GetString("MLibDownload_Start_MessageID");
					mInfoCenter.ShowBalloon(messageID, appName, title, new MLibDownloadStartBalloon() as UIElement);
				}
				break;
				case DownlaodBallonType.kError:
				{
					string message = ResxResource.GetString("MLibDownload_Error_Message");
					string buttonCaption = ResxResource.GetString("MLibDownload_Error_Action");
					string title = ResxResource.GetString("MLibDownload_Error_Title");
					string messageID = ResxResource.GetString("MLibDownload_Error_MessageID");
					// The balloon's action button calls MLibDownloadErrorCallback, which opens the
					// error task dialog.
					mInfoCenter.ShowBalloon(messageID, appName, title,
											message, buttonCaption, new Autodesk.Private.InfoCenter.BalloonFunctionClickedEventHandler(MLibDownloadErrorCallback));
				}
				break;
				case DownlaodBallonType.kFinish:
				{
					string title = ResxResource.GetString("MLibDownload_Finish_Title");
					string messageID = ResxResource.GetString("MLibDownload_Finish_MessageID");
					mInfoCenter.ShowBalloon(messageID, appName, title, new MLibDownloadFinishBalloon() as UIElement);
				}
				break;
			}
		}

		public static void MLibDownloadErrorCallback(Object sender, EventArgs e)
		{
			MLibDownloadUtils.ShowErrorTaskDialog();
		}
	}
}
