/*
 * Hosts the layout-switch control in a palette set docked at the bottom of the main window and
 * keeps its visibility in step with document activation, document closing, workspace restores and
 * the LAYOUTTAB system variable. The constructor creates the control with the palette hidden;
 * Initialize must then run once to set docking, style and size, add the control, subscribe to the
 * document-manager and workspace events, and read LAYOUTTAB. After that, event handlers call
 * ShowLayoutPaletteSet, which shows the palette only when it is asked to, tabs are enabled and an
 * active document exists.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.UserControls;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Size = System.Drawing.Size;

namespace Autodesk.AutoCAD.ViewModel.LayoutSwitch
{
    public class LayoutSwitchPaletteSet : Windows.PaletteSet
    {
        #region \/\/\/\/ Declaration and Constructor \/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/
        private LayoutSwitchControl mLayoutSwitchControl;
        public LayoutSwitchControl LayoutControl => mLayoutSwitchControl;

        /// <summary>
        /// Gets or sets a value indicating whether the layout tabs are shown.
        /// </summary>
        private bool ShowLayoutTabs { get; set; }

        /// <summary>
        /// The control is created here, so LayoutControl is non-null from construction on, but the
        /// palette stays hidden until Initialize or a later show call.
        /// </summary>
        internal LayoutSwitchPaletteSet()
            : base("LayoutSwitch", new Guid("7CB9B30F-217A-4CC2-B2CB-06EDF306892F"))
        {
            mLayoutSwitchControl = new LayoutSwitchControl();
            Visible = false;
        }
        #endregion

        #region \/\/\/\/ Initialization \/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        internal void Initialize()
        {
            DockEnabled = Windows.DockSides.Bottom;
            Style = Windows.PaletteSetStyles.NameEditable | Windows.PaletteSetStyles.ShowPropertiesMenu |
                Windows.PaletteSetStyles.ShowAutoHideButton | Windows.PaletteSetStyles.Snappable;

            SetTheme(ActiveThemeColor.CurrentTheme == ColorThemeEnum.Dark);

            // Starts as wide as the main window in device-independent units and 20 tall;
            // ShowLayoutPaletteSet later replaces the height with the control's own.
            Size = new Size((int)(Application.MainWindow.DeviceIndependentSize.Width), 20);

            AddVisual("LayoutSwitch", LayoutControl, true);
            Dock = Windows.DockSides.Bottom;

            // Palette size changes reach the view model only when the control's data context is a
            // LayoutTabsData; with any other context no handler is attached.
            if (mLayoutSwitchControl.DataContext is LayoutTabsData data)
            {
                SizeChanged += data.LayoutPalleteSizeChanged;
            }

            Application.DocumentManager.DocumentActivated += DocumentManager_DocumentActivated;
            Application.DocumentManager.DocumentToBeDestroyed += DocumentManager_DocumentToBeDestroyed;
            Internal.Reactors.CuiEventManager.Instance().WorkspaceRestore += LayoutSwitchPaletteSet_WorkspaceRestore;

            // LAYOUTTAB is read as a short; only the value 1 turns the tabs on, and any other
            // value keeps them off.
            ShowLayoutTabs = ((short)Application.GetSystemVariable("LAYOUTTAB")).Equals(1);
            ShowLayoutPaletteSet(true);
        }

        private void LayoutSwitchPaletteSet_WorkspaceRestore(object sender, Internal.Reactors.WorkspaceEventArgs e)
        {
            ShowLayoutPaletteSet(true);
        }
        #endregion

        #region \/\/\/\/ Theme \/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/
        /// <summary>
        /// Applies the theme to the palette set.
        /// </summary>
        /// <param name="isDark">Indicates it is a dark theme</param>
        public void SetTheme(bool isDark)
        {
            _ = LayoutControl;
        }
        #endregion

        #region \/\/\/\/ Show/update \/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/
        /// <summary>
        /// Show/ Hides the layout palette set.
        /// </summary>
        /// <param name="bShow">if set to <c>true</c> [b show].</param>
        public void ShowLayoutPaletteSet(bool bShow)
        {
            // All three conditions must hold or the palette and control are hidden. Example: with
            // LAYOUTTAB at 0, a document activation calling ShowLayoutPaletteSet(true) still takes
            // the hide branch.
            if (bShow == true && ShowLayoutTabs == true &&
              (Application.DocumentManager.MdiActiveDocument != null))
            {
                var height = 20;
                if (!(LayoutControl is null))
                {
                    Visible = true;
                    if (LayoutControl.Visibility != Visibility.Visible)
                    {
                        LayoutControl.Visibility = Visibility.Visible;
                    }
                    // Rounds the control height up so the palette is not shorter than its content,
                    // e.g. a Height of 20.4 gives 21.
                    height = (int)Math.Ceiling(LayoutControl.Height);
                }
                Debug.WriteLine($"Control H = {height}");
                // Only the height changes; the current width is kept.
                Size = new Size(Size.Width,height);
            }
            else
            {
                Visible = false;
                if (LayoutControl != null)
                {
                    LayoutControl.Visibility = Visibility.Collapsed;
                }

            }
        }

        /// <summary>
        /// Update if show layout tabs sys var changed.
        /// </summary>
        /// <param name="showtabs"></param>
        public void UpdateLayoutTabVisibility(bool showtabs)
        {
            // Stored before the document check so that a later activation uses the new setting
            // even when the palette is hidden here.
            ShowLayoutTabs = showtabs;

            if (Application.DocumentManager.MdiActiveDocument == null)
            {
                //handles no open document case(close all case)
                ShowLayoutPaletteSet(false);
                return;
            }

            ShowLayoutPaletteSet(ShowLayoutTabs);
        }
        #endregion

        private void DocumentManager_DocumentToBeDestroyed(object sender, ApplicationServices.DocumentCollectionEventArgs e)
        {
            var isSdi = (short)Application.GetSystemVariable("SDI") != 0;
            // Hides only when the last document of a multi-document session is about to close and
            // the palette is showing; when SDI is nonzero this handler does nothing.
            if ((Application.DocumentManager.Count == 1) && !isSdi && Visible)
            {
                ShowLayoutPaletteSet(false);
            }
        }
        private void DocumentManager_DocumentActivated(object sender, ApplicationServices.DocumentCollectionEventArgs e)
        {
            // A null document means none is active; otherwise ShowLayoutPaletteSet still checks
            // LAYOUTTAB and the active document before showing.
            if (e.Document == null)
            {
                ShowLayoutPaletteSet(false);
            }
            else
            {
                ShowLayoutPaletteSet(true);
            }
        }
    }
}
