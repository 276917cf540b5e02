// Stand-in for the CAD host's Autodesk.AutoCAD.ApplicationServices namespace: the application
// with its system variable table, the document manager with its events, documents with their
// command events and locks, the profile and system variable events, the in-place text editor,
// the user configuration manager, the message hook, the info center's host side, the preferences,
// and the host's windows (Autodesk.AutoCAD.Windows.Window). The Open/Close/RunCommand/Quit members are the host's own side, called by
// stubs/HostRunner; the plug-ins call the rest.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);
    public delegate void DocumentLockModeChangedEventHandler(object sender, DocumentLockModeChangedEventArgs e);
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);
    public delegate void BeginQuitEventHandler(object sender, BeginQuitEventArgs e);

    public enum DocumentLockMode { NotLocked = 0, Write = 1, ProtectedAutoWrite = 2, Read = 4 }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class DocumentLockModeChangedEventArgs : EventArgs
    {
        public DocumentLockModeChangedEventArgs(Document document, string globalCommandName, DocumentLockMode currentMode)
        {
            Document = document;
            GlobalCommandName = globalCommandName;
            CurrentMode = currentMode;
        }
        public Document Document { get; }
        public string GlobalCommandName { get; }
        public DocumentLockMode CurrentMode { get; }
    }

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
    }

    public class BeginQuitEventArgs : EventArgs { }

    public class ProfileEventArgs : EventArgs { }

    public delegate void ProfileEventHandler(object sender, ProfileEventArgs e);

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name, bool changed) { Name = name; Changed = changed; }
        public string Name { get; }
        public bool Changed { get; }
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    // The host's in-place text editor, while one is open.
    public class InplaceTextEditor
    {
        public static InplaceTextEditor Current { get; } = new InplaceTextEditor();
        public bool AutoListEnabled { get; set; } = true;
        public bool NumberingEnabled { get; set; }
    }

    public class UserConfigurationManager
    {
        public event ProfileEventHandler CurrentProfileChanged;
        public event ProfileEventHandler CurrentProfileReset;
    }
#if NETCOREAPP

    public class PreTranslateMessageEventArgs : EventArgs
    {
        public PreTranslateMessageEventArgs(System.Windows.Interop.MSG message) { Message = message; }
        public System.Windows.Interop.MSG Message { get; }
        public bool Handled { get; set; }
    }

    public delegate void PreTranslateMessageEventHandler(object sender, PreTranslateMessageEventArgs e);
#endif

    public delegate void InfoToolbarMoveDelegate();
    public delegate void InfoToolbarResizeTo(int width);

    // The host's side of the info center toolbar.
    public class InfoCenter
    {
        public int mInitWidth;
        public object Host;
        public InfoToolbarMoveDelegate m_pToolbarMoveDelegate;
        public InfoToolbarResizeTo m_pToolbarResizeDelegate;
        public bool KeepFocus { get; set; }
        public string SubAwareClientInfo { get; set; } = "";
        public string UPIXMLData { get; set; } = "";
        public void InfoToolbarSizeChanged(bool expanded) { }
        public void LaunchSubAwareModule(short resReqId, string courseId, string moduleId) { }
    }


    public sealed class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    public class Document
    {
        internal Document(string name, string filename)
        {
            Name = name;
            Database = new Database { Filename = filename };
        }

        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; } = new Editor();
        public Windows.Window Window { get; } = new Windows.Window();
        public string CommandInProgress { get; private set; } = "";

        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        public event CommandEventHandler CommandCancelled;
        public event CommandEventHandler CommandFailed;

        public DocumentLock LockDocument() => new DocumentLock();

        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            Console.WriteLine("[SendStringToExecute] " + command);
        }

        // Host side: runs one command the way the host does, with the lock-mode events around it
        // and the command events. A cancelled command raises CommandCancelled instead of running.
        public void RunCommand(string globalName, Action body, bool cancel)
        {
            DocumentCollection manager = Core.Application.DocumentManager;
            manager.OnLockModeChanged(this, "#" + globalName, DocumentLockMode.ProtectedAutoWrite);
            CommandInProgress = globalName;
            CommandWillStart?.Invoke(this, new CommandEventArgs(globalName));
            if (cancel)
            {
                CommandCancelled?.Invoke(this, new CommandEventArgs(globalName));
            }
            else
            {
                try
                {
                    body?.Invoke();
                }
                catch (System.Exception)
                {
                    CommandFailed?.Invoke(this, new CommandEventArgs(globalName));
                    CommandInProgress = "";
                    throw;
                }
                CommandEnded?.Invoke(this, new CommandEventArgs(globalName));
            }
            CommandInProgress = "";
            manager.OnLockModeChanged(this, "#" + globalName, DocumentLockMode.NotLocked);
        }
    }

    public class DocumentCollection : System.Collections.IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentLockModeChangedEventHandler DocumentLockModeChanged;

        private Document active;

        public event DocumentCollectionEventHandler DocumentToBeDeactivated;

        // Making another drawing active deactivates the one before it.
        public Document MdiActiveDocument
        {
            get { return active; }
            set
            {
                if (value == active) return;
                if (active != null) DocumentToBeDeactivated?.Invoke(this, new DocumentCollectionEventArgs(active));
                active = value;
                DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(value));
            }
        }
        public Document CurrentDocument => MdiActiveDocument;
        public int Count => documents.Count;
        public System.Collections.IEnumerator GetEnumerator() => documents.GetEnumerator();

        // Host side: opens a drawing (a new one has no file name yet) and makes it active.
        public Document Open(string name, string filename)
        {
            var document = new Document(name, filename);
            documents.Add(document);
            active = document;
            DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(document));
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(document));
            return document;
        }

        // Host side: closes the active drawing; the last one opened before it becomes active.
        public void CloseActive()
        {
            Document document = MdiActiveDocument;
            if (document == null) return;
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(document));
            documents.Remove(document);
            active = documents.Count > 0 ? documents[documents.Count - 1] : null;
        }

        internal void OnLockModeChanged(Document document, string globalCommandName, DocumentLockMode mode)
        {
            DocumentLockModeChanged?.Invoke(this, new DocumentLockModeChangedEventArgs(document, globalCommandName, mode));
        }
    }

    // The host's reading and writing of its options.
    public class PreferencesIO
    {
    }

    public class FilePreferences
    {
        public string SupportPath { get; set; } = "support";
    }

    public class Preferences
    {
        public FilePreferences Files { get; } = new FilePreferences();
    }

    public static class Application
    {
        public static object Preferences { get; } = new Preferences();
        public static InfoCenter InfoCenter { get; } = new InfoCenter();

        public static void PostSearchQuery(string query) { }
        public static void InvokeHelp(string file, string topic) { }
        public static bool InvokeHelpForExternal(string topic) => false;
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static Windows.Window MainWindow => Core.Application.MainWindow;
#if NETCOREAPP
        public static Windows.StatusBar StatusBar { get; } = new Windows.StatusBar();
#endif
#if NETCOREAPP
        public static Windows.Data.DataBindings UIBindings { get; } = new Windows.Data.DataBindings();
#endif
        public static void CommitModalWindow(bool ok) { }

        public static void ReloadAllMenus()
        {
            Console.WriteLine("[ReloadAllMenus]");
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        // The host's system variable table: a value set takes the type of the variable it replaces.
        private static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["ACADVER"] = "24.3s",
            ["MENUNAME"] = "main",
            ["WSCURRENT"] = "Drafting",
            ["CPROFILE"] = "<<Unnamed Profile>>",
            ["LAYOUTTAB"] = (short)1,
            ["SDI"] = (short)0,
            ["*SDI"] = (short)0,
            ["FILETABTHUMBHOVER"] = (short)0,
            ["FILETABSTATE"] = (short)1,
            ["BLOCKNAVIGATE"] = "",
            ["INSNAME"] = "",
            ["ROAMABLEROOTPREFIX"] = System.IO.Path.GetTempPath(),
            ["TRUSTEDPATHS"] = "",
            ["CMDECHO"] = (short)1,
            ["FILEDIA"] = (short)1,
            ["MENUBAR"] = (short)0,
            ["QVDRAWINGPIN"] = (short)0,
            ["QVLAYOUTPIN"] = (short)0,
            ["BACKGROUNDPLOT"] = (short)2,
            ["BLOCKEDITOR"] = (short)0,
            ["CLAYER"] = "0",
            ["COLORTHEME"] = (short)0,
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static event BeginQuitEventHandler BeginQuit;
        public static event EventHandler Idle;
        public static event SystemVariableChangedEventHandler SystemVariableChanged;
#if NETCOREAPP
        public static event PreTranslateMessageEventHandler PreTranslateMessage;
#endif

        public static bool IsInPlaceServer => false;
        public static UserConfigurationManager UserConfigurationManager { get; } = new UserConfigurationManager();
        public static Version Version { get; } = new Version(24, 3);
        public static Windows.Window MainWindow { get; } = new Windows.Window();

        public static object GetSystemVariable(string name)
        {
            return systemVariables.TryGetValue(name, out object value) ? value : null;
        }

        public static object TryGetSystemVariable(string name) => GetSystemVariable(name);

        public static void SetSystemVariable(string name, object value)
        {
            if (systemVariables.TryGetValue(name, out object old) && old != null && value != null && old.GetType() != value.GetType())
            {
                value = Convert.ChangeType(value, old.GetType());
            }
            bool changed = !Equals(old, value);
            systemVariables[name] = value;
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name, changed));
        }

#if NETCOREAPP
        // The host shows the assembly's windows owned by its main window; here, WPF's own.
        public static void ShowModelessWindow(this System.Windows.Window window) => window.Show();
        public static bool? ShowModalWindow(System.Windows.Window window) => window.ShowDialog();
#endif

        // The host's DIESEL evaluator; the stand-in has none and gives the text back as it is.
        public static string EvaluateDiesel(string expression) => expression;

        public static void ShowAlertDialog(string message)
        {
            Console.WriteLine("[Alert] " + message);
        }

        // Host side: the start of quitting the host.
        public static void Quit()
        {
            BeginQuit?.Invoke(null, new BeginQuitEventArgs());
        }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    // A window of the host: the main window or a drawing's window.
    public class Window
    {
        public IntPtr Handle { get; set; }
        public void Focus() { }
#if NETCOREAPP
        public System.Windows.Size DeviceIndependentSize { get; set; } = new System.Windows.Size(1280, 800);
#endif
    }
}
