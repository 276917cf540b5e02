/*
 * Specialises the Quick View control for the layouts of the active drawing, with one thumbnail per
 * layout and index 0 for Model. A right-click on a layout checks that the active document is
 * quiescent and not in the block editor, then opens LayoutContextMenu, which calls back into
 * LayoutContextMenuHandler for rename, thumbnail update and cancel. The title bar offers pin, new
 * layout, publish and close buttons. The pin state is read from and written back to QVLAYOUTPIN,
 * and the Idle flag gates the new layout and publish buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;

namespace Autodesk.AutoCAD.Windows
{
  internal class QuickViewLayoutsControl : QuickViewControl
  {
    public QuickViewLayoutsControl(GetListBoxData getListBoxData, int nMouseWheel)
      : base(getListBoxData, nMouseWheel)
    {
      CustomiseUI();
      // Any nonzero QVLAYOUTPIN value starts the control pinned.
      UpdatePinState(Convert.ToInt32(Core.Application.GetSystemVariable("QVLAYOUTPIN")) != 0);
    }

    private bool mInvokedExternalUI = false;
    /// <summary>
    /// True only while LayoutContextMenu.Invoke is running below.
    /// </summary>
    public bool InvokedExternalUI
    {
      get { return mInvokedExternalUI; }
      set { mInvokedExternalUI = value; }
    }

    // The value return is true if the command is overridden
    protected bool LayoutContextMenuHandler( LayoutContextMenu.Command cmd)
    {
      // RENAME and UPDATETHUMBNAIL return true to show they were handled here; CANCEL only hands
      // focus back to the main window and returns false.
      bool rv = false;
      if (cmd == LayoutContextMenu.Command.RENAME)
      {
        GetActiveImageTextBox().Activate();
        rv = true;
      }
      else if(cmd == LayoutContextMenu.Command.UPDATETHUMBNAIL)
      {
        UpdateAllActiveLevelPreviews(true, 1);
        rv = true;
      }
      else if (cmd == LayoutContextMenu.Command.CANCEL) // Return focus to AutoCAD if layout RCM is dismissed with "Esc"
        Autodesk.AutoCAD.Win32.SetFocus(Core.Application.MainWindow.Handle);

      return (rv);
    }

    protected override void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
    {
      Border b_sender = (Border)sender;
      if (b_sender != null)
      {
        ContentPresenter cp = (ContentPresenter)b_sender.TemplatedParent;
        if (cp != null)
        {
          ListBoxItem lbi = (ListBoxItem)cp.TemplatedParent;
          // Moving onto a different item switches off the show-all-previews mode for level 1
          // before the base class handles the hover.
          if (mActiveLBI != lbi)
          {
            if (mbAllActiveLevelPreviewsSelected) // Turn off the Pin for All Active Level Previews
              UpdateAllActiveLevelPreviews(false, 1);
          }
        }        
      }
      base.ListBoxItem_MouseEnter(sender, e);
    }

    protected override void ListBoxItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
      // Ignored while the editor cannot take input; none of the early returns reach the base
      // handler.
      if(! Autodesk.AutoCAD.Internal.Utils.IsEditorReady)
        return;

      ListBoxItem selectedItem = GetListBoxItemFromImageBorder(sender);

      int level = -1;
      int index = -1;
      bool bFound = FindLevelIndex(selectedItem, ref level, ref index);
      if (!bFound)
        return;

      // Ensure we show the RCM in the right location
      ActivateListBoxItem((Border)sender);

      // Check if document still valid and commands can be processed
      QuickViewData qvd = (QuickViewData)selectedItem.DataContext;
      // Layout commands act on the MDI active document, not on the item's CustomData.
      Document currDoc = Core.Application.DocumentManager.MdiActiveDocument;

      if(currDoc == null || currDoc.Editor == null || !(currDoc.Editor.IsQuiescent))
        return;

      // Index 0 is the Model thumbnail, which gets no thumbnail update, so the show-all-previews
      // mode is switched off.
      if (qvd.Index == 0) // Do not display Model Thumbnail Update
        UpdateAllActiveLevelPreviews(false, 1);

      // Restrict options for block editor
      if (Autodesk.AutoCAD.Internal.Utils.IsDocumentInBlockEditor(currDoc))
      {
        string msg = ResxResource.GetString("QV_BeditLayoutOptionsNotAvailable");
        msg += "\n";
        currDoc.Editor.WriteMessage(msg);

        return;
      }
      
      Autodesk.AutoCAD.Util.CIPClickedLog("LAYOUT RCM");

      // Parent must be the Quick View Window, whose handle becomes the owner of the native menu.
      WindowInteropHelper helper = new WindowInteropHelper((System.Windows.Window)Parent); // QuickView window which is parent of this item
      // The flag is true only for the duration of Invoke, while the native menu is open.
      InvokedExternalUI = true;
      new LayoutContextMenu(LayoutContextMenuHandler).Invoke(currDoc, index, helper.Handle);
      InvokedExternalUI = false;

      base.ListBoxItem_MouseRightButtonUp(sender, e);
    }

    protected override void CustomiseUI()
    {
      base.CustomiseUI();
    }

    protected override UIElement GetControlPanel()
    {
      // Returns null when the dictionary cannot be loaded as a ResourceDictionary; otherwise it
      // returns the QVControlPanel border with its buttons added.
      ResourceDictionary resDict = System.Windows.Application.LoadComponent(
        new Uri("/AcWindows;component/QuickView/ControlPanelDictionary.xaml", UriKind.Relative))
        as ResourceDictionary;

      if (resDict != null)
      {
        // Get the parent border control
        Border border = (Border)resDict["QVControlPanel"];
        StackPanel stackPanel = border.Child as StackPanel;

        // Create TitleBar Pin button
        mQVPinButton = Autodesk.AutoCAD.Util.AddButton(resDict, "QVPinButton",
          QVPinButton_Click, stackPanel);
        if (mQVPinButton != null)
          mQVPinButton.ToolTip = ResxResource.GetString("TT_QVL_CP_PIN");
          
        // Create TitleBar New Layout button
        Button layoutButton = Autodesk.AutoCAD.Util.AddButton(resDict, "QVNewLayoutButton",
          NewLayoutButton_Click, stackPanel);
        if (layoutButton != null)
          layoutButton.ToolTip = ResxResource.GetString("TT_QVL_CP_NEW");

        // Create TitleBar Publish Layout button
        layoutButton = Autodesk.AutoCAD.Util.AddButton(resDict, "QVPublishLayoutButton",
          PublishLayoutButton_Click, stackPanel);
        if (layoutButton != null)
          layoutButton.ToolTip = ResxResource.GetString("TT_QVL_CP_PUBLISH");

        // Create TitleBar Close button
        layoutButton = Autodesk.AutoCAD.Util.AddButton(resDict, "QVCloseButton",
          QVCloseButton_Click, stackPanel);
        if (layoutButton != null)
          layoutButton.ToolTip = ResxResource.GetString("TT_QVL_CP_CLOSE");
           
        return border;
      }
      return null;
    }

    /// <summary>
    /// The tooltip names the action the next click takes, using the layout (QVL) resource strings.
    /// </summary>
    protected override void SetToolTipPinButton(bool bIsPinned)
    {
      if(bIsPinned)
        mQVPinButton.ToolTip = ResxResource.GetString("TT_QVL_CP_UNPIN");
      else
        mQVPinButton.ToolTip = ResxResource.GetString("TT_QVL_CP_PIN");
    }

    private void PublishLayoutButton_Click(object sender, RoutedEventArgs e)
    {
      if (!Idle)
        return;

      Document doc = Core.Application.DocumentManager.MdiActiveDocument;
      if (doc != null)
      {
        // With BackgroundPlot 0 the publish runs in the foreground, so Idle is cleared to block
        // further clicks; with background plotting the panel stays usable. The value is unboxed as
        // a short, and any other boxed type throws.
        if (((short)Core.Application.GetSystemVariable("BackgroundPlot")) == 0)
          Idle = false;
        Autodesk.AutoCAD.Util.RunCommand(doc, "_publish", "PUBLISH", true);
        // Focus goes back to the main window after the publish command is sent.
        Autodesk.AutoCAD.Win32.SetFocus(Core.Application.MainWindow.Handle);
      }
    }

    private void NewLayoutButton_Click(object sender, RoutedEventArgs e)
    {
      if (!Idle)
        return;

      Document doc = Core.Application.DocumentManager.MdiActiveDocument;
      if (doc != null)
      {
        Idle = false;
        // The trailing newline sends the layout command and its New option together.
        Autodesk.AutoCAD.Util.RunCommand(doc, "_layout _new\n", "NEW LAYOUT", true);
      }
    }

    private void QVPinButton_Click(object sender, RoutedEventArgs e)
    {
      // Toggles the state, updates the UI and then stores it in QVLAYOUTPIN for the next
      // construction.
      mIsPinned = !mIsPinned;
      UpdatePinState(mIsPinned);
      Autodesk.AutoCAD.Util.CIPClickedLog(mIsPinned ? "PINNED" : "UNPINNED");
      Core.Application.SetSystemVariable("QVLAYOUTPIN", mIsPinned ? 1 : 0);
    }

    private void QVCloseButton_Click(object sender, RoutedEventArgs e)
    {
      // Close is not gated by Idle.
      Document doc = Core.Application.DocumentManager.MdiActiveDocument;
      if (doc != null)
        Autodesk.AutoCAD.Util.RunCommand(doc, "_QVLayoutClose", "", true);
    }
  }
}
