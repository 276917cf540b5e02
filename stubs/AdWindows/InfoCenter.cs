// Stand-in for the CAD host's UI framework, Autodesk.Internal.InfoCenter and
// Autodesk.Private.InfoCenter: the info center toolbar, its palette manager and their events.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Internal.Subscription;
using Autodesk.Windows;

namespace Autodesk.Internal.InfoCenter
{
    public class InfoToolbarItemClickedEventArgs : EventArgs
    {
        public int PaletteIndex { get; set; }
        public string QueryText { get; set; }
    }

    public class IcLaunchEventArgs : EventArgs
    {
        public string mIcType;
        public string mGroup;
        public string mCategory;
        public string mTitle;
        public string mUrl;
    }

    public class HelpEventArgs : EventArgs
    {
        public bool IsChmFile { get; set; }
        public string Topic { get; set; }
        public string ChmFilename { get; set; }
        public string Uri { get; set; }
    }

    public interface ICommunicationCenterConnector
    {
        event EventHandler<EventArgs> CurrentProfileChanged;
        ProductProfile GetProductProfile();
        string ProductRootKey { get; }
        string SubAwareClientInfo { get; }
        void LaunchSubAwareModule(short resReqId, string courseId, string moduleId);
        CultureInfo CurrentUICulture();
        string CurrentProfileKey { get; }
    }

    public enum WebServicesAnimationType { None, Settings, Sync }

    // The sign-in button of the info center; the host fills its menu each time it opens.
    public class WebServicesLoginButton : RibbonButton
    {
        public bool IsLoggedIn { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public event EventHandler DropDownOpened;
        public void StopAnimation(WebServicesAnimationType type) { }
    }

    public class InfoToolbar : Control
    {
        public event EventHandler ToolbarFocusChanged;
        public RibbonButton StayConnectedButton { get; } = new RibbonButton();
        public RibbonItemCollection StayConnectedButtonItems { get; } = new RibbonItemCollection();
        public WebServicesLoginButton WebServicesLoginButton { get; } = new WebServicesLoginButton();
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public bool IsLiveUpdateVisibleOnStayConnectedButton { get; set; }
        public bool IsExchangeButtonVisible { get; set; }
        public bool KeepFocus { get; set; }
        public void Refresh() { }
        public void Moved() { }
    }

    public class PaletteMgr : IDisposable
    {
        public event EventHandler<InfoToolbarItemClickedEventArgs> ICQuery;
        public event EventHandler<IcLaunchEventArgs> IcLaunch;
        public event EventHandler<HelpEventArgs> HelpClicked;

        public bool Initialized { get; private set; }
        /// <summary>
        /// Initialize only sets the flag; the stub opens no palette and never raises ICQuery,
        /// IcLaunch or HelpClicked.
        /// </summary>
        public void Initialize() { Initialized = true; }
        /// <summary>
        /// The balloon methods have empty bodies, so nothing is shown or closed, unlike the host,
        /// which pops a notification balloon.
        /// </summary>
        public void ShowBalloon(string id, string appName, string title, string message) { }
        public void ShowBalloon(string id, string appName, string title, UIElement content) { }
        public void ShowBalloon(string id, string appName, string title, string message, string action, Autodesk.Private.InfoCenter.BalloonFunctionClickedEventHandler handler) { }
        public void CloseBalloon(string id) { }
        public void Dispose() { }
    }
}

namespace Autodesk.Private.InfoCenter
{
    public delegate void BalloonFunctionClickedEventHandler(object sender, EventArgs e);
}

namespace Autodesk.Internal.InfoCenter
{
    // The settings sync service of the signed-in user. Plain: nobody is signed in, nothing syncs.
    public delegate void DataSyncLoggedOutHandler();

    public class DataSyncManager
    {
        private static readonly DataSyncManager manager = new DataSyncManager();
        public static DataSyncManager GetManager() => manager;
        public event DataSyncLoggedOutHandler LoggedOut;
        /// <summary>
        /// This is fixed false here, so no backup is offered, and the restore, delete and load
        /// calls below do nothing.
        /// </summary>
        public bool IsBackupAvailable => false;
        public void RestorePreviousSettings() { }
        public void DeleteBackupSettings() { }
        public void LoadCustomSettings() { }
    }

    public static class SyncService
    {
        /// <summary>
        /// IsSettingsReady, IsDownloading and IsUploading are fixed false, and the sync calls below
        /// do nothing.
        /// </summary>
        public static bool IsSettingsReady => false;
        public static int OnlineSettingsSync { get; set; }
        public static bool IsOutOfSync { get; set; }
        public static bool IsDownloading => false;
        public static bool IsUploading => false;
        public static void SyncMySettings() { }
        public static void ViewOnlineAccount() { }
        public static void SyncNow() { }
    }

    // The balloons the sync service shows.
    public class SyncBalloonNotification
    {
    }
}
