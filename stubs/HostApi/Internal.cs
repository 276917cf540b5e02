// Stand-in for the CAD host's wrappers of native services in Autodesk.AutoCAD.Internal and
// .Internal.Windows: sign-in, usage logging, downloads, the startup UI callback, the in-place text
// editor's utilities, the quick dialogs' task dialogs, ShowMotion, block tools, the theme colour,
// subscription settings, the live-preview contracts, web service requests, the design automation
// work items, the product profile, workspace and customization events, and the CLIC UI.
// Plain: nothing is signed in, nothing downloads, events can be raised.
using System;

namespace Autodesk.AutoCAD.Internal
{
    public delegate void UiCallback();

    public static class Utils
    {
        public static bool IsTrialUser { get; set; }
        public static IntPtr GetApplicationFrameHWnd() => IntPtr.Zero;
        public static bool RegisterStartupUiCallback(double delaySeconds, UiCallback callback, int intervalMilliseconds) => false;
        public static void SetHelpContext(string context, string topic) { }
        public static void SetFocusToDwgView() { }
        public static void NotifyStatusBarServiceReady() { }
        public static void ActivateStartTab() { }
        public static bool IsUndoAvailable() => false;
        public static bool IsMultiRedoAvaliable() => false;
        public static System.Collections.ObjectModel.ObservableCollection<string> GetUndoHistory() => new System.Collections.ObjectModel.ObservableCollection<string>();
        public static System.Collections.ObjectModel.ObservableCollection<string> GetRedoHistory() => new System.Collections.ObjectModel.ObservableCollection<string>();
        public static void SendMenuStringToExecute(ApplicationServices.Document document, string macro, bool activate) => document?.SendStringToExecute(macro, activate, false, false);
        public static string AngleToString(double value) => Runtime.Converter.AngleToString(value, Runtime.AngularUnitFormat.Current, 0);
        public static bool StringToAngle(string text, ref double value) => TryParse(text, ref value);
        public static string NumberToUnitsString(double value) => Runtime.Converter.DistanceToString(value, Runtime.DistanceUnitFormat.Current, 4);
        public static bool UnitsStringToNumber(string text, ref double value) => TryParse(text, ref value);
        // The host draws a line weight swatch; the stand-in has no drawing engine.
        public static IntPtr DrawLineWeight(DatabaseServices.LineWeight lineWeight, int width, int height) => IntPtr.Zero;
#if NETCOREAPP
        public static System.Windows.Controls.MenuItem ApplicationToolbarsMenu => new System.Windows.Controls.MenuItem();
#endif

        private static bool TryParse(string text, ref double value)
        {
            if (!double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out double parsed)) return false;
            value = parsed;
            return true;
        }
        public static void DoHelpForCommand(string command) { }
        public static bool IsFlagOn(int flag, bool defaultValue) => defaultValue;
        public static bool IsEditorReady => true;
        public static bool IsDocumentInBlockEditor(ApplicationServices.Document document) => false;
        public static bool IsAllowedToFloatDwgFrames() => false;
        public static void DragOutDwgFrameWindow(IntPtr documentWindow) { }
        public static bool IsCustSyncEnabled() => false;
        public static System.Drawing.Icon GetQuadatorResourceIcon(string name) => null;
    }

    // The in-place text editor's automatic numbering and stacking; nothing is edited here.
    public static class TextIPEUtils
    {
        public static void RestartAutoNumbering() { }
        public static void ContinueAutoNumbering() { }
        public static void UndoAutoNumbering() { }
        public static void RedoAutoNumbering() { }
        public static void Unstack() { }
        public static bool Horizontal() => false;
        public static bool Diagonal() => false;
        public static void StackProperties() { }
        public static string NoUnitsNumberToString(double value) => value.ToString(System.Globalization.CultureInfo.CurrentCulture);
        public static bool StringToNoUnitsNumber(string text, ref double value)
        {
            if (!double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out double parsed)) return false;
            value = parsed;
            return true;
        }
    }

    // The host's task dialog file and the ids of its dialogs.
    public static class QuadatorTaskDialogs
    {
        public static string Source() => "TaskDialogs.xml";
        public const string StandardDuplicateNameError = "Standard.DuplicateNameError";
        public const string StandardInvalidNameEmptyName = "Standard.InvalidName.EmptyName";
        public const string StandardInvalidNameValueUnsupportedCharacters = "Standard.InvalidName.ValueUnsupportedCharacters";
        public const string StandardInvalidNameValueTooLong = "Standard.InvalidName.ValueTooLong";
        public const string PropertiesObjectsOnLockedLayers = "Properties.ObjectsOnLockedLayers";
        public const string PropertiesObjectsMoveToFrozenOrOffLayers = "Properties.ObjectsMoveToFrozenOrOffLayers";
        public const string LayerManagerCannotMakeCurrent = "LayerManager.CannotMakeCurrent";
    }

    // The host's ShowMotion engine: sequences and shots of the active drawing, none here; what
    // was last played or gone to is its play status.
    public static class SMManager
    {
        public enum PlayMode { Once }
        public enum PlayAction { Play, Stop, Continue }

        private static string sequence, shot;
        private static PlayAction action = PlayAction.Stop;

        public static Array GetSequenceIds() => new DatabaseServices.ObjectId[0];
        public static Array GetShotIds(string categoryName) => new DatabaseServices.ObjectId[0];
        public static void Play(string categoryName, string shotName) { sequence = shotName ?? categoryName; shot = shotName; action = PlayAction.Play; }
        public static void GoTo(string categoryName, string shotName) { sequence = shotName ?? categoryName; shot = shotName; action = PlayAction.Stop; }

        public static void GetPlayStatus(ref string sequenceName, ref string activeShot, ref PlayMode playMode, ref PlayAction playAction, ref bool paused)
        {
            sequenceName = sequence;
            activeShot = shot;
            playAction = action;
        }
        public static void UpdateCachedData() { }
    }

    // The host's block tools for the selection.
    public static class BlockSpotTools
    {
        public static bool IsValidForTextToAttribute(ApplicationServices.Document document) => false;
    }

    // The dark theme stands under both of the names the code uses.
    public enum ColorThemeEnum { ColorThemeEnum_Dark, ColorThemeEnum_Light, Dark = ColorThemeEnum_Dark }

    public static class ActiveThemeColor
    {
        public static ColorThemeEnum CurrentTheme { get; set; }
    }

    public static class SubSetting
    {
        public static bool IsCommandEnabled(string command) => true;
    }

    // The live-preview contracts the host's preview engine reads, and where a provider is handed
    // to it.
    public interface ILivePreviewRule
    {
        bool IsPreviewAble { get; }
    }

    public interface IPreviewContext { }

    public enum PreviewControlType { RichPreview }

    public interface ILivePreviewControl
    {
        string Rule { get; }
        short PreviewDelay { get; }
    }

    public interface ILivePreviewAble
    {
        object PreviewTarget { get; }
        object PreviewValue { get; }
        ILivePreviewRule PreviewRule { get; }
        short PreviewDelay { get; }
    }

    public interface IPreviewContextProvider
    {
        ILivePreviewRule GetPreviewRule(string name);
        ILivePreviewControl GetPreviewControl(string name);
    }

    public static class LivePreviewUtil
    {
        public static IPreviewContextProvider PreviewContextProvider { get; private set; }
        public static void SetPreviewContextProvider(IPreviewContextProvider provider) { PreviewContextProvider = provider; }
    }

    public enum HttpMethod { Get, Post, Put, Delete }

    public class WebServiceRequestParam
    {
        public WebServiceRequestParam(string name, string value) { }
    }

    public static class DebugUtil
    {
        public static void Assert(bool condition, string message) => System.Diagnostics.Debug.Assert(condition, message);
    }

    public enum WebServiceRequestParsingMode { None, ParseForQueryParameter }

    public static class WSUtils
    {
        public enum Server { ServerTypeProduction, Staging, UAT }

        // Signing needs a signed-in user; nobody is, so the request goes unsigned.
        public static string SignRequest(string url, object parameters, HttpMethod method, WebServiceRequestParsingMode mode, string consumerKey, string consumerSecret) => url;

        public static bool IsLoggedIn() => false;
        public static bool Login() => false;
        public static string GetO2tk(string scope) => "";
        public static Server GetServer() => Server.ServerTypeProduction;
    }

    public class CipUtils
    {
        private static readonly CipUtils instance = new CipUtils();
        public static CipUtils Instance() => instance;
        public void LogIcQuery(string query, int paletteIndex) { }
        public void LogIcLaunch(string type, string group, string category, string title, string url) { }
        public void SetUaLaunchType(string type) { }
        public void WaypointReachedWithStringAtt(string waypoint, string state, string attribute, string value) { }
        public string getMacroString(string key) => key;
        public bool IsOperational() => false;
    }

    public static class AcWorkItemUtils
    {
        public static string getProductName() => DatabaseServices.HostApplicationServices.Current.Product;
    }

    public delegate void MLibTimerCallback();

    public static class MLibDownloadUtils
    {
        public static void RegisterTimerCallback(MLibTimerCallback callback) { }
        public static void DownloadServiceStartUp() { }
        public static void DownloadServicEndUp() { }
        public static void CancelDownloadJob() { }
        public static void BeginToExtract() { }
        public static void ShowErrorTaskDialog() { }
        public static double DownloadTotalSize() => 0;
        public static double DownloadCurrentSize() => 0;
        public static bool IsMLibDownloading() => false;
        public static bool IsMLibDownloadComplete() => false;
        public static bool IsMLibExtracting() => false;
        public static bool IsMLibReadyToInstall() => false;
        public static bool IsMLibError() => false;
        public static bool IsMLibCancelled() => false;
    }

    public static class AppLoaderDownloadUtils
    {
        public static void CancelDownloadJob(uint token) { }
    }
}

namespace Autodesk.AutoCAD.Internal.Subscription
{
    public class ProductProfile
    {
        public string UserDataFilePath { get; set; }
        public string ProductHKCUPath { get; set; }
        public string ProductHKLMPath { get; set; }
        public string Locale { get; set; }
        public string SerialNumber { get; set; }
        public string ProductPath { get; set; }
        public string ProductMsiGuid { get; set; }
        public string ProductNameVersion { get; set; }
        public string ProductName { get; set; }
        public string ProductLine { get; set; }
        public string Release { get; set; }
    }
}

namespace Autodesk.AutoCAD.Internal.Windows
{
    public class ClicMenuUi
    {
        public string Text { get; set; }
        public bool Enabled { get; set; }
        public byte[] Action { get; set; }
    }

    public class ClicFixedUi
    {
        public ClicMenuUi[] MenuItems { get; set; } = new ClicMenuUi[0];
    }

    public class ClicColors
    {
        public byte[] BackgroundColor { get; set; } = new byte[4];
        public byte[] BorderColor { get; set; } = new byte[4];
        public byte[] FontColor { get; set; } = new byte[4];
    }

    public class ClicStyle
    {
        public ClicColors Normal { get; set; } = new ClicColors();
        public ClicColors Hover { get; set; } = new ClicColors();
        public string FontFamily { get; set; } = "Segoe UI";
        public double FontSize { get; set; } = 12;
        public bool FontBold { get; set; }
        public bool FontItalic { get; set; }
    }

    public class ClicTemporalUi
    {
        public byte[] Action { get; set; }
        public string Text { get; set; }
        public string Badge { get; set; }
        public bool Display { get; set; }
        public ClicStyle Style { get; set; } = new ClicStyle();
    }

    public class ClicUiEventArgs : EventArgs
    {
        public ClicFixedUi FixedUi { get; set; } = new ClicFixedUi();
        public ClicTemporalUi TemporalUi { get; set; } = new ClicTemporalUi();
    }

    public class ClicUi
    {
        private static readonly ClicUi instance = new ClicUi();
        public static ClicUi Instance() => instance;
        public event EventHandler<ClicUiEventArgs> ClicUiDisplay;
        public void SendUiAction(byte[] action, int x, int y, int width, int height) { }
    }
}

namespace Autodesk.AutoCAD.Internal.Reactors
{
    public class WorkspaceEventArgs : EventArgs { }

    public delegate void WorkspaceEventHandler(object sender, WorkspaceEventArgs e);

    // The host's main window events.
    public class ApplicationEventManager
    {
        private static readonly ApplicationEventManager instance = new ApplicationEventManager();
        public static ApplicationEventManager Instance() => instance;
        public event EventHandler ApplicationMainWindowMoved;
        public event EventHandler ApplicationMainWindowSized;
        public event EventHandler ApplicationDockLayoutChanged;
        public event EventHandler ApplicationMainWindowVisibleChanged;
        public event EventHandler ApplicationDocumentFrameChanged;
    }

    public class CuiEventManager
    {
        private static readonly CuiEventManager instance = new CuiEventManager();
        public static CuiEventManager Instance() => instance;
        public event WorkspaceEventHandler WorkspaceRestore;
    }
}

namespace Autodesk.AutoCAD.Internal.Interfaces
{
    // The host application object.
    public interface IQuadatorApplication
    {
    }
}
