/*
 * Registers AutoCAD commands that show or hide the ribbon, the point cloud manager palette, the
 * quick view and show motion panels, the file tabs and the blocks palette. It also covers the
 * type-ahead search options dialog, download status, locating UI elements and block index tooling.
 * The quick view family shares one static field, so at most one of the drawing, layout or show
 * motion managers is current: opening one kind closes any other kind first, and each close command
 * acts only on its own kind. The point cloud palette is built once on first use, and it then hooks
 * document and system variable events. Those handlers hide it and later restore it when the last
 * drawing is closed, when clean screen toggles, and when documents switch. Prompt and message text
 * comes from a resource manager that is created on first access.
 */
using Autodesk.AutoCAD.AcInfoCenterConn;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.UserControls;
using Autodesk.AutoCAD.ViewModel.CommandLine;
using Autodesk.AutoCAD.ViewModel.DocumentSwitch;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.BlockStream;
using Autodesk.AutoCAD.Windows.BlockStream.Crawler;
using Autodesk.AutoCAD.Windows.BlockStream.DasService;
using Autodesk.AutoCAD.Windows.Help;
using Autodesk.AutoCAD.Windows.QuickView;
using Autodesk.Windows;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// All members are static, so the palette, control and manager fields below keep their values
    /// across command invocations and across documents.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Returns the control that PointCloudManager creates; it is null until that command has
        /// run at least once.
        /// </summary>
        internal static Autodesk.AutoCAD.UserControls.PointCloudManagerUserControl PointCloudManagetCtrl()
        {
            return mPointCloudMgrControl;
        }

        /// <summary>
        /// Set to true when the palette was hidden because the last document was being destroyed.
        /// ShowOrHideWhenNewTabPageEnabled shows the palette again and clears this flag when a
        /// document is activated.
        /// </summary>
        private static bool mRestorePCMPaletteSet;
        /// <summary>
        /// Assigned only inside PointCloudManager when it is null, so the first call builds the
        /// palette set and later calls reuse it.
        /// </summary>
        private static PaletteSet mPointCloudMgrPaletteSet;
        /// <summary>
        /// Holds the palette's visibility from just before CLEANSCREENSTATE became 1, so that it
        /// can be put back when clean screen ends.
        /// </summary>
        private static bool mPointerCloudPaletteState;
        /// <summary>
        /// Hosted inside mPointCloudMgrPaletteSet. The document deactivation handler calls it, and
        /// that handler is only subscribed after this control has been assigned.
        /// </summary>
        private static PointCloudManagerUserControl mPointCloudMgrControl;
        /// <summary>
        /// The quick view manager that is current, or null when none is. Each value comes from a
        /// GetInstance call, which is why the open commands compare it by reference to decide
        /// whether a different kind is active.
        /// </summary>
        private static QuickViewManager mQuickViewManager;

        /// <summary>
        /// Builds the ribbon palette set, makes it visible and then repositions the document switch
        /// control.
        /// </summary>
        [CommandMethod("Ribbon", "Ribbon", "Ribbon", CommandFlags.Modal, "Ribbon")]
        public static void Ribbon()
        {
            // The null check after this call covers the case where creating the palette set leaves
            // RibbonPaletteSet null.
            RibbonServices.CreateRibbonPaletteSet();
            if (RibbonServices.RibbonPaletteSet != null)
            {
                RibbonServices.RibbonPaletteSet.Visible = true;
            }
            // Runs after the visibility change so that the document switch control is placed
            // against the ribbon's new state. RibbonClose does the same after hiding.
            DocumentSwitchServices.PlaceDocumentSwitchControl();
        }

        /// <summary>
        /// Asks for a tab name, shows the ribbon and makes the matching tab active.
        /// </summary>
        [CommandMethod("Ribbon", "+Ribbon", "+Ribbon", CommandFlags.Modal, "Ribbon")]
        public static void PlusRibbon()
        {
            // To activate ribbon tab by name
            // Prompt user to input a sting
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // If the prompt is cancelled, the command returns before the ribbon is created or
            // shown.
            PromptResult pr = ed.GetString(PlusRibbonPrompt);
            if (pr.Status != PromptStatus.OK)
                return;

            // Take user input, create ribbon, show ribbon, and then try activate requested tab based on user input. 
            RibbonServices.CreateRibbonPaletteSet();
            if (RibbonServices.RibbonPaletteSet != null)
            {
                RibbonServices.RibbonPaletteSet.Visible = true;
            }
            DocumentSwitchServices.PlaceDocumentSwitchControl();
            // The lookup happens only after the ribbon is visible. If no tab matches, the ribbon
            // stays shown and the active tab is left unchanged.
            RibbonControl ribControl = RibbonServices.RibbonPaletteSet.RibbonControl;
            RibbonTab ribTab = ribControl.FindTab(pr.StringResult);
            if (ribTab == null)
            {
                // A leading newline keeps the message off the prompt line.
                ed.WriteMessage("\n" + Error_Specified_Tab_Cannot_Be_Found);
                return;
            }
            else
            {
                ribControl.ActiveTab = ribTab;
            }
        }

        /// <summary>
        /// Hides the ribbon without discarding it, so a later Ribbon command can show the same
        /// palette set again.
        /// </summary>
        [CommandMethod("Ribbon", "RibbonClose", "RibbonClose", CommandFlags.Modal, "Ribbon")]
        public static void RibbonClose()
        {
            if (RibbonServices.RibbonPaletteSet != null)
            {
                RibbonServices.RibbonPaletteSet.Visible = false;
                // The document switch control is repositioned only when a ribbon palette set
                // existed to be hidden.
                DocumentSwitchServices.PlaceDocumentSwitchControl();
            }            
        }

        /// <summary>
        /// Takes a UI element ID, then asks whether the ID names a macro or a context. The answer
        /// to that second question is passed to UIFinder.FindMe as a boolean, and the text it
        /// returns is printed.
        /// </summary>
        [CommandMethod("Ribbon", "+FindUI", "+FindUI", CommandFlags.Modal)]
        public static void FindUI()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // get uiElement controlID
            PromptResult pr = ed.GetString(FindUIPrompt);
            if (pr.Status != PromptStatus.OK)
                return;

            // for pickWhichUI
            PromptStringOptions pso = new PromptStringOptions(FindUIOptionPrompt);
            // Pressing Enter at the second prompt returns this default, so a bare Enter selects a
            // context search.
            pso.DefaultValue = ContextIDString;
            pso.UseDefaultValue = true;
            pso.AppendKeywordsToMessage = true;

            // The loop repeats the question until the answer matches one of the two localized
            // keywords. Cancelling at any point exits without running a search.
            bool findAContext = false;
            while (true)
            {
                // check user input whether it is macro or context
                PromptResult prType = ed.GetString(pso);
                if (prType.Status != PromptStatus.OK)
                    return;

                // The comparison is ordinal, so it is case-sensitive: an answer that differs from
                // the resource text only in letter case falls through to the error branch and the
                // question is asked again.
                if (string.Compare(prType.StringResult, MacroIDString, StringComparison.Ordinal) == 0)
                {
                    findAContext = false;
                    break;
                }
                else if (string.Compare(prType.StringResult, ContextIDString, StringComparison.Ordinal) == 0)
                {
                    findAContext = true;
                    break;
                }
                else
                {
                    // The rejected input is passed as a format argument to the localized error
                    // text, and then the loop prompts again.
                    ed.WriteMessage(FindUIerrorPrompt, prType.StringResult);
                }
            }

            // Find the UI Location
            string strBuf = UIFinder.FindMe(pr.StringResult, findAContext);
            // Print out message
            ed.WriteMessage(strBuf);
        }

        /// <summary>
        /// Switches to the start tab. Because the command carries the Session flag, it runs in the
        /// application context rather than inside one document.
        /// </summary>
        [CommandMethod("StartPage", "GoToStart", "GoToStart", Autodesk.AutoCAD.Runtime.CommandFlags.Session, "GoToStart")]
        public static void ActivateStartPage()
        {
            // If failed to switch to the start page, print the message.
            if (!NewTabPageUtil.SwitchToStartPage())
            {
                // This text comes from ResxResource, not from this class's ResourceManager, and it
                // is written only when the switch fails.
                string strBuf = ResxResource.GetString("StartTabNotAllowed");
                Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Doc.Editor.WriteMessage(strBuf);
            }
        }

        /// <summary>
        /// Opens the drawing quick view after closing any layout or show motion panel that is
        /// current, then records usage when CIP is operational.
        /// </summary>
        [CommandMethod("QuickView", "QVDrawing", "QVDrawing", Autodesk.AutoCAD.Runtime.CommandFlags.Session, "QVDrawing")]
        public static void QVDrawing()
        {
            // SDI mode is not allowed
            if ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("*SDI") == 1)
            {
                // In SDI mode the command only writes this message and returns, leaving
                // mQuickViewManager unchanged.
                string strBuf = ResxResource.GetString("QV_CommandSDINotAllowed");
                Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Doc.Editor.WriteMessage(strBuf);
                return;
            }

            // Example: after QVLayout, the field holds the layouts instance, which differs from
            // the documents instance. That panel is closed and the field is cleared, so the next
            // block fetches the documents instance.
            if ((mQuickViewManager != null) && (mQuickViewManager != DocumentsQuickViewManager.GetInstance()))
            {
                mQuickViewManager.CloseQVCtrl();
                mQuickViewManager = null;
            }

            // This is reached with null either after the swap above or when no quick view was
            // open.
            if (mQuickViewManager == null)
            {
                // new the instance
                mQuickViewManager = DocumentsQuickViewManager.GetInstance();
            }

            // Invoke the QuickView this is the first time
            if (mQuickViewManager.QVFrame == null)
            {
                // The control is invoked only while QVFrame is null, so repeating the command
                // while the frame already exists does not invoke it again.
                mQuickViewManager.InvokeQVCtrl();
            }

            //  CIP: Record the Drawing QuickView usage.
            if (CipUtils.Instance().IsOperational())
            {
                // The final argument records that the quick view was opened from the command line
                // rather than from another entry point.
                CipUtils.Instance().WaypointReachedWithStringAtt(CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_QUICKVIEW_DRAWING_OPENED"),
                                                                 CipUtils.Instance().getMacroString("ACCIP_STATE_QUICKVIEW_DRAWING_OPENED"),
                                                                 CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_QUICKVIEW_OPENED_MODE"),
                                                                 "MODE_CLI"); 
             
            }
        }

        /// <summary>
        /// The type test means this command leaves a layout quick view or show motion panel open.
        /// </summary>
        [CommandMethod("QuickView", "QVDrawingClose", "QVDrawingClose", Autodesk.AutoCAD.Runtime.CommandFlags.Session, "QVDrawingClose")]
        public static void QVDrawingClose()
        {  
            // close QVDrawing QuickView
            if ((mQuickViewManager != null) && 
                mQuickViewManager is DocumentsQuickViewManager)
            {
                // Clearing the field makes IsQuickViewManagerActive false and lets the next open
                // command fetch a fresh instance.
                mQuickViewManager.CloseQVCtrl();
                mQuickViewManager = null;
            }   
        }

        /// <summary>
        /// Follows the same swap, fetch and invoke sequence as QVDrawing, but without QVDrawing's
        /// SDI check.
        /// </summary>
        [CommandMethod("QuickView", "QVLayout", "QVLayout", Autodesk.AutoCAD.Runtime.CommandFlags.Session, "QVLayout")]
        public static void QVLayout()
        {
            // Any drawing quick view or show motion panel that is current is closed before the
            // layouts instance is taken.
            if ((mQuickViewManager != null) && (mQuickViewManager != LayoutsQuickViewManager.GetInstance()))
            {
                mQuickViewManager.CloseQVCtrl();
                mQuickViewManager = null;
            }

            if (mQuickViewManager == null)
            {
                // new the instance
                mQuickViewManager = LayoutsQuickViewManager.GetInstance();
            }

            // Invoke the QuickView this is the first time
            if (mQuickViewManager.QVFrame == null)
            {
                // The control is invoked only when no frame exists yet for this manager.
                mQuickViewManager.InvokeQVCtrl();
            }

            //  CIP: Record the Layout QuickView usage.
            if (CipUtils.Instance().IsOperational())
            {
                // This records the layout quick view under the same command-line mode attribute
                // value that QVDrawing uses.
                CipUtils.Instance().WaypointReachedWithStringAtt(CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_QUICKVIEW_LAYOUT_OPENED"),
                                                                 CipUtils.Instance().getMacroString("ACCIP_STATE_QUICKVIEW_LAYOUT_OPENED"),
                                                                 CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_QUICKVIEW_OPENED_MODE"),
                                                                 "MODE_CLI");             
            }
        }

        /// <summary>
        /// This closes only a layouts manager, and any other kind of panel is left open.
        /// </summary>
        [CommandMethod("QuickView", "QVLayoutClose", "QVLayoutClose", Autodesk.AutoCAD.Runtime.CommandFlags.Session, "QVLayoutClose")]
        public static void QVLayoutClose()
        {
            // close QVLayout QuickView
            if ((mQuickViewManager != null) &&
                mQuickViewManager is LayoutsQuickViewManager)
            {
                // The control is closed before the field is cleared, because after the null
                // assignment this method would have no reference to the manager.
                mQuickViewManager.CloseQVCtrl();
                mQuickViewManager = null;
            }   
        }

        /// <summary>
        /// Opens show motion using the same sequence as the quick view commands: close a different
        /// current manager, fetch the singleton, then invoke its control once.
        /// </summary>
        [CommandMethod("NAVSMOTION", "NAVSMOTION", "NAVSMOTION", Autodesk.AutoCAD.Runtime.CommandFlags.Session, "NAVSMOTION")]
        public static void NAVSMOTION()
        { 
            // A drawing or layout quick view that is current is closed here, because all three
            // kinds share mQuickViewManager.
            if ((mQuickViewManager != null) && (mQuickViewManager != ShowMotionManager.GetInstance()))
            {
                mQuickViewManager.CloseQVCtrl();
                mQuickViewManager = null;
            }

            if (mQuickViewManager == null)
            {
                // new the instance
                mQuickViewManager = ShowMotionManager.GetInstance();
            }

            // Invoke the QuickView this is the first time
            if (mQuickViewManager.QVFrame == null)
            {
                // The control is invoked only while QVFrame is null.
                mQuickViewManager.InvokeQVCtrl();
            }

            // CIP: Show motion usage at CLI authoring mode
            if (CipUtils.Instance().IsOperational())
            {
                // The mode attribute value here is "MODE_AUTHORING", unlike the quick view
                // commands, which pass "MODE_CLI".
                CipUtils.Instance().WaypointReachedWithStringAtt(CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_OPENED"),
                                                                 CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_OPENED"),
                                                                 CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_MODE"),
                                                                 "MODE_AUTHORING");                
            }
        }

        /// <summary>
        /// The command body lives in DoCloseNavMotion, which is public so that code outside the
        /// command system can close show motion the same way.
        /// </summary>
        [CommandMethod("NAVSMOTION", "NAVSMOTIONCLOSE", "NAVSMOTIONCLOSE", Autodesk.AutoCAD.Runtime.CommandFlags.Session, "NAVSMOTIONCLOSE")]
        public static void NAVSMOTIONCLOSE()
        {
            DoCloseNavMotion();            
        }

        /// <summary>
        /// Tests the download states in a fixed order, and only the first state that matches is
        /// handled. Downloading, downloaded and extracting all reopen the progress dialog; ready to
        /// install prints a completion message; an error runs the error callback; any other state
        /// reports that there is no download job.
        /// </summary>
        [CommandMethod("DOWNLOADMANAGER", "DOWNLOADMANAGER", "DOWNLOADMANAGER", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public static void DownloadManager()
        {
            // Handle mLib downloading cases
            if (MLibDownloadUtils.IsMLibDownloading() || MLibDownloadUtils.IsMLibDownloadComplete() || MLibDownloadUtils.IsMLibExtracting())
            {
                // We want to show up the dialog
                MLibDownloadStartBalloon.mDlg.Show();
            }
            else if (MLibDownloadUtils.IsMLibReadyToInstall())
            {
                // If it is already completed, we need write status to command line
                Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // When the download is ready to install, the status is reported on the command
                // line and no dialog is shown.
                Doc.Editor.WriteMessage(ResxResource.GetString("MLibDownload_COMMAND_COMPLETE"));
            }
            else if (MLibDownloadUtils.IsMLibError())
            {
                // The error callback is called directly with null sender and null arguments,
                // rather than being raised by an event.
                MLibDownloadHelper.MLibDownloadErrorCallback(null, null);
            }
            else
            {
                // If IsDownloading returns false which mean no download has ever started or is going on, 
                // we need write command status to command line
                Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // This is reached only when none of the four state checks above matched.
                Doc.Editor.WriteMessage(ResxResource.GetString("MLibDownload_COMMAND_NOJOB"));
            }
        }

        /// <summary>
        /// Closes show motion only when it is the current manager, and leaves a drawing or layout
        /// quick view untouched.
        /// </summary>
        public static void DoCloseNavMotion()
        {
            if ((mQuickViewManager != null) &&
                    mQuickViewManager is ShowMotionManager)
            {
                mQuickViewManager.CloseQVCtrl();
                mQuickViewManager = null;
            }
        }

        /// <summary>
        /// True while any of the three managers is current. It becomes false after any close
        /// command that matched the current manager's type.
        /// </summary>
        public static bool IsQuickViewManagerActive
        {
            get
            {
                return mQuickViewManager != null;
            }
        }

        /// <summary>
        /// Exposes the current manager itself, which may be null, to code in the same assembly.
        /// </summary>
        internal static QuickViewManager QuickViewManager
        {
            get
            {
                return mQuickViewManager;
            }
        }

        /*
            *  Attach/Show PointCloudManager Console
            */
        [CommandMethod("PointCloudManager", "PointCloudManager", "PointCloudManager", CommandFlags.Modal, "PointCloudManager")]
        public static void PointCloudManager()
        {
            // The first call builds the palette set, the control and the event hooks. Later calls
            // skip straight to making the palette visible.
            if (mPointCloudMgrPaletteSet == null)
            {
                // The GUID identifies this palette set, which AutoCAD uses to persist its docking
                // and size between sessions. The title passed here is replaced by a localized name
                // on the next line.
                mPointCloudMgrPaletteSet = new PaletteSet(
                    "PointCloudManagerPaletteTitle",
                    "PointCloudManager",
                    new Guid("FA3501E4-66C3-48E9-A4CE-4ABB2B818F3C"));

                mPointCloudMgrPaletteSet.Name = ResxResource.GetString("POINTCLOUD_PointCloudManagerPaletteTitle");
                // Hook visible state changed so that the PCMSTATE system variable can reflect the pcmPaletteSet state.
                mPointCloudMgrPaletteSet.PaletteSetDestroy += OnPointCloudManagerPaletteDestroy;
                // The StateChanged handler keeps the PCMSTATE system variable in step with show
                // and hide transitions.
                mPointCloudMgrPaletteSet.StateChanged += OnPointCloudManagerPaletteStateChanged;
                // Docking is limited to the left and right sides.
                mPointCloudMgrPaletteSet.DockEnabled = DockSides.Left | DockSides.Right;
                // The minimum size is given in device-independent units, so it scales with display
                // DPI.
                mPointCloudMgrPaletteSet.DeviceIndependentMinimumSize = new Size(280, 350);

                mPointCloudMgrControl = new PointCloudManagerUserControl();
                mPointCloudMgrPaletteSet.AddVisual("PointCloudManager", mPointCloudMgrControl);

                // These subscriptions sit inside the creation branch, so each handler is added
                // once, however many times the command runs. OnPointCloudManagerPaletteDestroy
                // removes them again.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed += (PointCloudManager_DocumentToBeDestroyed);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += (PointCloudManager_DocumentActivated);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDeactivated += (PointCloudManager_DocumentDeactivated);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += PointCloud_SystemVariableChanged;
            }

            // This runs on every call, so the command also reopens a palette that the user had
            // hidden.
            mPointCloudMgrPaletteSet.Visible = true;
        }

        /// <summary>
        /// Hides the palette but keeps the palette set, its control and its event hooks for the
        /// next PointCloudManager call.
        /// </summary>
        [CommandMethod("PointCloudManager", "PointCloudManagerClose", "PointCloudManagerClose", CommandFlags.Modal, "PointCloudManager")]
        public static void PointCloudManagerClose()
        {
            if (mPointCloudMgrPaletteSet != null)
            {
                mPointCloudMgrPaletteSet.Visible = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnPointCloudManagerPaletteStateChanged(System.Object sender, Autodesk.AutoCAD.Windows.PaletteSetStateEventArgs e)
        {
            // Only Hide and Show transitions write PCMSTATE; any other state change leaves the
            // variable as it is.
            if (e.NewState == StateEventIndex.Hide)
            {
                // The value is boxed as a short to match the integer type read back elsewhere in
                // this class.
                SystemObjects.Variables["PCMSTATE"].Value = (short)0;
            }
            else if (e.NewState == StateEventIndex.Show)
            {
                SystemObjects.Variables["PCMSTATE"].Value = (short)1;
            }
        }

        /// <summary>
        /// Removes the handlers that PointCloudManager added. Removing via new delegate instances
        /// works because delegates compare equal when they share the same target and method.
        /// </summary>
        private static void OnPointCloudManagerPaletteDestroy(System.Object sender, EventArgs e)
        {
            // The system variable handler is removed only while the palette field is non-null,
            // whereas the three document handlers are removed in every case.
            if (mPointCloudMgrPaletteSet != null)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application
                    .SystemVariableChanged -= new Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventHandler(PointCloud_SystemVariableChanged);
            }
            Autodesk.AutoCAD.ApplicationServices.Core.Application
                .DocumentManager.DocumentToBeDestroyed -= new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(PointCloudManager_DocumentToBeDestroyed);
            Autodesk.AutoCAD.ApplicationServices.Core.Application
                .DocumentManager.DocumentToBeDeactivated -= new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(PointCloudManager_DocumentDeactivated);
            Autodesk.AutoCAD.ApplicationServices.Core.Application
                .DocumentManager.DocumentActivated -= new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(PointCloudManager_DocumentActivated);
        }

        /// <summary>
        /// A count of 1 means the document being destroyed is the last one open. In MDI mode a
        /// visible palette is then hidden and flagged, so the next document activation can show it
        /// again.
        /// </summary>
        private static void PointCloudManager_DocumentToBeDestroyed(Object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count == 1)
            {
                // SDI is treated as on for any nonzero value; in SDI mode the palette is left as
                // it is.
                bool isSdi = ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("SDI") != 0);
                if ((mPointCloudMgrPaletteSet != null) && mPointCloudMgrPaletteSet.Visible && (!isSdi))
                {
                    mPointCloudMgrPaletteSet.Visible = false;
                    mRestorePCMPaletteSet = true;
                }
            }
        }

        /// <summary>
        /// The restore flag is passed by reference so that the shared helper can set or clear this
        /// class's field directly.
        /// </summary>
        private static void PointCloudManager_DocumentActivated(Object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            ShowOrHideWhenNewTabPageEnabled(mPointCloudMgrPaletteSet, ref mRestorePCMPaletteSet, e);
        }

        private static void PointCloudManager_DocumentDeactivated(Object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            // Saves the control's selected item state before another document becomes active.
            mPointCloudMgrControl.SaveSelectedItemsState();
        }

        /// <summary>
        /// Reacts only to CLEANSCREENSTATE changes whose Changed flag is set, and only after the
        /// palette exists.
        /// </summary>
        private static void PointCloud_SystemVariableChanged(Object sender, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
        {
            if ((mPointCloudMgrPaletteSet != null) && e.Changed && string.CompareOrdinal(e.Name, "CLEANSCREENSTATE") == 0)
            {
                if ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CLEANSCREENSTATE") == 1)
                {
                    // Example: the palette is visible and clean screen turns on, so true is saved
                    // and the palette is hidden. When clean screen turns off, Visible is set back
                    // to true. A palette that was hidden beforehand stays hidden.
                    mPointerCloudPaletteState = mPointCloudMgrPaletteSet.Visible;
                    mPointCloudMgrPaletteSet.Visible = false;
                }
                else
                {
                    mPointCloudMgrPaletteSet.Visible = mPointerCloudPaletteState;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CommandMethod("DocumentSwitching", "FileTab", "FileTab", CommandFlags.Modal)]
        public static void DisplayFileTab()
        {
            // The file tabs are refused in SDI mode, and "*SDI" is read as a short.
            bool isSDI = ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("*SDI") == 1);
            if (isSDI)
            {
                // This message uses this class's own ResourceManager rather than ResxResource.
                string strBuf = ResourceManager.GetString("FileTabNotAllowed");
                Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Doc.Editor.WriteMessage(strBuf);
            }

            // The !isSDI test is what keeps FILETABSTATE unchanged after the SDI message above,
            // because that branch does not return. The variable is written only when it is
            // currently 0.
            if ((!isSDI) && (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("FILETABSTATE") == 0)
            {
                SystemObjects.Variables["FILETABSTATE"].Value = (short)1;
            }
        }

        /// <summary>
        /// Sets FILETABSTATE back to 0, but only when it is currently 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CommandMethod("DocumentSwitching", "FileTabClose", "FileTabClose", CommandFlags.Modal)]
        public static void CloseFileTab()
        {
            if ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("FILETABSTATE") == 1)
            {
                SystemObjects.Variables["FILETABSTATE"].Value = (short)0;
            }
        }

        /*
         * 
         * Launch a dialog to set the options of Type-Ahead search
         * 
         */
        [CommandMethod("InputSearchOptions", "InputSearchOptions", "InputSearchOptions", CommandFlags.Transparent, "InputSearchOptions")]
        public static void InputSearchOptions()
        {
            // Copies the current command line settings into the dialog and shows it modally. A
            // null or false dialog result counts as cancel, and cancel leaves the settings
            // untouched; on OK the values are copied back and saved.
            SearchOptionsDialog dlg = new SearchOptionsDialog();

            //intial setting values
            dlg.Options.AutoComplete = CommandLineSettings.Instance.AutoComplete;
            dlg.Options.AutoCorrect = CommandLineSettings.Instance.AutoCorrect;
            // SupportAutoCorrect is given to the dialog but is not among the values read back
            // after OK.
            dlg.Options.SupportAutoCorrect = CommandLineSettings.Instance.SupportAutoCorrect;
            dlg.Options.DelayTime = CommandLineSettings.Instance.DelayTime;
            dlg.Options.MisTypeTimes = CommandLineSettings.Instance.MisTypeTimes;
            dlg.Options.RememberMisType = CommandLineSettings.Instance.RememberMisType;
            dlg.Options.SearchContent = CommandLineSettings.Instance.SearchContent;
            dlg.Options.MidString = CommandLineSettings.Instance.MidString;
            dlg.Options.DisplaySysvar = CommandLineSettings.Instance.DisplaySysvar;
            dlg.Options.SeparateSysvar = CommandLineSettings.Instance.SeparateSysvar;
            dlg.Options.SortByUsage = CommandLineSettings.Instance.SortByUsage;

            // The content items are copied in list order, so the dialog starts with the current
            // ordering and enabled flags.
            foreach (CommandLineSettings.ContentItem item in CommandLineSettings.Instance.ContentOrderList)
            {
                dlg.Options.ContentItems.Add(new DlgSearchOptions.ContentItem(item.Name, item.Enabled));
            }

            //show search options dialog
            if (!Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(dlg).GetValueOrDefault())
                return;

            //apply new settings from user
            CommandLineSettings.Instance.AutoComplete = dlg.Options.AutoComplete;
            CommandLineSettings.Instance.AutoCorrect = dlg.Options.AutoCorrect;
            CommandLineSettings.Instance.DelayTime = dlg.Options.DelayTime;
            CommandLineSettings.Instance.MisTypeTimes = dlg.Options.MisTypeTimes;
            CommandLineSettings.Instance.RememberMisType = dlg.Options.RememberMisType;
            CommandLineSettings.Instance.SearchContent = dlg.Options.SearchContent;
            CommandLineSettings.Instance.MidString = dlg.Options.MidString;
            CommandLineSettings.Instance.DisplaySysvar = dlg.Options.DisplaySysvar;
            CommandLineSettings.Instance.SeparateSysvar = dlg.Options.SeparateSysvar;
            CommandLineSettings.Instance.SortByUsage = dlg.Options.SortByUsage;

            // The list is rebuilt from the dialog's items in their final order, so any reordering
            // done in the dialog becomes the new search order.
            var li = new System.Collections.Generic.List<CommandLineSettings.ContentItem>();
            foreach (DlgSearchOptions.ContentItem item in dlg.Options.ContentItems)
            {
                li.Add(CommandLineSettings.ContentItem.CreateWithName(item.Name, item.Enabled));
            }
            // The whole list is replaced rather than edited in place.
            CommandLineSettings.Instance.ContentOrderList = li;
            // Save runs only after every value has been assigned, so the saved settings reflect
            // all changes made in the dialog.
            CommandLineSettings.Instance.Save();
        }

        /// <summary>
        /// Hides or restores a palette set around document activation. A null palette does nothing.
        /// A null e.Document hides a visible palette and sets bRestore. A non-null document shows
        /// the palette only when bRestore is set, then clears it. Example: closing the last drawing
        /// hides the palette with the flag true; the next activation with a document shows it and
        /// resets the flag.
        /// </summary>
        public static void ShowOrHideWhenNewTabPageEnabled(Autodesk.AutoCAD.Windows.PaletteSet ps, ref bool bRestore, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            if (ps != null)
            {
                if (e.Document == null)
                {
                    // A palette that is already hidden is not flagged, so it will not be shown
                    // later.
                    if (ps.Visible)
                    {
                        ps.Visible = false;
                        bRestore = true;
                    }
                }
                else if (e.Document != null)
                {
                    if (bRestore)
                    {
                        ps.Visible = true;
                        bRestore = false;
                    }
                }
            }
        }

        /*
         * Attach/Show Block Stream
         */
        [CommandMethod("BlocksPalette", "BlocksPalette", "BlocksPalette", CommandFlags.Transparent, "BlocksPalette")]
        public static void BlockStream()
        {
            // Open the palette set of block stream
            BlockStreamPaletteTabsHost.Instance.openPalettes(4);
        }

        /// <summary>
        /// Closes the blocks palette tabs through the same singleton host that BlockStream opens
        /// them with.
        /// </summary>
        [CommandMethod("BlocksPalette", "BlocksPaletteClose", "BlocksPaletteClose", CommandFlags.Transparent, "BlocksPaletteClose")]
        public static void BlockStreamClose()
        {
            // Close the palette set of block stream
            BlockStreamPaletteTabsHost.Instance.closePalettes();
        }

        [CommandMethod("BlocksPalette", "RegenBlockIndex", "RegenBlockIndex", CommandFlags.Transparent | CommandFlags.NoHistory | CommandFlags.NoActionRecording, "RegenBlockIndex")]
        public static void RegenBlockIndex()
        {
            // Runs with NoHistory and NoActionRecording, so the command is neither kept in command
            // history nor captured by action recording.
            BlockCrawler.Instance.ReindexCurrentBlockFiles();
        }

        [CommandMethod("BlocksPalette", "ConfigBlockIndex", "ConfigBlockIndex", CommandFlags.Transparent | CommandFlags.NoHistory | CommandFlags.NoActionRecording, "RegenBlockIndex")]
        public static void ConfigBlockIndex()
        {
            // Get the current editor
            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // The first argument is the prompt text and the second lists the accepted keywords
            // separated by spaces; GetKeywords accepts only those keywords.
            PromptKeywordOptions kopt = new PromptKeywordOptions("Config [Crawler/Pipeline]", "Crawler Pipeline");
            PromptResult ret = ed.GetKeywords(kopt);
            if (ret.Status != PromptStatus.OK)
                return;
            // Only "Crawler" runs configuration; "Pipeline" just prints N/A, and any other result
            // does nothing.
            switch (ret.StringResult)
            {
                case "Crawler":
                    {
                        CrawlerConfig.ConfigBlockCrawler();
                        break;
                    }

                case "Pipeline":
                    ed.WriteMessage("\nN/A");
                    break;
                default:
                    break;
            }
        }

        [CommandMethod("BlocksPalette", "SendWorkItemMgd", "SendWorkItemMgd", CommandFlags.Transparent | CommandFlags.NoHistory | CommandFlags.NoActionRecording, "SendWorkItemMgd")]
        public static void SendWorkItemMgd()
        {
            // Delegates entirely to DasServiceClient, and this command adds no prompting of its
            // own.
            DasServiceClient.SendWorkItemMgd();
        }

        [CommandMethod("BlocksPalette", "ConfigDasLocal", "ConfigDasLocal", CommandFlags.Transparent | CommandFlags.NoHistory | CommandFlags.NoActionRecording, "ConfigDasLocal")]
        public static void ConfigDasLocal()
        {
            // Delegates to DasServiceClient to configure the local DAS service.
            DasServiceClient.ConfigDasLocal();
        }

        /// <summary>
        /// Creates the manager on first access for the "Autodesk.AutoCAD.Ribbon.Commands" resources
        /// in this assembly, and reuses the cached instance on later calls.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        static internal System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((object.ReferenceEquals(resourceMan, null)))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Autodesk.AutoCAD.Ribbon.Commands", typeof(Commands).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Each string property looks up its resource on every access. GetString returns null when
        /// no resource with that name exists, and it uses the current UI culture.
        /// </summary>
        static internal string PlusRibbonPrompt
        {
            get
            {
                return ResourceManager.GetString("PlusRibbonPrompt");
            }
        }

        static internal string FindUIPrompt
        {
            get
            {
                return ResourceManager.GetString("FindUIPrompt");
            }
        }

        static internal string FindUIOptionPrompt
        {
            get
            {
                return ResourceManager.GetString("FindUIOptionPrompt");
            }
        }

        static internal string FindUIerrorPrompt
        {
            get
            {
                return ResourceManager.GetString("FindUIErrorPrompt");
            }
        }

        /// <summary>
        /// Together with ContextIDString, this is one of the two exact answers that FindUI accepts
        /// at its second prompt.
        /// </summary>
        static internal string MacroIDString
        {
            get
            {
                return ResourceManager.GetString("MacroID");
            }
        }

        /// <summary>
        /// Also serves as the default value at FindUI's second prompt, so pressing Enter means a
        /// context search.
        /// </summary>
        static internal string ContextIDString
        {
            get
            {
                return ResourceManager.GetString("ContextID");
            }
        }

        static internal string Error_Specified_Tab_Cannot_Be_Found
        {
            get
            {
                return ResourceManager.GetString("Error_Specified_Tab_Cannot_Be_Found");
            }
        }

        /// <summary>
        /// Cache behind the ResourceManager property; it stays null until that property is first
        /// read.
        /// </summary>
        private static System.Resources.ResourceManager resourceMan;
    }
}
