/*
 * Builds a throwaway folder holding the built RegClass.dll and Reprise.dll, an optional land4.lic
 * and the main menu file, then drives a Host inside a separate AppDomain through the Inside proxy,
 * so every call on a HostSession crosses the domain boundary. Order matters: answers must be
 * queued with Answer before Start, because the licence dialogs can appear while Start loads and
 * initializes the plug-in, and Run needs a started host. Inside keeps the console text and the
 * control texts of each licence dialog it closes, and Output and Dialogs return snapshots of them.
 * Dispose unloads the domain first and then deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HostRunner;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Tests
{
    // Runs the host stand-in with the plug-in in an AppDomain of its own, so each test starts
    // from a fresh host and plug-in. The plug-in is copied into a new folder (its currentPath),
    // the main menu file lies there too, and the licence dialogs are answered from a queue.
    public sealed class HostSession : IDisposable
    {
        private readonly AppDomain domain;
        private readonly Inside inside;

        /// <summary>
        /// A null licence writes no land4.lic; the menu lines always produce main.cuix, empty when
        /// none are given.
        /// </summary>
        public HostSession(string licence = null, params string[] menu)
        {
            Folder = Path.Combine(Path.GetTempPath(), "regclass-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // The path climbs four levels from the test output folder into the plug-in project's
            // Debug net48 output, so the plug-in must be built in Debug first or File.Copy throws.
            string built = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "003_RegClass", "bin", "Debug", "net48");
            foreach (string dll in new[] { "RegClass.dll", "Reprise.dll" })
                File.Copy(Path.Combine(built, dll), Path.Combine(Folder, dll));
            if (licence != null) File.WriteAllText(Path.Combine(Folder, "land4.lic"), licence);
            File.WriteAllLines(MainMenu, menu);
            // Reusing the current setup keeps the test output folder as base directory, so
            // Inside's own assembly resolves there while the plug-in is loaded from Folder by
            // path.
            domain = AppDomain.CreateDomain(Folder, null, AppDomain.CurrentDomain.SetupInformation);
            // The result is a proxy, so arguments and results such as system-variable values in
            // Get and Set must be serializable to cross over.
            inside = (Inside)domain.CreateInstanceAndUnwrap(typeof(Inside).Assembly.FullName, typeof(Inside).FullName);
        }

        public string Folder { get; }
        public string MainMenu => Path.Combine(Folder, "main.cuix");
        public string Output => inside.Output;
        public string[] Dialogs => inside.Dialogs;

        public HostSession Answer(params DialogResult[] answers) { inside.Answer(answers); return this; }
        /// <summary>
        /// MENUNAME gets the folder path plus "main" with no extension, while the file written is
        /// main.cuix.
        /// </summary>
        public HostSession Start() { inside.Start(Path.Combine(Folder, "RegClass.dll"), Path.Combine(Folder, "main")); return this; }
        public HostSession Run(params string[] lines) { foreach (string line in lines) inside.Run(line); return this; }
        public object Get(string name) => inside.Get(name);
        public void Set(string name, object value) => inside.Set(name, value);
        public string SupportPath { get => inside.SupportPath; set => inside.SupportPath = value; }

        public void Dispose()
        {
            // The copied DLLs stay loaded until the domain is unloaded, so the folder is deleted
            // only afterwards.
            AppDomain.Unload(domain);
            Directory.Delete(Folder, true);
        }

        private sealed class Inside : MarshalByRefObject
        {
            private readonly StringWriter output = new StringWriter();
            private readonly Queue<DialogResult> answers = new Queue<DialogResult>();
            private readonly List<string> dialogs = new List<string>();
            private readonly Host host = new Host();
            private Timer timer;

            public string Output => output.ToString();
            public string[] Dialogs => dialogs.ToArray();
            public string SupportPath
            {
                get => ((dynamic)Autodesk.AutoCAD.ApplicationServices.Application.Preferences).Files.SupportPath;
                set => ((dynamic)Autodesk.AutoCAD.ApplicationServices.Application.Preferences).Files.SupportPath = value;
            }

            public void Answer(DialogResult[] results) { foreach (var r in results) answers.Enqueue(r); }
            public object Get(string name) => CoreApp.GetSystemVariable(name);
            public void Set(string name, object value) => CoreApp.SetSystemVariable(name, value);

            public void Start(string plugin, string menuName)
            {
                // Host results and plug-in output written to this domain's Console go into output
                // instead of the test runner.
                Console.SetOut(output);
                CoreApp.SetSystemVariable("MENUNAME", menuName);
                // A Windows Forms timer ticks through the thread's message loop, so it keeps
                // firing while a modal licence dialog runs its own loop.
                timer = new Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    // Forms are matched only by class name and visibility; any other form is left
                    // open.
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "LicenseWarningF" && f.Visible);
                    if (form == null) return;
                    dialogs.Add(string.Join("|", form.Controls.Cast<Control>().Select(c => c.Text)));
                    // Setting DialogResult closes a modal form; once the queue is empty OK is
                    // used, so an unanswered dialog cannot block a test.
                    form.DialogResult = answers.Count > 0 ? answers.Dequeue() : DialogResult.OK;
                };
                timer.Start();
                // The timer starts first because plug-in initialization may show a modal dialog
                // that nothing else would close.
                host.Start(new[] { plugin });
            }

            /// <summary>
            /// Execute's result is dropped, so lines sent after QUIT still reach the host.
            /// </summary>
            public void Run(string line) => host.Execute(line);
        }
    }
}
