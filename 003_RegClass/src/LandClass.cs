/*
 * Connects AutoCAD document and application events to a licence flow built on Reprise RLM, and
 * loads or unloads partial customization menus to match the licence state. Initialize subscribes
 * the handlers and runs CheckLicense. CheckLicense finds a single *.lic file beside the assembly
 * and has getLicenseStat initialise RLM and try products through checkoutStat, showing a warning
 * dialog loop when that fails. A successful checkout stores the handle in the static license field
 * and starts a one-minute timer whose sendHeartbeat watches licence health. Lock-mode and command
 * events then drive LoadLand4, menu loading, and edits to the support path and TRUSTEDPATHS, while
 * quit, Terminate and failure paths check the licence back in. All state is held in static fields
 * shared by every document and handler.
 */
namespace RegClass
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Timers;
    using System.Windows.Forms;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.AutoCAD.DatabaseServices;
    using Document = Autodesk.AutoCAD.ApplicationServices.Document;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Customization;
    using Microsoft.Win32;
    using Reprise;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Runtime;

/// <summary>
/// Implements IExtensionApplication, so AutoCAD calls Initialize when it loads the assembly and
/// Terminate when it unloads it. The instance methods hand work to the static licence methods, and
/// the two sides communicate only through the static fields below.
/// </summary>
public class LandClass : IExtensionApplication
    {
        // Reprise.RLM parameters and variables
        private static nint license;
        /// <summary>
        /// Holds the rlm_stat result of the last rlm_init in getLicenseStat. checkoutStat reads it
        /// to decide whether to start the heartbeat or check the licence in, so an init must run
        /// before any checkout. The initial value -1 is not 0, so nothing counts as initialised
        /// before the first init.
        /// </summary>
        private static int status = -1;
        /// <summary>
        /// Set to false after a menu command ends with the land4 menu loaded, after CUILOAD or
        /// MENUUNLOAD ends without it during startup, or when RemoveLand4OldVersion finds the
        /// current install. While it is true, Doc_CommandEnded skips the unload cleanup and
        /// UnloadLand4Menu does not queue the FILEDIA and CMDECHO restore.
        /// </summary>
        private static bool isStartUp = true;
        /// <summary>
        /// Result of the last CheckLicense call made from Initialize or DocumentCreated. LoadLand4
        /// loads the DLL and menus only when it is true. VetoCommandIfInList also sets it to true
        /// when #STA_CADSTASCROLL is seen.
        /// </summary>
        private static bool isLicenseOk = false;
        /// <summary>
        /// Set by LoadMyCui once it has queued the cuiload, and by LoadLand4Menu when a land4
        /// partial is already present. LoadLand4 skips LoadLand4Menu while it is true.
        /// DocumentCreated clears it when it finds the menu missing.
        /// </summary>
        private static bool isLand4Loaded = false;
        /// <summary>
        /// Names of documents opened while RLMLicense.GetLicenseData() returned 0. SetLicenseData
        /// adds them, DocumentToBeDestroyed and Doc_CommandEnded remove them, and Doc_CommandEnded
        /// lists whatever remains in an alert once the data value is 1.
        /// </summary>
        public static List<string> FilesToReload = new List<string>();
        // Land4LT427 parameters and variables
        public static bool LicenseOk = false;
        /// <summary>
        /// Set when a CADSTAINIT command is cancelled. The next idle #CADSTADOCINIT lock change in
        /// VetoCommandIfInList clears it and sends the cancel characters, and DocumentToBeDestroyed
        /// resets it.
        /// </summary>
        public static bool IsLand4Cancelled = false;
        /// <summary>
        /// Directory of the executing assembly. It is the folder searched for *.lic files, the base
        /// of the four land4*.cuix paths, and the entry added to and removed from the support path
        /// and TRUSTEDPATHS.
        /// </summary>
        public static string currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Set to true by every #CADSTADOCINIT lock change in ProtectedAutoWrite mode and to false
        /// after UnLoadCadstaMenu runs. The idle branch of VetoCommandIfInList checks it before
        /// hiding the toolbars.
        /// </summary>
        public static bool CadstaLoaded = true;
        /// <summary>
        /// Major AutoCAD release parsed from ACADVER in LoadLand4. A value of 24 or more enables
        /// licensing and menus, and anything lower forces the licence off. It starts at 1, so
        /// DocumentCreated and Doc_CommandEnded treat the release as too old until LoadLand4 has
        /// parsed ACADVER.
        /// </summary>
        public static int QuadatorVersion = 1;
        /// <summary>
        /// Gate for LoadLand4. VetoCommandIfInList sets it on #CADSTADOCINIT lock changes and
        /// clears it as soon as LoadLand4 returns. LoadLand4 also sets it after calling
        /// LoadLand4Menu.
        /// </summary>
        public static bool CanStartLand4Loading = false;
        /// <summary>
        /// Becomes true the first time #STA_CADSTASCROLL appears in a lock change. While it is
        /// false, DocumentCreated checks any held licence back in instead of checking the licence
        /// and loading the menu.
        /// </summary>
        public static bool lsTool;
        /// <summary>
        /// Set before the existence check, so the ImportLISPKoter.dll netload is queued at most
        /// once per session, including when the file is missing.
        /// </summary>
        public static bool DllLoaded = false;
        /// <summary>
        /// Customer name read from the licence file by GetCompanyName. It appears in the
        /// verification messages, the demo dialog text and LICDATA, and UNLOADLIC clears it.
        /// </summary>
        public static string company = "";
        /// <summary>
        /// Heartbeat timer with a 60 000 ms interval. checkoutStat enables it and attaches
        /// sendHeartbeat after a successful checkout, and each checkin path disables it and
        /// detaches the handler. No SynchronizingObject is set, so Elapsed is raised on a
        /// thread-pool thread, not on the AutoCAD main thread.
        /// </summary>
        public static System.Timers.Timer timer = new System.Timers.Timer(60 * 1000);


        /// <summary>
        /// Runs once when AutoCAD loads the assembly. The four handlers are attached first.
        /// CheckLicense then runs and may show modal dialogs; it sets LicenseOk, the RLMLicense
        /// validity and possibly the license handle. With FILEDIA at 0, the cuiload and netload
        /// strings queued later take file names on the command line instead of opening dialogs.
        /// </summary>
        public void Initialize()
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated += new DocumentCollectionEventHandler(DocumentManager_DocumentCreated);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed += DocumentManager_DocumentToBeDestroyed;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.BeginQuit += Application_BeginQuit;
            // DocumentLockModeChanged is raised as commands lock and unlock the document.
            // VetoCommandIfInList reads the command names from these events to decide when to
            // initialise, so licence and menu loading depend on this subscription.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentLockModeChanged += new DocumentLockModeChangedEventHandler(VetoCommandIfInList);
            // The result is kept in isLicenseOk, apart from the LicenseOk flag that CheckLicense
            // sets itself. LoadLand4 tests both.
            isLicenseOk = CheckLicense();
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CMDECHO", 0);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("FILEDIA", 0); // Get Land4LT files without dialog
        }


        /// <summary>
        /// Runs from VetoCommandIfInList when #CADSTADOCINIT ends with no command in progress.
        /// ACADVER is parsed first. With release 24 or later and a licence, the LISP DLL netload is
        /// queued, older installs are removed, the menu is loaded, and a Menu.txt beside the
        /// assembly makes menus reload before it is deleted. Without a licence an already loaded
        /// land4 menu is unloaded, and below release 24 the licence is marked invalid.
        /// </summary>
        private void LoadLand4()
        {
            // Initialize Land4LT when a document is loaded
            try
            {
                if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.CurrentDocument != null)
                {
                    // FILEDIA goes back to 1 here after Initialize set it to 0. The netload string
                    // below switches it off and on again around its own command.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("FILEDIA", 1);
                    // Do it for every opened document in this session
                    RunItForEveryDocument();

                    // Must use AutoCAD 2022 und later
                    object val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADVER");
                    if (val != null)
                    {
                        // Only the first two characters are parsed. For example, "24.1s (LMS
                        // Tech)" gives 24. If parsing fails, QuadatorVersion becomes 0.
                        string ACADVERStr = val.ToString().Substring(0, 2);
                        if (ACADVERStr != "")
                        {
                            // QuadatorVersion is static, so the value parsed here also decides the
                            // release checks in DocumentCreated and Doc_CommandEnded, which use
                            // the same threshold of 24.
                            int.TryParse(ACADVERStr, out QuadatorVersion);
                            // Example: an ACADVER beginning with 24 passes this test, while one
                            // beginning with 23 goes to the else branch, which clears LicenseOk
                            // and the RLMLicense validity.
                            if (QuadatorVersion >= 24)
                            {
                                // Must have license
                                if (isLicenseOk)
                                {
                                    // Resolves to the same folder as currentPath; it is computed
                                    // again locally for the two file names below.
                                    string dirName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                                    // --------------------------- Start ImportLISPKoter ------------------
                                    // Import LISP
                                    if (LicenseOk&& (!DllLoaded))
                                    {
                                        // Backslashes become forward slashes because the path is
                                        // embedded in an AutoLISP string, where a backslash starts
                                        // an escape sequence.
                                        string LandDll = Path.Combine(dirName, "ImportLISPKoter.dll").Replace('\\', '/');
                                        DllLoaded = true;
                                        if (File.Exists(LandDll))
                                        {
                                            // The LISP string switches FILEDIA off only for the
                                            // netload and sets it to 1 afterwards. Each (princ)
                                            // keeps the return value of the previous expression
                                            // off the command line, and the trailing space submits
                                            // the queued input.
                                            string commando = "(setvar \"FILEDIA\" 0)(princ)(command \"_netload\" \"" + LandDll + "\")(princ)(setvar \"FILEDIA\" 1)(princ) ";
                                            // SendStringToExecute only queues the string. The
                                            // netload runs after the current handler returns, so
                                            // code later in this method cannot rely on the DLL
                                            // already being loaded.
                                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.CurrentDocument.SendStringToExecute(commando, false, false, false);
                                        }
                                    }
                                    //  --------------------------- End ImportLispKoter
                                    // Unload and delete Land4 old version, load menu and delete 'Menu.txt' file for unloading Land4
                                    RemoveLand4OldVersion();
                                    // isLand4Loaded stays true after LoadLand4Menu has queued or
                                    // found a partial, so later LoadLand4 runs in the same session
                                    // do not load the menu again unless DocumentCreated has
                                    // cleared the flag.
                                    if (LicenseOk && !isLand4Loaded)
                                    {
                                        LoadLand4Menu();
                                        CanStartLand4Loading = true;
                                    }
                                    // Only the presence of Menu.txt matters; its content is never
                                    // read.
                                    string menuFilePath = Path.Combine(dirName, "Menu.txt");
                                    if (File.Exists(menuFilePath))
                                    {
                                        if (IsLand4MenuLoaded())
                                        {
                                            // ReloadAllMenus rebuilds menus from the loaded
                                            // customization files, and MENUBAR 1 displays the menu
                                            // bar.
                                            Autodesk.AutoCAD.ApplicationServices.Application.ReloadAllMenus();
                                            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("MENUBAR", 1);
                                        }
                                        // The marker is deleted whether or not a land4 partial was
                                        // loaded, so the reload happens at most once per marker
                                        // file.
                                        File.Delete(menuFilePath);
                                        Log("Land4 unloaded and deleted 'Menu.txt' file", true);
                                    }
                                }
                                else
                                {
                                    // No valid license. Remove menu and unload Land4
                                    if (IsLand4MenuLoaded()) UnloadLand4Menu();         
                                }
                            }
                            else
                            {
                                // Below release 24 the licence is forced off in both LicenseOk and
                                // RLMLicense, whatever CheckLicense returned in Initialize.
                                LicenseOk = false;
                                RLMLicense.SetLicenseValid(0);
                        }
                            // MENUBAR is set to 1 for any non-empty ACADVER prefix, whatever the
                            // release and licence outcome.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("MENUBAR", 1);
                        }
                    }            
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // Only AutoCAD runtime exceptions are logged here. Other exception types pass up
                // to VetoCommandIfInList, which also catches only that type.
                Log("Error in Initialize: " + ex.Message, true);
            }
        } // LoadLand4()

        /// <summary>
        /// Attached to each document by RunItForEveryDocument. When the command in progress
        /// contains CADSTAINIT, it records the cancel and queues a save. If the document name
        /// equals its database file name it queues QSAVE; otherwise it queues SAVEAS to
        /// Database.Filename. VetoCommandIfInList later sends the cancel characters when it sees
        /// IsLand4Cancelled set.
        /// </summary>
        private void Doc_CommandCancelled(Object sender, CommandEventArgs e)
        {
            // Save the document when CADSTA initialization is cancelled

            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            if (acDoc != null && acDoc.CommandInProgress.Contains("CADSTAINIT"))
            {
                IsLand4Cancelled = true;
                string docName = acDoc.Name;
                string filePath = acDoc.Database.Filename;
                // If the two names differ, the else branch saves to Database.Filename, not to the
                // document name.
                if (docName == filePath)
                {
                    string commando = "(command \"_qsave\")(princ) ";
                    acDoc.SendStringToExecute(commando, false, false, false);
                }
                else
                {
                    // SaveAS and close command. No message because of SaveAs in progress
                    // Get CMDECHO value
                    string BackSlash = "\\";
                    string ForwardSl = "/";
                    // The current CMDECHO is captured so the LISP string can put it back after
                    // SAVEAS. For example, a value of 1 yields (setvar "CMDECHO" 1) at the end of
                    // the string.
                    object cmdEcho = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDECHO");
                    string curDocPath = acDoc.Database.Filename.Replace(BackSlash, ForwardSl);
                    // CMDECHO must be 0 before command because of it generates 'cannot be done at this time' message.
                    string sde = "(setvar \"CMDECHO\" 0)(command \"_.SAVEAS\" \"\" \"" + curDocPath + "\")(setvar \"CMDECHO\" " + cmdEcho.ToString() + ")(princ) ";
                    // The empty argument accepts the default at the first SAVEAS prompt, and the
                    // forward-slash path answers the file name prompt.
                    acDoc.SendStringToExecute(sde, false, false, false);
                }
            }
        }

        /// <summary>
        /// Checks the licence in when AutoCAD begins to quit. Only a handle whose rlm_license_stat
        /// is 0 is checked in; otherwise the handle and timer stay as they are. The sequence here
        /// (checkin, log, stop and detach the timer, zero the handle) recurs in every checkin path,
        /// and other code tests for a zero handle to know that nothing is checked out.
        /// </summary>
        private void Application_BeginQuit(object sender, BeginQuitEventArgs e)
        {
            //  Checkin license
            if (license != 0)
            {
                if (Reprise.RLM.rlm_license_stat(license) == 0)
                {
                    Reprise.RLM.rlm_checkin(license);
                    Log(string.Format("AutoCADLT is quited:  License: " + license.ToString() + " is checked in."), true);
                    if (timer != null)
                    {
                        timer.Enabled = false;
                        // The cast builds a delegate equal to the one checkoutStat attached,
                        // because delegates for the same static method compare equal, so this
                        // removes that subscription.
                        timer.Elapsed -= (ElapsedEventHandler)sendHeartbeat;
                    }
                    license = 0;
                }
            }
        } //Application_BeginQuit


        /// <summary>
        /// Works on MdiActiveDocument, not on e.Document. It detaches the two per-document command
        /// handlers, clears IsLand4Cancelled and drops that document's name from FilesToReload.
        /// </summary>
        private void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            // Document is destroyed
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                // Removal with a new delegate instance works because delegates for the same method
                // and target compare equal.
                doc.CommandWillStart -= new CommandEventHandler(Doc_CommandWillStart);
                doc.CommandCancelled -= new CommandEventHandler(Doc_CommandCancelled);
                IsLand4Cancelled = false;
                // Remove from reload list
                if (FilesToReload != null && FilesToReload.Contains(doc.Name))
                {
                    FilesToReload.Remove(doc.Name);
                }
            }

        }

        /// <summary>
        /// Runs for each new or opened drawing. It adds the assembly folder to the support path and
        /// TRUSTEDPATHS and attaches the per-document command handlers. With release 24 or later
        /// and a held handle, it writes the licence value into the drawing through SetLicenseData.
        /// If lsTool is false, a held licence is checked in. Otherwise a missing handle leads to a
        /// new CheckLicense, and the menu is loaded if it is absent. Both catch blocks log the
        /// error and repeat the checkin when lsTool is false.
        /// </summary>
        private void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            // Start Land4LT when a document is open
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != null)
            {
                try
                {
                    // Must to do
                    AddSupportPath();
                    SetSystemVariable();
                    // Do it for every opened document in this session
                    RunItForEveryDocument();

                    // QuadatorVersion is still 1 until LoadLand4 has parsed ACADVER, so a drawing
                    // created before that takes the else branch and clears the licence state.
                    if (QuadatorVersion >= 24)
                    {
                        if (license != 0)
                        {
                            // With justOpen true, SetLicenseData adds this document's name to
                            // FilesToReload when the stored licence value is 0.
                            SetLicenseData(true);
                        }
                        else
                        {
                            LicenseOk = false;
                            RLMLicense.SetLicenseValid(0);
                        }
                    }
                    else
                    {
                        LicenseOk = false;
                        RLMLicense.SetLicenseValid(0);
                    }

                    // This branch releases the licence seat as soon as a drawing opens without
                    // #STA_CADSTASCROLL having been seen. It checks in only when rlm_license_stat
                    // reports 0.
                    if (!lsTool)
                    {
                        //  Checkin license if user don't use LSTool
                        if (license != 0)
                        {
                            if (Reprise.RLM.rlm_license_stat(license) == 0)
                            {
                                Reprise.RLM.rlm_checkin(license);
                                Log(string.Format("License: " + license.ToString() + " is checked in. LSTool doesn't run."), true);
                                if (timer != null)
                                {
                                    timer.Enabled = false;
                                    timer.Elapsed -= (ElapsedEventHandler)sendHeartbeat;
                                }
                                license = 0;
                            }
                        }
                        // FILEDIA returns to 1 only on this branch; the lsTool branch leaves it
                        // unchanged.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("FILEDIA", 1);
                    }
                    else
                    {
                        // A new CheckLicense runs only when no handle is held. With a handle,
                        // isLicenseOk keeps its previous value.
                        if (license == 0) isLicenseOk = CheckLicense();
                        if (isLicenseOk && !IsLand4MenuLoaded())
                        {
                            // The flag is cleared to match the missing menu. LoadLand4Menu sets it
                            // again after queuing a cuiload or finding a partial.
                            isLand4Loaded = false;
                            LoadLand4Menu();
                        }
                    }
                }
                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    Log("QUADATOR. DocumentManager_DocumentCreated: " + ex.Message, true);

                    // Each catch block repeats the checkin of the normal path, so an exception
                    // inside the try still returns a held licence when lsTool is false.
                    if (!lsTool && license != 0 && Reprise.RLM.rlm_license_stat(license) == 0)
                    {
                        Reprise.RLM.rlm_checkin(license);
                        Log(string.Format("License: " + license.ToString() + " is checked in. LSTool doesn't run."), true);
                        if (timer != null)
                        {
                            timer.Enabled = false;
                            timer.Elapsed -= (ElapsedEventHandler)sendHeartbeat;
                        }
                        license = 0;
                    }
                }
                catch (System.Exception ex)
                {
                    Log("Windows. DocumentManager_DocumentCreated: " + ex.Message, true);

                    if (!lsTool && license != 0 && Reprise.RLM.rlm_license_stat(license) == 0)
                    {
                        Reprise.RLM.rlm_checkin(license);
                        Log(string.Format("License: " + license.ToString() + " is checked in. LSTool doesn't run."), true);
                        if (timer != null)
                        {
                            timer.Enabled = false;
                            timer.Elapsed -= (ElapsedEventHandler)sendHeartbeat;
                        }
                        license = 0;
                    }
                }

            }
        } //DocumentManager_DocumentCreated


        /// <summary>
        /// Adds the command-start and command-cancel handlers to the active document. LoadLand4 and
        /// DocumentCreated call it, and DocumentToBeDestroyed removes both handlers.
        /// </summary>
        private void RunItForEveryDocument()
        {
            // When not running "Setup", we need to load Cui and AddSupport Path for every document

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                doc.CommandWillStart += new CommandEventHandler(Doc_CommandWillStart);
                doc.CommandCancelled += new CommandEventHandler(Doc_CommandCancelled);
            }
        }

        /// <summary>
        /// Vetoes no command. It watches global command names on lock-mode changes.
        /// #STA_CADSTASCROLL sets lsTool and isLicenseOk. #CADSTADOCINIT in ProtectedAutoWrite mode
        /// sets the load flags, and when no command is in progress it hides the cadsta toolbars,
        /// runs LoadLand4 and cancels a pending save. Any menu or CUI load or unload command hides
        /// the cadsta toolbars again.
        /// </summary>
        private void VetoCommandIfInList(object sender, DocumentLockModeChangedEventArgs e)
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            try
            {
                if (acDoc != null && acDoc.Editor != null)
                {
                    // string.Compare with ignoreCase true returns 0 on a match. Both the event's
                    // command name and the document's command in progress are tested.
                    if (string.Compare(e.GlobalCommandName, "#STA_CADSTASCROLL", true) == 0 || string.Compare(e.Document.CommandInProgress, "#STA_CADSTASCROLL", true) == 0)
                    {
                        lsTool = true;
                        isLicenseOk = true;
                        Log("#STA_CADSTASCROLL.. ", true);
                    }
                    // This check fires on any #CADSTADOCINIT lock change in ProtectedAutoWrite
                    // mode, even while a command is still in progress, and it only sets flags.
                    if (string.Compare(e.GlobalCommandName, "#CADSTADOCINIT", true) == 0 && e.CurrentMode == DocumentLockMode.ProtectedAutoWrite)
                    {
                        CadstaLoaded = true;
                        CanStartLand4Loading = true; // Initialize Land4LT after CADSTA is initialized
                        Log("CADSTA is loaded.. ", true);
                    }

                    // The block below needs the same command and mode plus an empty
                    // CommandInProgress, so LoadLand4 runs from here only when no other command is
                    // active in the document.
                    if (string.Compare(e.GlobalCommandName, "#CADSTADOCINIT", true) == 0 && e.Document.CommandInProgress == "" && e.CurrentMode == DocumentLockMode.ProtectedAutoWrite)
                    {
                        Log("CadstaLoaded && CanStartLand4Loading " + e.GlobalCommandName, true);
                        // The check above has just set CadstaLoaded to true for the same event, so
                        // UnLoadCadstaMenu runs on every idle #CADSTADOCINIT.
                        if (CadstaLoaded)
                        {
                            CanStartLand4Loading = true; // Initialize Land4LT after CADSTA is initialized
                            // Unload CADSTA menu because is unwanted with Land4LT, and CADSTA don't load again
                            UnLoadCadstaMenu();
                            CadstaLoaded = false;
                            Log("Unloaded CADSTA.. ", true);
                        }
                        // CanStartLand4Loading was also set by the first check for this event, so
                        // LoadLand4 runs each time this block is reached. The flag is cleared once
                        // LoadLand4 returns.
                        if (CanStartLand4Loading)
                        {
                            Log("Land load start.. ", true);
                            LoadLand4();
                            CanStartLand4Loading = false;
                        }

                        if (IsLand4Cancelled)
                        {
                            // The flag is cleared before sending, so the cancel characters go out
                            // once per cancelled CADSTAINIT.
                            IsLand4Cancelled = false;
                            acDoc.SendStringToExecute("\x03\x03", false, false, false);  //  Cancel qSave and SalveAs commands
                        }
                    }
                    // These five names carry the leading # used in lock-mode events.
                    // Doc_CommandEnded also calls UnLoadCadstaMenu when the same commands finish.
                    if (string.Compare(e.GlobalCommandName, "#MENUUNLOAD", true) == 0 || string.Compare(e.GlobalCommandName, "#CUIUNLOAD", true) == 0 || string.Compare(e.GlobalCommandName, "#MENULOAD", true) == 0 || string.Compare(e.GlobalCommandName, "#CUILOAD", true) == 0 || string.Compare(e.GlobalCommandName, "#CUI", true) == 0)
                    {
                        UnLoadCadstaMenu();
                    }
                }

            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log("AutoCAD error, VetoCommandIfInList(): " + ex.Message, true);
            }

        }

        // IExtensionApplication Members

        public void Terminate()
        {

            // This function removes the event handlers from the AutoCAD session and checks in the license

            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated -= DocumentManager_DocumentCreated;
            // Only the three document-manager subscriptions are removed here.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed -= DocumentManager_DocumentToBeDestroyed;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentLockModeChanged -= VetoCommandIfInList; // Remove event listener

            //  Checkin license
            if (license != 0)
            {
                // As in Application_BeginQuit, a handle is checked in only when rlm_license_stat
                // reports 0. If BeginQuit has already checked it in, license is 0 and this block
                // is skipped.
                if (Reprise.RLM.rlm_license_stat(license) == 0)
                {
                    Reprise.RLM.rlm_checkin(license);
                    Log(string.Format("Program terminate:  License: " + license.ToString() + " is checked in."), true);
                    if (timer != null)
                    {
                        timer.Enabled = false;
                        timer.Elapsed -= (ElapsedEventHandler)sendHeartbeat;
                    }
                    license = 0;
                }
            }
        }

        /// <summary>
        /// For the five menu and CUI commands, attaches Doc_CommandEnded to the end, fail and
        /// cancel events of the active document, so the menu state is re-evaluated however the
        /// command finishes. Other commands are ignored. RemoveEventHandlers detaches all three
        /// subscriptions at the end of Doc_CommandEnded.
        /// </summary>
        private void Doc_CommandWillStart(Object sender, CommandEventArgs e)
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            try
            {
                switch (e.GlobalCommandName)
                {
                    case "MENULOAD":
                    case "CUILOAD":
                    case "CUI":
                    case "MENUUNLOAD":
                    case "CUIUNLOAD":
                        acDoc.CommandEnded += new CommandEventHandler(Doc_CommandEnded);
                        acDoc.CommandFailed += new CommandEventHandler(Doc_CommandEnded);
                        acDoc.CommandCancelled += new CommandEventHandler(Doc_CommandEnded);
                        break;
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log("Error in Doc_CommandWillStart: " + ex.Message, true);
            }

        } // Doc_CommandWillStart


        /// <summary>
        /// Runs when a menu or CUI command ends, fails or is cancelled. If a land4 partial is
        /// loaded, it unloads it on releases below 24; otherwise it ensures the search paths and a
        /// licence, then lists other documents that must be reopened. If no land4 partial is loaded
        /// and startup is over, it removes the paths, checks the licence in and resets the licence
        /// state. Each path through the switch ends by hiding the cadsta toolbars and detaching the
        /// three handlers.
        /// </summary>
        private void Doc_CommandEnded(Object sender, CommandEventArgs e)
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            try
            {
                switch (e.GlobalCommandName)
                {
                    case "MENULOAD":
                    case "CUILOAD":
                    case "CUI":
                    case "MENUUNLOAD":
                    case "CUIUNLOAD":
                        if (IsLand4MenuLoaded())
                        {
                            if (QuadatorVersion < 24)
                            {
                                LicenseOk = false;
                                RLMLicense.SetLicenseValid(0);
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("This version of Land4LT Software can be loaded into AutoCAD 2022 or higher.");
                                UnloadLand4Menu();          // Remove Land4LT menu
                            }
                            else
                            {
                                AddSupportPath();
                                SetSystemVariable();
                                // A held handle counts as a valid licence without asking RLM
                                // again. Only without one does CheckLicense run, and it may show
                                // dialogs.
                                if (license == 0)
                                {
                                    if (!CheckLicense())
                                    {
                                        // No license. Unload Land4 menu
                                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("'Land4LT' application can't be loaded due to a problem with a license file.");
                                        LicenseOk = false;
                                        RLMLicense.SetLicenseValid(0);
                                        UnloadLand4Menu();
                                    }
                                }
                                else
                                {
                                    LicenseOk = true;
                                    RLMLicense.SetLicenseValid(1);
                                    // Blocks the AutoCAD thread for two seconds before FILEDIA is
                                    // set to 1.
                                    System.Threading.Thread.Sleep(2000);
                                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("FILEDIA", 1);
                                }

                                // Show the open documents that must be reloaded to run Land4LT commands
                                if (RLMLicense.GetLicenseData() == 1 && FilesToReload != null && FilesToReload.Count > 0)
                                {
                                    string strReload = "";
                                    // The active document's name is removed from FilesToReload
                                    // itself, not only left out of the message.
                                    if (FilesToReload.Contains(acDoc.Name)) FilesToReload.Remove(acDoc.Name);  // Do not wont to know this active document
                                    foreach (string doc in FilesToReload)
                                    {
                                        // Example: FilesToReload holds A.dwg and B.dwg and A.dwg
                                        // is active. A.dwg is removed, strReload becomes a newline
                                        // followed by B.dwg, and the alert lists only B.dwg.
                                        strReload += "\n" + doc;
                                    }
                                    if (strReload != "") Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(string.Format("The following file(s) must be reloaded if you will run Land4LT commands:\n {0}", strReload));
                                }
                                // Once the menu is found loaded after a menu command, startup is
                                // over, and later unloads take the cleanup branch below.
                                if (isStartUp) isStartUp = false;
                            }
                        }
                        else if (isStartUp)
                        {
                            // Land4LT menu unload don't work at 'Setup' command 
                            if (e.GlobalCommandName.Equals("CUILOAD") || e.GlobalCommandName.Equals("MENUUNLOAD")) isStartUp = false;
                        }
                        else
                        {
                            // This is the unload path: a menu command finished, no land4 partial
                            // is loaded, and startup is over. On release 24 and later it removes
                            // the assembly folder from TRUSTEDPATHS and the support path before
                            // releasing the licence.
                            if (QuadatorVersion >= 24)
                            {
                                RemoveSystemVariable();
                                RemoveSupportPath();
                                //  Checkin license if license check is a error
                                if (license != 0)
                                {
                                    // The share flag is read before checkin and used only in the
                                    // log message.
                                    bool share = Reprise.RLM.rlm_license_share(license) != 0;
                                    if (Reprise.RLM.rlm_license_stat(license) == 0)
                                    {
                                        Reprise.RLM.rlm_checkin(license);
                                        Log(string.Format(e.GlobalCommandName + ": License nr. " + license.ToString() + " is checked in. Share: " + share), true);
                                        if (timer != null)
                                        {
                                            timer.Enabled = false;
                                            timer.Elapsed -= (ElapsedEventHandler)sendHeartbeat;
                                        }
                                        license = 0;
                                    }

                                }
                                // Reset Land4LT license state
                                LicenseOk = false;
                                // The licence state is reset even when no handle was held or
                                // rlm_license_stat was nonzero.
                                RLMLicense.SetLicenseValid(0);
                                System.Threading.Thread.Sleep(2000);
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("FILEDIA", 1);
                            }
                        }
                        // Runs for every outcome of the five commands, including the startup case.
                        UnLoadCadstaMenu();  // Remove CADSTA menu unwanted
                        // After detaching, the next menu command needs Doc_CommandWillStart to
                        // attach the handlers again, so each menu command is evaluated once.
                        RemoveEventHandlers(acDoc); // Remove events
                        break;
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log("Error in Doc_CommandEnded: " + ex.Message, true);
            }
        }


        /// <summary>
        /// Counterpart of Doc_CommandWillStart; it detaches the same three subscriptions of
        /// Doc_CommandEnded from the given document.
        /// </summary>
        private void RemoveEventHandlers(Document doc)
        {
            // Remove unwanted events

            doc.CommandEnded -= new CommandEventHandler(Doc_CommandEnded);
            doc.CommandFailed -= new CommandEventHandler(Doc_CommandEnded);
            doc.CommandCancelled -= new CommandEventHandler(Doc_CommandEnded);
        } //RemoveEventHandlers

        /// <summary>
        /// Writes the value of RLMLicense.GetLicenseData() into an Xrecord named RLM in the active
        /// drawing's named objects dictionary, creating the record or replacing its data. The
        /// buffer holds a group 0 START, a group 1000 with the value, and a group 0 END. Depending
        /// on the value and justOpen, it also adds the drawing to or removes it from FilesToReload.
        /// The document is locked because this runs from DocumentCreated, outside a command, and
        /// writing to the database needs a lock.
        /// </summary>
        private void SetLicenseData(bool justOpen)
        {
            // Write license data in CustomDictionary in current document
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (acDoc != null)
            {
                try
                {
                    using (acDoc.LockDocument())
                    {
                        using (Transaction trans = acDoc.Database.TransactionManager.StartTransaction())
                        {
                            // The main Object Dictionary in the Database
                            DBDictionary db_dict = (DBDictionary)trans.GetObject(acDoc.Database.NamedObjectsDictionaryId, OpenMode.ForWrite);

                            // Create a new Xrecord containing some arbitrary data
                            Xrecord dict_rec = new Xrecord();
                            ResultBuffer rb = new ResultBuffer();
                            rb.Add(new TypedValue(0, "START"));
                            rb.Add(new TypedValue(1000, RLMLicense.GetLicenseData()));
                            rb.Add(new TypedValue(0, "END"));
                            dict_rec.Data = rb;

                            // Set the Xrecord in the CustomDictionary under name "RLM"
                            if (dict_rec.Data != null)
                            {
                                // On the first write the new Xrecord is stored in the dictionary
                                // and registered with the transaction. Later writes open the
                                // existing record and only replace its data.
                                if (!(db_dict.Contains("RLM")))
                                {
                                    db_dict.SetAt("RLM", dict_rec);
                                    trans.AddNewlyCreatedDBObject(dict_rec, true);
                                }
                                else
                                {
                                    ObjectId id0 = db_dict.GetAt("RLM");
                                    Xrecord dictRec = (Xrecord)trans.GetObject(id0, OpenMode.ForWrite);
                                    dictRec.Data = rb;
                                }
                                // A value of 0 with justOpen true records the drawing as needing a
                                // reopen. A nonzero value with justOpen false alerts the user and
                                // removes the name.
                                if (RLMLicense.GetLicenseData() == 0)
                                {
                                    if (!FilesToReload.Contains(acDoc.Name) && justOpen)
                                    {
                                        FilesToReload.Add(acDoc.Name);  //  Save name of currently active document that need to reload Land4LT
                                    }
                                }
                                else
                                {
                                    if (FilesToReload.Contains(acDoc.Name) && !justOpen)
                                    {
                                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(string.Format("The file {0} need to be reloaded if you will run Land4LT commands.", acDoc.Name));
                                        FilesToReload.Remove(acDoc.Name);  //  Remove name of currently active document
                                    }
                                }
                            }
                            else
                            {
                                if (db_dict.Contains("RLM"))
                                {
                                    ObjectId id0 = db_dict.GetAt("RLM");
                                    Xrecord dictRec = (Xrecord)trans.GetObject(id0, OpenMode.ForWrite);
                                    dictRec.Data = new ResultBuffer();
                                }
                            }

                            rb.Dispose();
                            dict_rec.Dispose();
                            trans.Commit();
                        }
                    }
                }
                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    Log("AutoCAD error, SetLicenseData(): " + ex.Message, true);
                }
                catch (System.Exception ex)
                {
                    Log("System error, SetLicenseData(): " + ex.Message, true);
                }

            }
        } // SetLicenseData

        /// <summary>
        /// Appends currentPath to the Support File Search Path through the ActiveX Preferences
        /// object, which is reached with dynamic because it is late-bound. The presence test is a
        /// substring match on the whole path string.
        /// </summary>
        private void AddSupportPath()
        {
            try
            {
                // AutoCAD Preference object
                dynamic oPreferences = Autodesk.AutoCAD.ApplicationServices.Application.Preferences;

                // Current AutoCAD "Support File Search Path"
                string supPath = oPreferences.Files.SupportPath;


                // Insert into supPath string  without save in registry
                string[] paths = supPath.Split(';');
                if (!supPath.Contains(currentPath))
                {
                    // Example: C:\A;C:\B with currentPath C:\P becomes C:\A;C:\B;C:\P.
                    supPath = supPath + ";" + currentPath;

                    // Set the Support path if different
                    oPreferences.Files.SupportPath = supPath;
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log(string.Format("Error in AddSupportPath(): " + ex.Message), true);
            }
        }


        /// <summary>
        /// Inverse of AddSupportPath, called from Doc_CommandEnded once no land4 partial is loaded.
        /// RemovePathEntry removes the entry together with one separating semicolon.
        /// </summary>
        private void RemoveSupportPath()
        {
            // Remove the exe directory from the AutoCAD file search path,
            // which is stored in "Options" and you can see it when( _FileSearch) in autocad dialog
            try
            {
                // AutoCAD Preference object
                dynamic oPreferences = Autodesk.AutoCAD.ApplicationServices.Application.Preferences;

                // Current AutoCAD "Support File Search Path"
                string supPath = oPreferences.Files.SupportPath;

                // Remove from supPath string without save in registry
                string[] paths = supPath.Split(';');
                if (supPath.Contains(currentPath))
                {
                    // The path is removed together with its leading semicolon. For example,
                    // "a;b;C:\X" becomes "a;b". As the first entry it goes with the semicolon after
                    // it, so "C:\X;a" becomes "a".
                    supPath = RemovePathEntry(supPath, currentPath);

                    // Set the Support path if different
                    oPreferences.Files.SupportPath = supPath;
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log(string.Format("Error in RemoveSupportPath(): " + ex.Message), true);
            }
        }
        /// <summary>
        /// Removes entry from a ";"-separated path with its leading semicolon or, as the first
        /// entry, with the semicolon after it.
        /// </summary>
        private static string RemovePathEntry(string supPath, string entry)
        {
            // First looks for the entry preceded by a semicolon; removing entry.Length + 1
            // characters from there drops both. Example: a;C:\X;b with entry C:\X finds ;C:\X at
            // index 1 and removes 5 characters, giving a;b.
            int idx = supPath.IndexOf(";" + entry);
            if (idx >= 0) return supPath.Remove(idx, entry.Length + 1);
            // Without a leading semicolon, the entry is removed from its first occurrence together
            // with one following character when one exists. Math.Min keeps the count inside the
            // string, so an entry that is the whole path leaves an empty string. Callers must
            // already know the entry occurs, since IndexOf returns -1 otherwise.
            idx = supPath.IndexOf(entry);
            return supPath.Remove(idx, Math.Min(entry.Length + 1, supPath.Length - idx));
        }
        /// <summary>
        /// Finds and removes a support-path entry from another install, and returns the entry with
        /// the casing found in the path so that RemoveLand4OldSystemVariable can remove the same
        /// text from TRUSTEDPATHS. Each entry that contains the current value, ignoring case,
        /// replaces it in turn. The entry is not removed when it equals currentPath, ignoring case.
        /// </summary>
        private string RemoveLand4OldSupportPath(string oldPath)
        {
            // Remove the others exe directory from the AutoCAD file search path,
            // which is stored in "Options" and you can see it when( _FileSearch) in autocad dialog
            try
            {
                // AutoCAD Preference object
                dynamic oPreferences = Autodesk.AutoCAD.ApplicationServices.Application.Preferences;

                // Current AutoCAD "Support File Search Path"
                string supPath = oPreferences.Files.SupportPath;

                // Remove from supPath string without save in registry
                string[] paths = supPath.Split(';');
                // Example: with empty input and the path C:\A;D:\Old\Land4LT427, the loop sets
                // oldPath to D:\Old\Land4LT427. That entry is removed, leaving C:\A, and its text
                // is returned.
                if (oldPath == "") oldPath = "land4lt427";
                foreach (string path in paths)  // Find the oldPath with right casing
                {
                    if (path.ToLower().Contains(oldPath.ToLower()))
                    {
                        oldPath = path;
                    }
                }
                if (supPath.Contains(oldPath) && !oldPath.ToUpper().Equals(currentPath.ToUpper()))
                {
                    supPath = RemovePathEntry(supPath, oldPath);

                    // Set the Support path if different
                    oPreferences.Files.SupportPath = supPath;
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log(string.Format("Error in RemoveLan4OldSupportPath(): " + ex.Message), true);
            }
            // When no entry matches, the input is returned unchanged, and for empty input the
            // fragment land4lt427 itself is returned. The caller passes either on to
            // RemoveLand4OldSystemVariable.
            return oldPath;  // New oldPath with right casing 
        }

        /// <summary>
        /// Appends currentPath to TRUSTEDPATHS when the current value does not already contain it.
        /// Example: C:\T with currentPath C:\P becomes C:\T;C:\P.
        /// </summary>
        private void SetSystemVariable()
        {

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                // If Land4 dir is not listed in TRUSTEDPATHS, add the Land4 folder so that the embedded netlisted activex
                // app wont ask for permission
                object val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("TRUSTEDPATHS");
                if (val != null)
                {
                    if (!val.ToString().Contains(currentPath))
                    {
                        string aVal = val.ToString() + ";" + currentPath;
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("TRUSTEDPATHS", aVal);
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log(string.Format("Error in SetSystemVariable(): " + ex.Message), true);
            }
        }

        /// <summary>
        /// Removes the first occurrence of currentPath from TRUSTEDPATHS, at the position IndexOf
        /// finds and for currentPath.Length characters.
        /// </summary>
        private void RemoveSystemVariable()
        {

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                object val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("TRUSTEDPATHS");
                if (val != null)
                {
                    if (val.ToString().Contains(currentPath))  //  Remove [;currentPath]
                    {
                        string aVal = val.ToString().Remove(val.ToString().IndexOf(currentPath), currentPath.Length);
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("TRUSTEDPATHS", aVal);
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log(string.Format("Error in RemoveSystemVariable(): " + ex.Message), true);
            }
        }
        /// <summary>
        /// Same removal as RemoveSystemVariable, applied to the text returned by
        /// RemoveLand4OldSupportPath. Contains and IndexOf are case-sensitive, so the caller passes
        /// the casing found in the support path.
        /// </summary>
        private void RemoveLand4OldSystemVariable(string oldVar)
        {
            //  Remove [;oldVar]
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                object val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("TRUSTEDPATHS");
                if (val != null)
                {
                    if (val.ToString().Contains(oldVar))
                    {
                        string aVal = val.ToString().Remove(val.ToString().IndexOf(oldVar), oldVar.Length);
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("TRUSTEDPATHS", aVal);
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log(string.Format("Error in RemoveLand4OldSystemVariable(): " + ex.Message), true);
            }
        }

        /// <summary>
        /// Takes the last two characters of the current culture name, upper-cased, as a region
        /// code. Example: da-DK gives DK and land4dk.mnu, and sv-SE gives SE and land4se.mnu. Codes
        /// not in the list use the default.
        /// </summary>
        private string GetMenuFileNameFromCulture()
        {
            string fileNameLand = "";
            try
            {
                // Decide witch menu to load based on Windows language code
                string cultureCountryCode = System.Globalization.CultureInfo.CurrentCulture.Name;
                switch (cultureCountryCode.Substring(cultureCountryCode.Length - 2, 2).ToUpper())
                {
                    case "DK":
                        fileNameLand = "land4dk.mnu"; // denmark
                        break;
                    case "UK":
                        fileNameLand = "land4uk.mnu"; // united kingdom
                        break;
                    case "SE":
                        fileNameLand = "land4se.mnu"; // sweden
                        break;
                    case "DE":
                        fileNameLand = "land4de.mnu"; // germany
                        break;
                    default:
                        fileNameLand = "land4dk.mnu"; // just end user load land4dk menu
                        break;
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log(string.Format("Error in GetMenuFileNameFromCulture: " + ex.Message), true);
            }
            return fileNameLand;
        }


        /// <summary>
        /// Adds the assembly folder to the search paths, then checks the main customization file
        /// for any of the four land4 partials at currentPath. If one is present it only marks
        /// isLand4Loaded. Otherwise it picks the menu file for the current culture and queues its
        /// cuiload through LoadMyCui, or shows an alert when the file is missing.
        /// </summary>
        private void LoadLand4Menu()
        {
            // Load Land4 menu and toolbar  
            string strCui = "";
            string cui4dk = currentPath + @"\land4dk.cuix";
            string cui4uk = currentPath + @"\land4uk.cuix";
            string cui4se = currentPath + @"\land4se.cuix";
            string cui4de = currentPath + @"\land4de.cuix";

            Editor oEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                // Add support path and setting system variables
                AddSupportPath();
                SetSystemVariable();

                // collection of partial cui files which are loaded in the application menu
                PartialCuiFileCollection partials;
                // The code treats MENUNAME as the main customization file without extension and
                // appends .cuix before opening it as a CustomizationSection.
                CustomizationSection cs = new CustomizationSection(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("MENUNAME")?.ToString() + ".cuix");
                partials = cs.PartialCuiFiles;
                if (partials.Contains(cui4dk.ToLower()) || partials.Contains(cui4uk.ToLower()) || partials.Contains(cui4se.ToLower()) || partials.Contains(cui4de.ToLower()))
                {
                    oEd.WriteMessage("\nLand4LT427 application is already loaded.");
                    Log("Land4LT application is already loaded.", true);
                    isLand4Loaded = true;
                }
                else
                {
                    // Select a menu file to load
                    strCui = GetMenuFileNameFromCulture();
                    // The existence check uses the backslash path, while the forward-slash copy
                    // goes into the cuiload command string.
                    string cuiFile = currentPath + @"\" + strCui;
                    string cui = cuiFile.Replace('\\', '/');
                    if (System.IO.File.Exists(cuiFile))
                    {
                        LoadMyCui(cui);
                    }
                    else
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(string.Format("Can't find '{0}' customization file.", cuiFile));
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log(string.Format("Error in LoadLand4Menu :" + ex.Message), true);
            }
        } // LoadLand4Menu()

        /// <summary>
        /// Queues four strings on the active document: switch FILEDIA and CMDECHO off, run CUILOAD
        /// with the file, then restore each variable to the value read before queuing. The strings
        /// run in order after the current handler returns. isLand4Loaded is set as soon as CUILOAD
        /// is queued, before it has run.
        /// </summary>
        private void LoadMyCui(string cuiFile)
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            try
            {
                // Hide console message
                object cmdEcho = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDECHO");
                object fileDia = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("FILEDIA");
                string commando = "(setvar \"FILEDIA\" 0)(princ)(setvar \"CMDECHO\" 0)(princ) ";
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.CurrentDocument.SendStringToExecute(commando, false, false, false);
                // Loading command
                acDoc.SendStringToExecute("_.cuiload \"" + cuiFile + "\" ", true, false, false);
                isLand4Loaded = true;
                // Restore settings
                acDoc.SendStringToExecute("(setvar \"FILEDIA\" " + fileDia.ToString() + ")(princ) ", false, false, false);
                acDoc.SendStringToExecute("(setvar \"CMDECHO\" " + cmdEcho.ToString() + ")(princ) ", false, false, false);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log(string.Format("Error in LoadMyCui: " + ex.Message), true);
            }
        } //loadMyCui(string cuiFile)

        /// <summary>
        /// Returns true when the main customization file lists any of the four land4 partials at
        /// currentPath, compared in lower case. AutoCAD errors are logged and the method returns
        /// false, which callers read as not loaded.
        /// </summary>
        private bool IsLand4MenuLoaded()
        {
            bool ret = false;
            string cui4dk = currentPath + @"\land4dk.cuix";
            string cui4uk = currentPath + @"\land4uk.cuix";
            string cui4se = currentPath + @"\land4se.cuix";
            string cui4de = currentPath + @"\land4de.cuix";

            try
            {
                PartialCuiFileCollection partials;
                CustomizationSection cs = new CustomizationSection(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("MENUNAME")?.ToString() + ".cuix");
                partials = cs.PartialCuiFiles;
                if (partials.Contains(cui4dk.ToLower()))
                {
                    ret = true;
                }
                if (partials.Contains(cui4uk.ToLower()))
                {
                    ret = true;
                }
                if (partials.Contains(cui4se.ToLower()))
                {
                    ret = true;
                }
                if (partials.Contains(cui4de.ToLower()))
                {
                    ret = true;
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log(string.Format("Error in IsLand4MenuLoaded(): " + ex.Message), true);
            }
            return ret;
        }

        /// <summary>
        /// Unloads the first land4 partial found in the main customization file. It queues
        /// MENUUNLOAD with the group name and also removes the partial from the section, saving the
        /// section when it changed. FILEDIA is switched off directly, and the queued restore runs
        /// only after startup, so during startup FILEDIA stays 0.
        /// </summary>
        private void UnloadLand4Menu()
        {
            // Unload Land4LT menu

            // Select a menu file to remove
            string cui4dk = currentPath + @"\land4dk.cuix";
            string cui4uk = currentPath + @"\land4uk.cuix";
            string cui4se = currentPath + @"\land4se.cuix";
            string cui4de = currentPath + @"\land4de.cuix";

            string menuCui = "";

            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            string docName = acDoc.Name;

            object cmdEcho = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDECHO");
            object fileDia = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("FILEDIA");

            try
            {
                // Hide console message only if modals dialogs are disabled
                // _. Check if the FILEDIA value is set to 1, and if so, set it to 0
                if ((short)fileDia == 1)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("FILEDIA", 0);
                }

                CustomizationSection cs = new CustomizationSection(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("MENUNAME")?.ToString() + ".cuix");
                PartialCuiFileCollection partials = cs.PartialCuiFiles;
                // The match is a substring test on the lower-cased partial path. Each branch
                // breaks right after RemovePartialMenu, so the loop never advances over the
                // changed collection.
                foreach (string part in cs.PartialCuiFiles)
                {
                    if (part.ToLower().Contains("land4dk"))
                    {
                        menuCui = "LAND4DK";
                        acDoc.SendStringToExecute("_.menuunload " + menuCui + " ", false, false, false);
                        cs.RemovePartialMenu(part, menuCui);
                        break;
                    }
                    else if (part.ToLower().Contains("land4uk"))
                    {
                        menuCui = "LAND4UK";
                        acDoc.SendStringToExecute("_.menuunload " + menuCui + " ", false, false, false);
                        cs.RemovePartialMenu(part, menuCui);
                        break;
                    }
                    else if (part.ToLower().Contains("land4se"))
                    {
                        menuCui = "LAND4SE";
                        acDoc.SendStringToExecute("_.menuunload " + menuCui + " ", false, false, false);
                        cs.RemovePartialMenu(part, menuCui);
                        break;
                    }
                    else if (part.ToLower().Contains("land4de"))
                    {
                        menuCui = "LAND4DE";
                        acDoc.SendStringToExecute("_.menuunload " + menuCui + " ", false, false, false);
                        cs.RemovePartialMenu(part, menuCui);
                        break;
                    }
                }
                // save the file after removing the menu
                if (cs.IsModified) cs.Save();
                // Restore settings. Return and Document modification prompt
                if (!isStartUp)
                {
                    // fileDia and cmdEcho were read before FILEDIA was changed, so these strings
                    // bring back the values that were in force on entry.
                    acDoc.SendStringToExecute("(setvar \"FILEDIA\" " + fileDia.ToString() + ")(princ) ", false, false, false);
                    acDoc.SendStringToExecute("(setvar \"CMDECHO\" " + cmdEcho.ToString() + ")(princ) ", false, false, false);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log(string.Format(" Error in UnloadLand4Menu() " + ex.Message), true);
            }
        }
        /// <summary>
        /// Does not unload the cadstaelements.cuix partial. It opens the partial as its own
        /// CustomizationSection, queues a TOOLBAR HIDE command for each of its toolbars, saves that
        /// file and clears CadstaLoaded. Both the collection test and the substring match need the
        /// name cadstaelements.cuix, and the null checks end the search without hiding anything.
        /// </summary>
        private void UnLoadCadstaMenu()
        {
            // Unload CADSTA menu
            // We dont want the user to have unsaved changes
            string menuCui = "cadstaelements.cuix";
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            try
            {
                CustomizationSection cs = new CustomizationSection(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("MENUNAME")?.ToString() + ".cuix");
                // Find loaded cadstaelements.cuix
                if (cs.PartialCuiFiles.Contains(menuCui.ToLower()))
                {
                    foreach (string part in cs.PartialCuiFiles)
                    {
                        if (part.ToLower().Contains(menuCui.ToLower()))
                        {
                            CustomizationSection cs1 = new CustomizationSection(part);
                            if (cs1 == null)
                            {
                                break;
                            }
                            else if (cs1.MenuGroup == null)
                            {
                                break;
                            }
                            else if (cs1.MenuGroup.Toolbars == null)
                            {
                                break;
                            }

                            foreach (Toolbar tool in cs1.MenuGroup.Toolbars)
                            {
                                // Backslashes and double quotes in the toolbar name are escaped so
                                // it stays one AutoLISP string. Example: the name a"b is written
                                // as a\"b, which AutoLISP reads back as a"b.
                                string toolName = tool.Name.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"");
                                string commando = "(command \"_toolbar\" \"" + toolName + "\" \"_hide\")(princ) ";
                                acDoc.SendStringToExecute(commando, false, false, false);
                            }
                            cs1.Save();
                            CadstaLoaded = false;
                            break;
                        }
                    }
                }  // Commands _.menuunload and _.menuload dont work here because of dialog"SAVE change?"
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log(string.Format("Error in UnloadCadstaMenu :" + ex.Message), true);
            }
        }

        /// <summary>
        /// Returns the folder of a land4 partial whose path contains LAND4LT427 in any case, or an
        /// empty string when none matches. The outer test asks the partial collection for bare file
        /// names such as land4dk.cuix.
        /// </summary>
        private string OldLand4PathLoaded()
        {
            string ret = "";
            string path = "";

            string cui4dk = "land4dk.cuix";
            string cui4uk = "land4uk.cuix";
            string cui4se = "land4se.cuix";
            string cui4de = "land4de.cuix";
            try
            {
                PartialCuiFileCollection partials;
                CustomizationSection cs = new CustomizationSection(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("MENUNAME")?.ToString() + ".cuix");
                partials = cs.PartialCuiFiles;
                if (partials.Contains(cui4dk.ToLower()) || partials.Contains(cui4uk.ToLower()) || partials.Contains(cui4se.ToLower()) || partials.Contains(cui4de.ToLower()))
                {
                    foreach (string cui in partials)
                    {
                        path = cui.ToString();
                        if (path.ToUpper().Contains("LAND4LT427"))
                        {
                            if (path.Equals(cui4dk) || path.Equals(cui4uk) || path.Equals(cui4se) || path.Equals(cui4de))
                            {
                                ret = currentPath;
                            }
                            else
                            {
                                // The path is cut at its last backslash. Example:
                                // D:\Old\Land4LT427\land4dk.cuix splits into four parts, and
                                // joining the first three with backslashes gives
                                // D:\Old\Land4LT427.
                                string[] paths = path.Split('\\');
                                for (int n = 0; n < paths.Length - 1; n++)
                                {
                                    ret += paths[n];
                                    if (n < paths.Length - 2) ret += "\\";
                                }
                            }
                        }
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log(string.Format("Error in IsLand4MenuLoaded(): " + ex.Message), true);
            }
            return ret;
        }

        /// <summary>
        /// Called by LoadLand4 before loading the menu. If a land4 partial from a LAND4LT427 folder
        /// other than currentPath is loaded, it unloads the menu and strips that folder from the
        /// support path and TRUSTEDPATHS. If the folder is currentPath, it only ends startup. When
        /// no such partial is found, it still removes a support-path entry containing land4lt427
        /// unless that entry is currentPath.
        /// </summary>
        public void RemoveLand4OldVersion()
        {
            string p = "";
            string newP = "";
            p = OldLand4PathLoaded();
            if (p != "")
            {
                // The comparison ignores case, so C:\Land4LT427 and c:\land4lt427 count as the
                // same install.
                if (!p.ToUpper().Equals(currentPath.ToUpper()))
                {
                    //  Remove old customizations if it is not the current Land4LT version
                    UnloadLand4Menu();
                    newP = RemoveLand4OldSupportPath(p);
                    if (newP != "") RemoveLand4OldSystemVariable(newP);
                }
                else isStartUp = false;
            }
            else
            {
                newP = RemoveLand4OldSupportPath("");
                if (newP != "") RemoveLand4OldSystemVariable(newP);
            }

        }

        /// <summary>
        /// Writes a timestamp, the message and a blank line to Land4LT427Log.txt in the local
        /// application data folder, or writes the message to the console when toFile is false.
        /// Every exception is swallowed, so logging cannot raise an error in the caller.
        /// </summary>
        public static void Log(string str, bool toFile)
        {
            try
            {
                if (toFile)
                {
                    string fname = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Land4LT427Log.txt";
                    System.IO.StreamWriter w;
                    if (!System.IO.File.Exists(fname))
                    {
                        w = new System.IO.StreamWriter(fname);
                    }
                    else
                    {
                        w = System.IO.File.AppendText(fname);
                    }
                    w.WriteLine(DateTime.Now);
                    w.WriteLine(str);
                    w.WriteLine();
                    w.Close();
                }
                else
                {
                    System.Console.WriteLine(str);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Registered as the AutoLISP function CheckLicense; the arguments are ignored. It does not
        /// call CheckLicense or contact RLM. It only maps RLMLicense.GetLicenseData() to a 32-bit
        /// LISP integer, and an exception gives -1.
        /// </summary>
        [LispFunction("CheckLicense")]
        public static TypedValue CheckLicenseForLisp(ResultBuffer rbArgs)
        {
            // Return -1 if this is an invalid license, return 2 if the license is valid

            int licenseStatus = 0;
            try
            {
                if (RLMLicense.GetLicenseData() == 1)
                {
                    licenseStatus = 2;
                }
                else
                {
                    licenseStatus = -1;
                }
                return new TypedValue((int)LispDataType.Int32, licenseStatus);
            }
            catch
            {
                return new TypedValue((int)LispDataType.Int32, -1);
            }
        }
        /// <summary>
        /// Looks for exactly one *.lic in currentPath, reads the customer name and asks
        /// getLicenseStat for a checkout. Any status other than 0 or -1000, or zero or several
        /// licence files, enters a dialog loop. Yes lets the user pick a file, which is copied in
        /// and tried; any other answer ends with false and, after status -999, deletes the last
        /// file tried. At the end LicenseOk and RLMLicense are set from the result, and a handle
        /// left by a failed attempt is checked in.
        /// </summary>
        public static bool CheckLicense()
        {   // License check works for dir with valid *.lic, in other dirs user must load *.lic
            bool ret = false;
            bool loop = true;

            DlgMode dlgMode = DlgMode.T1;
            // If no lookup runs, -999 stays as the status; getLicenseStat also returns -999 when
            // it tries no product.
            int stat = -999;  // Undefined status before checkout License
            string fileName = "";
            string msg = "";

            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            DirectoryInfo dir = new DirectoryInfo(currentPath);

            try
            {
                // Exactly one file is required for the automatic attempt. With none or several,
                // the method goes straight to the dialog loop with T1 or T9.
                if (dir.GetFiles("*.lic").Length == 1)
                {
                    fileName = dir.GetFiles("*.lic")[0].Name;
                    company = GetCompanyName(currentPath, fileName);

                    Log(string.Format("current path: " + currentPath + "; fileName: " + fileName + "; company: " + company), true);

                    // Api run
                    stat = getLicenseStat(currentPath, fileName);
                    if (stat == 0)
                    {
                        loop = false;
                        ret = true;
                        Log(string.Format("Valid Land4 license is found and verified. License issued to: " + company), true);
                        acDoc.Editor.WriteMessage(string.Format("Valid Land4 license is found and verified. License issued to: " + company));
                    }
                    else
                    {
                        // The status chooses the dialog variant for the loop: -999 uses T5, -22
                        // uses T3, and -43 and every other code use T2, while -1000 ends without a
                        // dialog.
                        switch (stat)
                        {
                            case -1000: //User selected to unload Land4LT from Autocad
                                Log(string.Format("User selected to unload Land4LT from Autocad"), true);
                                loop = false;
                                ret = false;
                                break;
                            case -999:  // The license file is invalid or has no licenses.
                                Log(string.Format("The license file is invalid or has no licenses."), true);
                                msg = "\nThe license file is invalid or has no licenses.";
                                loop = true;
                                ret = false;
                                dlgMode = DlgMode.T5;
                                break;
                            case -43:
                                Log(string.Format("Probably network error. Please check your internet connection and firewall settings."), true);
                                msg = "\nProbably network error. Please check your internet connection and firewall settings.";
                                loop = true;
                                ret = false;
                                dlgMode = DlgMode.T2;
                                break;
                            case -22:
                                Log(string.Format("Error: " + stat.ToString() + ". All Land4LT licenses in the license file are in use."), true);
                                msg = "\nAll Land4LT licenses in the license file are in use.";
                                loop = true;
                                ret = false;
                                dlgMode = DlgMode.T3;
                                break;
                            default:
                                msg = "\nLicencing error.Code Nr.: " + stat.ToString() + " Please contact support@cadtools-vendor.example for support.";
                                Log(string.Format("Error: " + stat.ToString()), true);
                                loop = true;
                                ret = false;
                                dlgMode = DlgMode.T2;
                                break;
                        } // switch (stat)
                    }

                }
                else
                {
                    if (dir.GetFiles("*.lic").Length == 0)
                    {
                        msg = string.Format("\nNo valid Land4LT license file found.");
                        dlgMode = DlgMode.T1;
                    }
                    else
                    {
                        msg = string.Format("\nMore than one Land4LT license file found in directory.");
                        dlgMode = DlgMode.T9;
                    }
                    loop = true;
                    ret = false;
                }

                while (loop)
                {
                    // Yes starts a file selection. Any other result ends the loop with false.
                    if (new LicenseWarningF(msg, dlgMode).ShowDialog() == DialogResult.Yes)
                    {
                        // User selects a new license file
                        fileName = LoadLicenseFile(currentPath);
                        // An empty name means the file dialog was not confirmed or the copy
                        // failed, and the loop ends with false.
                        if (fileName != "")
                        {
                            company = "";
                            company = GetCompanyName(currentPath, fileName);
                            stat = getLicenseStat(currentPath, fileName);
                            if (stat == 0)
                            {
                                loop = false;
                                ret = true;
                                Log(string.Format("Valid Land4 license is found and verified. License issued to: " + company), true);
                                acDoc.Editor.WriteMessage(string.Format("Valid Land4 license is found and verified. License issued to: " + company));
                            }
                            else
                            {
                                switch (stat)
                                {
                                    case -1000: //User selected to unload Land4LT from Autocad
                                        Log(string.Format("User selected to unload Land4LT from Autocad"), true);
                                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Land4LT wil be unloaded from Autocad");
                                        loop = false;
                                        ret = false;
                                        break;
                                    case -999:  // The license file is invalid or has no licenses.
                                        Log("The license file is invalid or has no licenses.", true);
                                        msg = "\nThe license file is invalid or has no licenses.";
                                        loop = true;
                                        ret = false;
                                        dlgMode = DlgMode.T5;
                                        break;
                                    case -43:
                                        Log(string.Format("Probably network error. Please check your internet connection and firewall settings."), true);
                                        msg = "\nProbably network error. Please check your internet connection and firewall settings.";
                                        loop = true;
                                        ret = false;
                                        dlgMode = DlgMode.T2;
                                        break;
                                    case -22:
                                        Log(string.Format("Error: " + stat.ToString() + ". All Land4LT licenses in the license file are in use."), true);
                                        msg = "\nAll Land4LT licenses in the license file are in use.";
                                        loop = true;
                                        ret = false;
                                        dlgMode = DlgMode.T3;
                                        break;
                                    default:
                                        msg = "\nLicencing error. Code Nr.: " + stat.ToString() + " Please contact support@cadtools-vendor.example for support.";
                                        Log(string.Format("Error: " + stat.ToString()), true);
                                        loop = true;
                                        ret = false;
                                        dlgMode = DlgMode.T2;
                                        break;
                                } // switch (stat)
                            }
                        }
                        else
                        {
                            loop = false;
                            ret = false;
                        }
                    }
                    else
                    {
                        loop = false;
                        ret = false;
                        // Delete the invalid license file
                        if (dlgMode == DlgMode.T5 && fileName != "")
                        {
                            // fileName is the last file tried, either the single one found or the
                            // last one picked, so that file is deleted when the last status was
                            // -999.
                            string licFilePath = Path.Combine(currentPath, fileName);
                            File.Delete(licFilePath);
                            Log(string.Format("License file " + licFilePath + " was deleted."), true);
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Every exception, including ones thrown inside the dialogs, ends up here, and ret
                // keeps the value it had when the exception occurred.
                Log(string.Format("Error: Could not read file from disk. Original error: " + ex.Message), true);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Error: Could not read license file from disk. Setup of Land4LT can't continue.");
            }

            LicenseOk = ret;
            if (LicenseOk)
            {
                RLMLicense.SetLicenseValid(1);
            }
            else
            {
                RLMLicense.SetLicenseValid(0);
                // A handle left by the last checkout attempt is checked in when that attempt did
                // not return 0.
                if (license != 0 && stat != 0)
                {
                    Reprise.RLM.rlm_checkin(license);
                    Log(string.Format("License: " + license.ToString() + " is checked in. License status isn't 0"), true);
                    if (timer != null)
                    {
                        timer.Enabled = false;
                        timer.Elapsed -= (ElapsedEventHandler)sendHeartbeat;
                    }
                    license = 0;
                }
            }

            return ret;
        } //CheckLicense

        /// <summary>
        /// Shows an Open dialog filtered to *.lic and returns the bare name of the chosen file. A
        /// file outside dirName is first copied there, overwriting a file of the same name. Returns
        /// an empty string when the dialog is not confirmed or the copy throws; the copy failure
        /// also shows an alert naming the folder.
        /// </summary>
        private static string LoadLicenseFile(string dirName)
        {
            // Let the user select a license file and copy it to the application directory
            string fileName = "";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = dirName;
            openFileDialog.Filter = "license files (*.lic)|*.lic";
            openFileDialog.FilterIndex = 2;
            openFileDialog.Title = "Select a license file";
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    if (openFileDialog.FileName != null)
                    {
                        string selectedFile = openFileDialog.FileName;
                        // The directory test is an exact string comparison. Copying the file into
                        // dirName lets CheckLicense find it there by name.
                        if (Path.GetDirectoryName(selectedFile) != dirName)
                        {
                            fileName = Path.GetFileName(selectedFile);
                            string destFile = Path.Combine(dirName, fileName);
                            File.Copy(selectedFile, destFile, true);
                        }
                        else
                        {
                            fileName = Path.GetFileName(selectedFile);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Log(string.Format("Error: Could not read file from disk. Original error: " + ex.Message), true);
                    fileName = "";
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(string.Format("Error: Could not read a license file. Setup of Land4 can't continue.\nCheck that you have 'Administrator' rights to save a file in directory '{0}'.", currentPath));
                }
            }
            return fileName;
        } // LoadLicenseFile

        /// <summary>
        /// Initialises RLM with the licence file. When rlm_stat is 0, it collects the products,
        /// drops the excluded and duplicate ones, orders them, and tries checkoutStat on each in
        /// turn. Only -22 moves on to the next product; any other result, including 0, stops the
        /// loop. It returns -999 when init fails, no product is left to try, or an exception occurs
        /// before a checkout.
        /// </summary>
        private static int getLicenseStat(string dirName, string fileName)
        {
            // Initialize RLM with the license file and checkout the first available product
            int stat = -999;
            try
            {
                IntPtr handle = Reprise.RLM.rlm_init(Path.Combine(dirName, fileName), null, null);
                // The init status is stored in the static status field, which checkoutStat reads
                // to decide on the heartbeat.
                status = Reprise.RLM.rlm_stat(handle);
                if (status != 0)
                {
                    Log(string.Format("rlm_init returns " + status.ToString()), true);
                }
                else
                {
                    Log(string.Format("rlm_init successful"), true);
                    List<Product> products = new List<Product>();
                    List<Product> foundProducts = FindProducts(handle);
                    if (foundProducts != null && foundProducts.Count > 0)
                    {
                        foreach (Product product in foundProducts)
                        {
                            // Products whose name contains "GS" are skipped, and duplicates
                            // (same name and version) are dropped.
                            if (!product.ProductName.ToUpper().Contains("GS") && !products.Contains(product))
                            {
                                products.Add(product);
                            }
                        }
                    }
                    if (products != null && products.Count > 0)
                    {
                        // Demo and student licenses are tried last
                        List<Product> demoProducts = products.Where(p => p.ProductName.ToUpper().Contains("L4AD-DEMO")).ToList();
                        if (demoProducts != null && demoProducts.Count > 0)
                        {
                            products.RemoveAll(p => p.ProductName.ToUpper().Contains("DEMO"));
                        }
                        List<Product> studentProducts = products.Where(p => p.ProductName.ToUpper().Contains("L4AD-STUDENT")).ToList();
                        if (studentProducts != null && studentProducts.Count > 0)
                        {
                            products.RemoveAll(p => p.ProductName.ToUpper().Contains("STUDENT"));
                        }
                        // The remaining products are tried by ascending ExpirationDate.
                        List<Product> sortedProducts = products.OrderBy(p => p.ExpirationDate).ToList();
                        // Example: products X with the later expiry, Y with the earlier expiry,
                        // L4AD-DEMO and L4AD-STUDENT are tried in the order Y, X, L4AD-DEMO,
                        // L4AD-STUDENT.
                        if (demoProducts != null && demoProducts.Count > 0)
                        {
                            sortedProducts.AddRange(demoProducts);
                        }
                        if (studentProducts != null && studentProducts.Count > 0)
                        {
                            sortedProducts.AddRange(studentProducts);
                        }
                        for (int n = 0; n < sortedProducts.Count; n++)
                        {
                            // A count of 1 asks for one licence of the product. The full file path
                            // is passed so checkoutStat can move the file aside if the user
                            // replaces it.
                            stat = checkoutStat(handle, sortedProducts[n].ProductName, sortedProducts[n].Version, 1, Path.Combine(dirName, fileName));
                            if (stat != -22) break;  // Try next product only if all licenses are in use
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log(string.Format("Error: getLicenseStat(): " + ex.Message), true);
            }
            return stat;
        } // getLicenseStat

        /// <summary>
        /// Runs on each timer tick while a handle is held. A health value of 0 does nothing. For
        /// -15 it unloads the first land4 partial, saves the customization file and alerts the
        /// user. Every nonzero value other than -25, including -15, then checks the licence in,
        /// stops the timer and marks the licence invalid, while -25 leaves everything running.
        /// </summary>
        private static void sendHeartbeat(object sender, ElapsedEventArgs e)
        {
            // Check the license health every timer interval
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            int health;
            string menuCui = "";
            if (license != 0)
            {
                health = Reprise.RLM.rlm_get_attr_health(license);
                if (health != 0)
                {
                    if (health == -15)
                    {
                        // License removed by the administrator. Unload Land4 menu
                        CustomizationSection cs = new CustomizationSection(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("MENUNAME")?.ToString() + ".cuix");
                        PartialCuiFileCollection partials = cs.PartialCuiFiles;
                        // CMDECHO and FILEDIA are set to 0 directly and are not restored in this
                        // method.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CMDECHO", 0);
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("FILEDIA", 0);
                        foreach (string part in cs.PartialCuiFiles)
                        {
                            if (part.ToLower().Contains("land4dk"))
                            {
                                menuCui = "LAND4DK";
                                acDoc.SendStringToExecute("_.menuunload " + menuCui + " ", false, false, false);
                                cs.RemovePartialMenu(part, menuCui);
                                break;
                            }
                            else if (part.ToLower().Contains("land4uk"))
                            {
                                menuCui = "LAND4UK";
                                acDoc.SendStringToExecute("_.menuunload " + menuCui + " ", false, false, false);
                                cs.RemovePartialMenu(part, menuCui);
                                break;
                            }
                            else if (part.ToLower().Contains("land4se"))
                            {
                                menuCui = "LAND4SE";
                                acDoc.SendStringToExecute("_.menuunload " + menuCui + " ", false, false, false);
                                cs.RemovePartialMenu(part, menuCui);
                                break;
                            }
                            else if (part.ToLower().Contains("land4de"))
                            {
                                menuCui = "LAND4DE";
                                acDoc.SendStringToExecute("_.menuunload " + menuCui + " ", false, false, false);
                                cs.RemovePartialMenu(part, menuCui);
                                break;
                            }
                        }
                        if (cs.IsModified) cs.Save();
                        Log(string.Format("license: " + license.ToString() + " removed by RLM server/administrator."), true);
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("A license administrator removed a license using the rlmremove command or the RLM web interface.\nLand4 will be unloaded from AutoCAD.");
                    }
                    if (health != -25)
                    {
                        Reprise.RLM.rlm_checkin(license);
                        Log(string.Format("License: " + license.ToString() + " is checked in. Heartbeat problem."), true);
                        if (timer != null)
                        {
                            timer.Enabled = false;
                            timer.Elapsed -= (ElapsedEventHandler)sendHeartbeat;
                        }
                        LicenseOk = false;
                        RLMLicense.SetLicenseValid(0);
                        license = 0;
                    }
                }
            }
        } // sendHeartbeat

        /// <summary>
        /// Checks out one product, stores the handle in the static license field and returns the
        /// product's rlm_license_stat. On success with init status 0, it starts the heartbeat and
        /// builds a message for demo licences, student licences, or commercial licences near
        /// expiry. When there is a message, the dialog lets the user either replace the licence
        /// file or cancel with -1000. Replacing moves the old file to the profile folder, checks
        /// the licence in and reruns CheckLicense after five seconds.
        /// </summary>
        private static int checkoutStat(IntPtr handle, string prod, string ver, int count, string currentLicenseFile)
        {
            // Checkout a license of the product and show license information to the user
            int ret = -999;
            string msg = "";
            string message = "";
            string licenseType = "";
            string oldFileName = "";
            DlgMode dlgMode = DlgMode.T1;
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            // The handle is stored before its status is known. After a failed checkout it stays
            // nonzero until CheckLicense checks it in at the end.
            license = Reprise.RLM.rlm_checkout(handle, prod, ver, count);
            int stat = Reprise.RLM.rlm_license_stat(license);
            bool share = Reprise.RLM.rlm_license_share(license) != 0;
            Log(string.Format("Checkout of product: {0}; License: {1}; Share: {2};", prod, license.ToString(), share.ToString()), true);
            if (stat != 0)
            {
                // A 512-byte buffer receives the RLM error text, which marshalToString converts
                // for the log.
                Log(string.Format("Error: " + stat.ToString() + " ; Checkout of product " + prod + " failed: " + Reprise.RLM.marshalToString(Reprise.RLM.rlm_errstring(license, handle, new byte[512]))), true);
                // status here is the rlm_init result saved by getLicenseStat, not the checkout
                // status.
                if (status != -25)
                {
                    Reprise.RLM.rlm_checkin(license);
                    Log(string.Format("License: " + license.ToString() + " is checked in. License status isn't 0 eller in queue."), true);
                    if (timer != null)
                    {
                        timer.Enabled = false;
                        timer.Elapsed -= (ElapsedEventHandler)sendHeartbeat;
                    }
                }
                ret = stat;
            }
            else
            {
                if (status == 0)
                {
                    timer.Enabled = true;
                    timer.Elapsed += (ElapsedEventHandler)sendHeartbeat;

                    // The licence type comes from the product name, so a name containing both DEMO
                    // and STUDENT counts as DEMO.
                    if (prod.ToUpper().Contains("DEMO"))
                    {
                        licenseType = "DEMO";
                    }
                    else if (prod.ToUpper().Contains("STUDENT"))
                    {
                        licenseType = "STUDENT";
                    }
                    else
                    {
                        licenseType = "Commercial";
                    }

                    switch (licenseType)
                    {
                        case "DEMO":
                            msg = "";
                            msg += "Valid Land4 demo license is found and verified. License issued to: " + company;
                            msg += "\nLicense expiration date: " + Reprise.RLM.marshalToString(Reprise.RLM.rlm_license_exp(license));
                            msg += "\nYour demo license will expire in " + Reprise.RLM.rlm_license_exp_days(license).ToString() + " days";
                            message += msg;
                            dlgMode = DlgMode.T7;
                            break;
                        case "STUDENT":
                            msg = "";
                            msg += "Valid Land4 student license is found and verified. Your license will expire in " + Reprise.RLM.rlm_license_exp_days(license).ToString() + " days\n";
                            msg += "\nLand4 Training License terms: \nNorthwind Survey ApS gives you a non-exclusive right to use this license in connection with training.";
                            msg += "\nThe license shall not be sold, leased or in any other way passed on to a third party.";
                            msg += "\nIn no event shall this license be used in a professional or commercial context.";
                            msg += "\nBreach hereof shall be considered a criminal act.";
                            message += msg;
                            dlgMode = DlgMode.T8;
                            break;
                        case "Commercial":
                            // Warn the user when the license is about to expire
                            if (!Reprise.RLM.marshalToString(Reprise.RLM.rlm_license_exp(license)).ToUpper().Contains("PERMANENT") && (Reprise.RLM.rlm_license_exp_days(license) == 30 || Reprise.RLM.rlm_license_exp_days(license) <= 7))
                            {
                                msg = "";
                                msg += "\nYour Land4 license is about to expire!";
                                msg += "\nLicense product: " + prod;
                                msg += "\nLicense expiration date: " + Reprise.RLM.marshalToString(Reprise.RLM.rlm_license_exp(license));
                                msg += "\nLicense will expire in " + Reprise.RLM.rlm_license_exp_days(license).ToString() + " days";
                                message += msg;
                                dlgMode = DlgMode.T4;
                            }
                            break;
                    }
                }
                else if (status != -25)
                {
                    Reprise.RLM.rlm_checkin(license);
                    Log(string.Format("License: " + license.ToString() + " is checked in. License status isn't 0 eller in queue."), true);
                    if (timer != null)
                    {
                        timer.Enabled = false;
                        timer.Elapsed -= (ElapsedEventHandler)sendHeartbeat;
                    }
                    license = 0;
                }
                ret = stat;
            }

            // A success without a warning leaves message empty, so no dialog is shown and the
            // status is returned directly.
            if (message != "")
            {
                DialogResult result = new LicenseWarningF(message, dlgMode).ShowDialog();
                if (result == DialogResult.Yes)
                {
                    // User selects a new license file
                    if (LoadLicenseFile(currentPath) != "")
                    {
                        // CheckLicense, run below, needs a single *.lic in currentPath. Moving the
                        // previous file to the user profile folder leaves the newly copied one
                        // there.
                        string userDir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                        if (File.Exists(currentLicenseFile))
                        {
                            // Move the previous license file to the user directory
                            oldFileName = Path.GetFileName(currentLicenseFile);
                            string movedFile = Path.Combine(userDir, oldFileName);
                            try
                            {
                                File.Move(currentLicenseFile, movedFile);
                            }
                            catch (System.Exception ex)
                            {
                                // Only an IOException whose message contains this text leads to
                                // deleting the old file. Any other move failure is ignored and the
                                // file stays in place.
                                if (ex.GetType() == typeof(IOException) && ex.Message.Contains("that file already exists"))
                                {
                                    Log(string.Format("License file " + oldFileName + " already exist in directory " + userDir), true);
                                    File.Delete(currentLicenseFile);
                                }
                            }
                        }
                        try
                        {
                            Reprise.RLM.rlm_checkin(license);
                            Log(string.Format("License: " + license.ToString() + " is checked in. Share: " + share.ToString()), true);
                            if (timer != null)
                            {
                                timer.Enabled = false;
                                timer.Elapsed -= (ElapsedEventHandler)sendHeartbeat;
                            }
                            license = 0;
                            Log(string.Format("Previous license file '" + oldFileName + "' is moved to user directory: " + userDir), true);
                            // The nested CheckLicense call runs inside the current chain
                            // (CheckLicense, then getLicenseStat, then checkoutStat). Its result
                            // overwrites LicenseOk, and a failure turns this call's return value
                            // into -999.
                            System.Threading.Thread.Sleep(5000);
                            LicenseOk = CheckLicense();
                            if (!LicenseOk) ret = -999;
                        }
                        catch (System.Exception ex)
                        {
                            Log(string.Format(ex.Message), true);
                        }
                    }
                    else
                    {
                        Log("Could not find license file. Setup of Land4LT continue with previous license file.", true);
                        acDoc.Editor.WriteMessage("A new license file isn't selected.\n\nSetup of Land4LT continue with previous license file.");
                    }
                }
                else if (result == DialogResult.Cancel)
                {
                    // User will run AutoCAD without Land4LT
                    Reprise.RLM.rlm_checkin(license);
                    Log(string.Format("User will run Autocad without license. License: " + license.ToString() + " is checked in. Share: " + share.ToString()), true);
                    if (timer != null)
                    {
                        timer.Enabled = false;
                        timer.Elapsed -= (ElapsedEventHandler)sendHeartbeat;
                    }
                    license = 0;
                    // CheckLicense treats -1000 as the user ending the attempt: it shows no
                    // further dialog and returns false.
                    ret = -1000;
                }
            }
            return ret;
        } // checkoutStat

        /// <summary>
        /// Walks the RLM product list for the handle with rlm_product_first and rlm_product_next,
        /// builds a Product from the name, version and expiration strings of each entry, then frees
        /// the list. A zero pointer is logged and shown in a message box, and the list comes back
        /// empty. The do-while reads the current entry before testing, so a non-zero list yields at
        /// least one Product.
        /// </summary>
        private static List<Product> FindProducts(IntPtr handle)
        {
            // Find all products in the license file
            List<Product> products = new List<Product>();
            try
            {
                IntPtr rlmProducts = Reprise.RLM.rlm_products(handle, null, null);
                if (rlmProducts == IntPtr.Zero)
                {
                    Log("Could not find rml_products for this license file. Check location of license file.", true);
                    MessageBox.Show("Error: Could not find rml_products for this license file. Setup of Land4LT can't continue.");
                }
                else
                {
                    Reprise.RLM.rlm_product_first(rlmProducts);
                    do
                    {
                        Product product = new Product(Reprise.RLM.marshalToString(Reprise.RLM.rlm_product_name(rlmProducts)), Reprise.RLM.marshalToString(Reprise.RLM.rlm_product_ver(rlmProducts)), Reprise.RLM.marshalToString(Reprise.RLM.rlm_product_exp(rlmProducts)));
                        products.Add(product);
                    } while (Reprise.RLM.rlm_product_next(rlmProducts) >= 0);
                    Reprise.RLM.rlm_products_free(rlmProducts);
                }
            }
            catch (System.Exception ex)
            {
                Log(ex.Message, true);
            }
            return products;
        } // FindProducts

        /// <summary>
        /// Reads the licence file line by line, splits each line on single spaces, and returns the
        /// word after the first CUSTOMER keyword, compared case-insensitively. Example: the line
        /// CUSTOMER Name1 extra gives Name1, and a multi-word name keeps only its first word.
        /// CUSTOMER as the last word of a line gives nothing, and the search goes on with the next
        /// line. An empty directory or file name, or a missing file, returns an empty string.
        /// </summary>
        private static string GetCompanyName(string dirName, string fileName)
        {
            // Read the customer name from the license file
            string customerName = "";
            string[] words = null;
            if (dirName != "" && fileName != "")
            {
                string licFilePath = Path.Combine(dirName, fileName);
                if (File.Exists(licFilePath))
                {
                    foreach (string line in File.ReadAllLines(licFilePath))
                    {
                        words = line.Split(' ');
                        for (int n = 0; n < words.Length; n++)
                        {
                            if (words[n].ToUpper() == "CUSTOMER")
                            {
                                if (n + 1 < words.Length)
                                {
                                    customerName = words[n + 1];
                                    break;
                                }
                                customerName = "";
                                break;
                            }
                        }
                        if (customerName != "") break;
                    }
                }
            }
            return customerName;
        } // GetCompanyName

        /// <summary>
        /// Command UNLOADLIC. With one *.lic in currentPath it deletes that file without asking;
        /// with several it asks which one to delete. Then, only if a land4 menu is loaded, it
        /// unloads the menu, shows an alert and clears the company name and licence flags.
        /// </summary>
        [CommandMethod("UNLOADLIC")]
        public void UnloadLic()
        {
            // Delete the license file and unload Land4
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            string fileName = "";
            string filePath = "";
            try
            {
                DirectoryInfo dir = new DirectoryInfo(currentPath);
                if (dir.GetFiles("*.lic").Length != 0)
                {
                    if (dir.GetFiles("*.lic").Length == 1)
                    {
                        fileName = dir.GetFiles("*.lic")[0].Name;
                        filePath = Path.Combine(currentPath, fileName);
                        File.Delete(filePath);
                        Log(string.Format("License file " + filePath + " was deleted."), true);
                    }
                    else
                    {
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.InitialDirectory = currentPath;
                        openFileDialog.Filter = "license files (*.lic)|*.lic";
                        openFileDialog.FilterIndex = 2;
                        openFileDialog.Title = "Select a license file to delete it and unload Land4.";
                        openFileDialog.RestoreDirectory = true;
                        if (openFileDialog.ShowDialog() == DialogResult.OK && openFileDialog.FileName != null)
                        {
                            filePath = openFileDialog.FileName;
                            if (filePath != "")
                            {
                                fileName = Path.GetFileName(filePath);
                                File.Delete(filePath);
                                Log(string.Format("License file " + filePath + " was deleted."), true);
                                company = "";
                            }
                        }
                    }
                    if (IsLand4MenuLoaded())
                    {
                        UnloadLand4Menu();
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(string.Format("License file '{0}' was deleted.", fileName));
                        company = "";
                        LicenseOk = false;
                        RLMLicense.SetLicenseValid(0);
                    }
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("No license files found in application directory.");
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Log("'UNDLOADLIC' error: " + ex.Message, true);
            }
        } // UnloadLic

        /// <summary>
        /// Command LICDATA. When LicenseOk is true and a handle is held, it shows the licence
        /// number, customer, expiration text and days left in the T10 dialog. Otherwise the same
        /// dialog shows a one-line message.
        /// </summary>
        [CommandMethod("LICDATA")]
        public void LicData()
        {
            // Show current license information
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            DlgMode dlgMode = DlgMode.T10;
            string msg = "";
            if (LicenseOk && license != 0)
            {
                string format = "Current license info:\nLicense nr.: {0},\nLicense issued to: {1},\nLicense expiration date: {2},\nLicense will expire in : {3}";
                msg = string.Format(format, license.ToString(), company, Reprise.RLM.marshalToString(Reprise.RLM.rlm_license_exp(license)), Reprise.RLM.rlm_license_exp_days(license));
            }
            else
            {
                msg = "There is no valid license.";
            }
            new LicenseWarningF(msg, dlgMode).ShowDialog();
        } // LicData
    }
}
