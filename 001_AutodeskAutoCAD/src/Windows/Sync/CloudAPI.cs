/*
 * Provides helpers for an online share feature: signing and sending web requests, cloning comments
 * from one file to another, deleting folders and naming temporary folders, and a background worker
 * that uploads a file and reports the outcome. CloudAPI keeps the service base address in a static
 * field filled lazily by InitStorageUrl, which picks it by the server type WSUtils reports.
 * SimpleShareResponse is a serializable data contract whose members mirror a service reply. Each
 * SimpleShareWorker runs one upload on a BackgroundWorker, may poll a session-check address until
 * a final status arrives, and then shows a tray bubble or opens the progress page; the tray item
 * and last progress address are static and shared by all workers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Net;
using System.Text;
using System.Diagnostics;

using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Windows;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Interop;
using System.Windows.Threading;
using System.ComponentModel;
using System.Threading;
using Autodesk.AutoCAD.Windows.Sync;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Autodesk.AutoCAD.Windows.Sync
{
    public class CloudAPI
    {
        /// <summary>
        /// Empty until InitStorageUrl first runs; once set it is kept for the rest of the process.
        /// </summary>
        private static string storageApiUrl;
        /// <summary>
        /// Created on demand by InitSimpleShare and null until then.
        /// </summary>
        private static Collection<SimpleShareWorker> workers;

        private static void InitStorageUrl()
        {
            // Already initialized.
            if (!String.IsNullOrEmpty(storageApiUrl))
            {
                return;
            }
            storageApiUrl = "https://api.autodesk.com/";
            // Only the UAT server type switches to the staging base; any other type keeps the
            // default.
            var serverType = WSUtils.GetServer();

            if (serverType == WSUtils.Server.UAT)
            {
                storageApiUrl = "https://api-staging.autodesk.com/";
            }
        }

        /// <summary>
        /// Asks the comment service to clone the comments identified by source onto the file
        /// destination. Returns false for an empty argument or when no request is built, and true
        /// only for HTTP status 200. HttpWebRequest.GetResponse throws WebException for error
        /// statuses and timeouts, so those reach the caller as exceptions rather than false.
        /// </summary>
        public static bool CloneComment(string source, string destination)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(destination)) { return false; }
            InitStorageUrl();
            StringBuilder url = new StringBuilder();
            url.Append(storageApiUrl);
            url.Append("comment/v1/user/@me/file/");
            url.Append(destination);
            url.Append("/clone");
            var strUrl = url.ToString();
            HttpWebRequest request = CreateHttpRequestWithAutoCADoAuth(strUrl, "POST");
            if (request == null) { return false; };
            // Timeout is in milliseconds, so the request gives up after one minute.
            request.Timeout = 60000;
            // The source id travels in a header while the destination id is part of the path.
            request.Headers["x-ads-clone-id"] = source;
            using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
            {
                var response_code = Convert.ToInt32(response.StatusCode);
                if (response_code == 200)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps the method name case-insensitively onto the signing enum, with any other name
        /// falling back to Get; the request itself is sent with the upper-cased name given.
        /// </summary>
        private static HttpWebRequest CreateHttpRequestWithAutoCADoAuth(string url, string httpmethod)
        {
            var hmethod = Autodesk.AutoCAD.Internal.HttpMethod.Get;
            if (string.Compare(httpmethod, "POST", true) == 0)
            {
                hmethod = Autodesk.AutoCAD.Internal.HttpMethod.Post;
            }
            else if (string.Compare(httpmethod, "PUT", true) == 0)
            {
                hmethod = Autodesk.AutoCAD.Internal.HttpMethod.Put;
            }
            else if (string.Compare(httpmethod, "DELETE", true) == 0)
            {
                hmethod = Autodesk.AutoCAD.Internal.HttpMethod.Delete;
            }
            WebServiceRequestParam[] parameters = { };
            // The value SignRequest returns becomes the Authorization header below, and the
            // request URL itself is left as given.
            string requestUrl = WSUtils.SignRequest(url, parameters, hmethod, WebServiceRequestParsingMode.ParseForQueryParameter, string.Empty, string.Empty);
            UriBuilder uri = new UriBuilder(url);
            HttpWebRequest request = WebRequest.Create(uri.Uri) as HttpWebRequest;
            request.Method = httpmethod.ToString().ToUpperInvariant();

            request.Headers["Authorization"] = requestUrl;
            request.UserAgent = "AutoCAD";
            return request;
        }
        /// <summary>
        /// Appends the signature to the URL's query: with no existing query the signed string
        /// becomes the whole query; otherwise its first character is removed and it is joined after
        /// the existing query with an ampersand, e.g. an existing a=1 becomes a=1&amp; followed by
        /// the rest of the signed string.
        /// </summary>
        private static string CreateUrlWithAutoCADoAuth(string url, string httpmethod, Dictionary<string, string> parameters)
        {
            WebServiceRequestParam[] parametersarray = null;
            if (parameters != null)
            {
                parametersarray = parameters.Select(p => { return new WebServiceRequestParam(p.Key, p.Value); }).ToArray();
            }

            var hmethod = Autodesk.AutoCAD.Internal.HttpMethod.Get;
            if (string.Compare(httpmethod, "POST", true) == 0)
            {
                hmethod = Autodesk.AutoCAD.Internal.HttpMethod.Post;
            }
            else if (string.Compare(httpmethod, "PUT", true) == 0)
            {
                hmethod = Autodesk.AutoCAD.Internal.HttpMethod.Put;
            }
            else if (string.Compare(httpmethod, "DELETE", true) == 0)
            {
                hmethod = Autodesk.AutoCAD.Internal.HttpMethod.Delete;
            }
            string requestUrl = WSUtils.SignRequest(url, parametersarray, hmethod, WebServiceRequestParsingMode.None, string.Empty, string.Empty);
            UriBuilder uri = new UriBuilder(url);

            if (String.IsNullOrEmpty(uri.Query))
            {
                uri.Query = requestUrl;
            }
            else
            {
                requestUrl = requestUrl.Remove(0, 1);
                uri.Query = string.Format("{0}&{1}", uri.Query.TrimStart(new char[] { '?' }), requestUrl);
            }

            return uri.Uri.AbsoluteUri;
        }

        static CloudAPI()
        {
        }

        /// <summary>
        /// Creates the shared worker collection once; later calls keep the existing one.
        /// </summary>
        private static void InitSimpleShare()
        {
            if (workers == null)
            {
                workers = new Collection<SimpleShareWorker>();
            }
        }
        /// <summary>
        /// Task dialog callback: a hyperlink click opens the help topic, and it returns false in
        /// every case.
        /// </summary>
        private static bool SimpleShareHelpClicked(Autodesk.Windows.ActiveTaskDialog taskDialog, Autodesk.Windows.TaskDialogCallbackArgs args, object mpCallbackData)
        {
            switch (args.Notification)
            {
                case Autodesk.Windows.TaskDialogNotification.HyperLinkClicked:
                    Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(null, "AboutUsingShareDesignViews");
                    break;
            }
            return false;
        }

        /// <summary>
        /// Resets the root and every nested file and folder to normal attributes, since
        /// Directory.Delete throws on read-only entries, then deletes the whole tree. Throws when
        /// the directory does not exist.
        /// </summary>
        public static void ForceDeleteDirectory(string path)
        {
            DirectoryInfo directory = new DirectoryInfo(path) { Attributes = FileAttributes.Normal };

            foreach (FileSystemInfo info in directory.GetFileSystemInfos("*", SearchOption.AllDirectories))
            {
                info.Attributes = FileAttributes.Normal;
            }

            directory.Delete(true);
        }

        //Return an empty string when temp folder cannot be created.
        public static string GetTempFolder()
        {
            // Returns a path of the form temp directory plus the base name of a fresh temp file;
            // the folder itself is not created here.
            string filepath = System.IO.Path.GetTempPath();

            if (string.IsNullOrEmpty(filepath))
            {
                return "";
            }

            // GetTempFileName creates a zero-byte file in the temp directory and throws
            // IOException when it cannot, so the empty-string returns below cover only empty
            // results.
            var filename = System.IO.Path.GetTempFileName();

            filename = System.IO.Path.GetFileNameWithoutExtension(filename);

            if (string.IsNullOrEmpty(filename))
            {
                return "";
            }

            var path = System.IO.Path.Combine(filepath, filename);

            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            


            return path;
        }

        /// <summary>
        /// Needs an active document: with none, MdiActiveDocument is null and reading Editor
        /// throws.
        /// </summary>
        private static void PrintFileNotSaveMessage()
        {
            var msg = ResxResource.GetString("OnlineDesignShare_Error_FileNotSaved");
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            editor.WriteMessage("\n" + msg); //Do not localize
        }
    }

    /// <summary>
    /// Every member is a string except status, an int, so sizes, percentages and poll timings
    /// arrive as text and need parsing by whoever reads them.
    /// </summary>
    [System.Serializable()]
    [System.Runtime.Serialization.DataContractAttribute()]
    internal class SimpleShareResponse
    {
        #region Declaration
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string id
        {
            get;
            set;
        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int status
        {
            get;
            set;
        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string totalFileSize
        {
            get;
            set;
        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string uploadedFileSize
        {
            get;
            set;
        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string uploadedPercent
        {
            get;
            set;
        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string viewerId
        {
            get;
            set;
        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string userEmail
        {
            get;
            set;
        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string lastModifiedDate
        {
            get;
            set;
        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string s3CheckSessionUrl
        {
            get;
            set;
        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string pollTimeOutInSeconds
        {
            get;
            set;
        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string pollGiveUpInSeconds
        {
            get;
            set;
        }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string uploadProgressUrl
        {
            get;
            set;
        }
        #endregion
    }

    /// <summary>
    /// Our thread to share 
    /// </summary>
    internal class SimpleShareWorker : IDisposable
    {
        private string fullPath;
        private string sourceDwgFilename;
        private string authen;
        private string sessionTokenId;
        private string uploadProgressUrl;
        private string sessionCheckUrl;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private bool showbubble;
        /// <summary>
        /// One tray item, created by the first worker that shows a bubble and reused by all later
        /// ones.
        /// </summary>
        private static TrayItem trayItem;
        /// <summary>
        /// Address opened by a tray click; each completed worker that shows a bubble overwrites it,
        /// with an empty string after a failure.
        /// </summary>
        private static string progressUrl;

        /// <summary>
        /// Only stores its arguments and wires the BackgroundWorker events; nothing runs until
        /// Start.
        /// </summary>
        public SimpleShareWorker(string fullpath, string sourcefilename, string authen, string sessiontokenid, string uploadprogressurl, string sessioncheckurl, bool showbubble)
        {
            this.fullPath = fullpath;
            this.sourceDwgFilename = sourcefilename;
            this.authen = authen;
            this.sessionTokenId = sessiontokenid;
            this.uploadProgressUrl = uploadprogressurl;
            this.sessionCheckUrl = sessioncheckurl;
            this.showbubble = showbubble;
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
        }

        public void Start()
        {
            // DoWork runs on a thread-pool thread; RunWorkerCompleted is raised through the
            // synchronization context current when Start is called, such as the UI thread.
            this.backgroundWorker.RunWorkerAsync(this);
        }
        

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                SimpleShareWorker worker = e.Argument as SimpleShareWorker;

                // First step: upload file
                bool succeeded = SimpleShareWorkerUtil.UploadFile(worker.sessionTokenId, worker.sourceDwgFilename, fullPath, worker.authen);

                if (!succeeded)
                {
                    e.Result = false; // Unsuccessful.
                    return;
                }

                // Second step: if tray balloon is turned on, keep pinging our session check url until it's done.
                if (showbubble && string.IsNullOrEmpty(sessionCheckUrl))
                    showbubble = false;
                // Polling needs a session-check address; with none, showbubble was cleared just
                // above, so success is reported right after upload and completion opens the
                // progress page.
                if (showbubble)
                {
                    int status = 0;
                    while (true)
                    {
                        status = SimpleShareWorkerUtil.getStatus(sessionCheckUrl);
                        // Stops on -1, 6, 7 or 8, and only 6 counts as success; any other status
                        // waits ten seconds and asks again.
                        if (status == -1 || status == 6 || status == 7 || status == 8)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(10000);
                    }
                    if (status == 6)
                        e.Result = true; // Successful.
                    else
                        e.Result = false; // Unsuccessful
                    return;
                }
                else
                {
                    e.Result = true; // Successful. We assume that the job will be done fine.
                }
            }
            catch (System.Exception)
            {
                // Any exception in upload or polling becomes a false result, so the completion
                // handler receives false rather than an error.
                e.Result = false; // Unsuccessful.
                return;
            }
        }

        //Show notification when the update completed
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result == null)
            {
                return;
            }

            bool result = (bool)e.Result;

            // A failure without the bubble ends silently; with the bubble, either outcome shows
            // one.
            if (!result)
            {
                if (!showbubble)
                {
                    return;
                }
            }

            if (showbubble)
            {
                // The tray item and its icon are set up once, from the palette theme when the
                // first bubble appears.
                if (trayItem == null)
                {
                    trayItem = new TrayItem();
                    trayItem.Visible = true;

                    if (Autodesk.Windows.Themes.ThemeManager.Instance.CurrentPaletteTheme.IsDark)
                    {
                        trayItem.Icon = ResxImageResource.GetIcon("DarkOnlineDesignShareIcon", false);
                    }
                    else
                    {
                        trayItem.Icon = ResxImageResource.GetIcon("LightOnlineDesignShareIcon", false);
                    }

                    trayItem.ToolTipText = ResxResource.GetString("OnlineDesignShareTrayTooltipText");
                    Autodesk.AutoCAD.ApplicationServices.Application.StatusBar.TrayItems.Add(trayItem);
                    // The click handler reads the static progressUrl, so it opens whichever
                    // address the latest successful bubble-showing worker stored.
                    trayItem.MouseDown += TrayItem_MouseDown;
                }
                var bubbleWindow = new TrayItemBubbleWindow();

                if (result)
                {
                    bubbleWindow.Text = ResxResource.GetString("OnlineDesignShareBubbleText");
                    bubbleWindow.Title = ResxResource.GetString("OnlineDesignShareBubbleTitle");
                    bubbleWindow.HyperLink = uploadProgressUrl;

                    bubbleWindow.HyperText = ResxResource.GetString("OnlineDesignShareBubbleLink");
                    progressUrl = uploadProgressUrl;
                }
                else
                {
                    bubbleWindow.IconType = IconType.Error;
                    bubbleWindow.Text = ResxResource.GetString("OnlineDesignShareBubbleErrorText1");
                    bubbleWindow.Text2 = ResxResource.GetString("OnlineDesignShareBubbleErrorText2");
                    bubbleWindow.Title = ResxResource.GetString("OnlineDesignShareBubbleErrorTitle");
                    // Empty makes a later tray click do nothing after a failed share.
                    progressUrl = "";
                }
                trayItem.ShowBubbleWindow(bubbleWindow);
            }
            else
            {
                // Without the bubble, a successful share goes straight to the progress page.
                OpenWebUrl(uploadProgressUrl);
            }
        }

        private void TrayItem_MouseDown(object sender, StatusBarMouseDownEventArgs e)
        {
            if (string.IsNullOrEmpty(progressUrl))
            {
                return;
            }

            OpenWebUrl(progressUrl);
        }

        // Opens only absolute web addresses so a returned value cannot launch a local program.
        internal static void OpenWebUrl(string url)
        {
            // Example: a relative path or a file URI fails this check and nothing starts; an
            // absolute http or https address reaches Process.Start, which with shell execution
            // opens it in the default browser.
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
        }

        /// <summary>
        /// Disposes only the BackgroundWorker; the shared tray item stays in the status bar.
        /// </summary>
        public void Dispose()
        {
            this.backgroundWorker.Dispose();
        }
    }
}
