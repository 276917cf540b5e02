/*
 * Specialises the Quick View control for open drawings: level 0 items are documents and level 1
 * items are the layouts of a document. A right-click on a document builds a file context menu, and
 * each of its entries goes through CallCommand, which hands the command plus the active item's
 * level and index to the callback given at construction. A right-click on a layout opens
 * LayoutContextMenu, which calls back into LayoutContextMenuHandler for rename, thumbnail update
 * and cancel. The title bar offers pin, new, open and close buttons, and the pin state is read
 * from and written back to the QVDRAWINGPIN system variable. The Idle flag gates the new and open
 * buttons so that a second command is not sent while one is running.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;

namespace Autodesk.AutoCAD.Windows
{
  internal class QuickViewDocumentsControl : QuickViewControl
  {
    /// <summary>
    /// Passed to the PerformQVCommand callback; this control only picks the command, and the
    /// callback carries it out.
    /// </summary>
    public enum QVCommand
    {
      WindowsArrangeIcons,
      WindowsTileVertically,
      WindowsTileHorizontally,
      WindowsCascade,
      CopyFileAsALink,
      CloseAll,
      CloseOtherFiles,
      SaveAll,
      CloseFile
    }
    /// <summary>
    /// CallCommand passes the active item's level and its index within that level as the last two
    /// arguments.
    /// </summary>
    public delegate void PerformQVCommand(QVCommand command, int iLevel, int iLevelItemCloseAll);
    private PerformQVCommand mPerformQVCommand;

    public QuickViewDocumentsControl(GetListBoxData getListBoxData,
      PerformQVCommand performQVCommand, int nMouseWheel)
      : base(getListBoxData, nMouseWheel)
    {
      mPerformQVCommand = performQVCommand;
      CustomiseUI();
      // Any nonzero QVDRAWINGPIN value starts the control pinned; Convert.ToInt32 accepts
      // whichever numeric type the variable is boxed as.
      UpdatePinState(Convert.ToInt32(Core.Application.GetSystemVariable("QVDRAWINGPIN")) != 0);
    }

    private bool mInvokedExternalUI = false;
    /// <summary>
    /// True only while LayoutContextMenu.Invoke is running below, so other code can tell that the
    /// native menu owns input.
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
      // focus back to the main window and still returns false.
      bool rv = false;
      if (cmd == LayoutContextMenu.Command.RENAME)
      {
        GetActiveImageTextBox().Activate();
        rv = true;
      }
      else if (cmd == LayoutContextMenu.Command.UPDATETHUMBNAIL)
      {
        // Turns the show-all-previews mode on for level 1, the layout level.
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
        // Walks from the image Border up through the TemplatedParent chain to the owning
        // ListBoxItem; the casts throw if the template yields other types.
        ContentPresenter cp = (ContentPresenter)b_sender.TemplatedParent;
        if (cp != null)
        {
          ListBoxItem lbi = (ListBoxItem)cp.TemplatedParent;
          // Moving onto a different item switches off the show-all-previews mode before the base
          // class handles the hover.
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
      // Ignored while the editor cannot take input, and none of the early returns in this method
      // reach the base handler.
      if (!Autodesk.AutoCAD.Internal.Utils.IsEditorReady)
        return;

      ListBoxItem selectedItem = GetListBoxItemFromImageBorder(sender);

      int level = -1;
      int index = -1;
      bool bFound = FindLevelIndex(selectedItem, ref level, ref index);
      if (!bFound)
        return;

      // Ensure we show the RCM in the right location
      ActivateListBoxItem((Border)sender);
      
      // Level 0 is a document and level 1 is a layout; other levels get no menu and go straight to
      // the base handler.
      if (level == 0)
      {
        // show file context menu
        DocumentsContextMenu(mLevelArray[0].GetListBox());
      }
      else if (level == 1 )
      {
        // show layout context menu
        QuickViewData qvd = (QuickViewData)selectedItem.DataContext;
        
        // Check if document still valid and commands can be processed
        Document currDoc = qvd.CustomData as Document;
        // A layout menu is shown only when the item's document exists and its editor is quiescent,
        // that is, not in the middle of a command.
        if (currDoc == null || currDoc.Editor == null || !(currDoc.Editor.IsQuiescent))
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
          // The message goes to the active document's editor, and the early return skips the menu
          // and the base handler.
          Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(msg);
          return;
        }

        Autodesk.AutoCAD.Util.CIPClickedLog("LAYOUT RCM");
        
        // The Quick View window handle becomes the owner of the native menu; Parent must be a
        // Window or this cast throws.
        WindowInteropHelper helper = new WindowInteropHelper((System.Windows.Window)Parent); // QuickView window which is parent of this item
        InvokedExternalUI = true;
        // Invoke runs while the menu is open, so InvokedExternalUI is true for its whole lifetime
        // and is cleared afterwards.
        new LayoutContextMenu(LayoutContextMenuHandler).Invoke(currDoc, index, helper.Handle);
        InvokedExternalUI = false;
      }
      base.ListBoxItem_MouseRightButtonUp(sender, e);
    }

    protected override void CustomiseUI()
    {
      base.CustomiseUI();
    }

    private void DocumentsContextMenu(ListBox lb)
    {
      // The menu is rebuilt on every right-click, so the enabled state and the file name always
      // match the current documents.
      if (lb.ContextMenu == null)
        lb.ContextMenu = new ContextMenu();
        
      lb.ContextMenu.Items.Clear();

      int numOpenDocs = Core.Application.DocumentManager.Count;

      System.Windows.Controls.MenuItem windowsMenu = Autodesk.AutoCAD.Util.AddChildtoContextMenu(lb.ContextMenu, "Windows", null);
      Autodesk.AutoCAD.Util.AddChildToMenu(windowsMenu, ResxResource.GetString("QVMenuMenu_ArrangeIcons"), ArrangeIcons_Click);
      Autodesk.AutoCAD.Util.AddChildToMenu(windowsMenu, ResxResource.GetString("QVMenu_TileVertically"), TileVertically_Click);
      Autodesk.AutoCAD.Util.AddChildToMenu(windowsMenu, ResxResource.GetString("QVMenu_TileHorizontally"), TileHorizontally_Click);
      Autodesk.AutoCAD.Util.AddChildToMenu(windowsMenu, ResxResource.GetString("QVMenu_Cascade"), Cascade_Click);

      Autodesk.AutoCAD.Util.AddChildtoContextMenu(lb.ContextMenu, ResxResource.GetString("QVMenu_CopyFilesasaLink"), CopyFilesasaLink_Click);

      lb.ContextMenu.Items.Add(new Separator());
      Autodesk.AutoCAD.Util.AddChildtoContextMenu(lb.ContextMenu, ResxResource.GetString("QVMenu_CloseAll"), CloseAll_Click);
      // Close Other Files gets a flag that is false when exactly one document is open.
      Autodesk.AutoCAD.Util.AddChildtoContextMenu(lb.ContextMenu, ResxResource.GetString("QVMenu_CloseOtherFiles"), CloseOtherFiles_Click, numOpenDocs != 1);
      Autodesk.AutoCAD.Util.AddChildtoContextMenu(lb.ContextMenu, ResxResource.GetString("QVMenu_SaveAll"), SaveAll_Click);
      lb.ContextMenu.Items.Add(new Separator());
      string FILENAME = GetActiveFileName();
      // If GetActiveFileName returns null, C# concatenation treats it as empty, so the entry reads
      // as the label followed by a space.
      Autodesk.AutoCAD.Util.AddChildtoContextMenu(lb.ContextMenu, ResxResource.GetString("QVMenu_CloseFILENAME") + " " + FILENAME, CloseFILENAME_Click);
      Autodesk.AutoCAD.Util.CIPClickedLog("DOCUMENT RCM");
    }
    
    private string GetActiveFileName()
    {
      int level = -1;
      int index = -1;

      // Returns null when the active item cannot be placed in any level; otherwise the text comes
      // from the ImageTextName box in the list template.
      bool bFound = FindLevelIndex(mActiveLBI, ref level, ref index);
      if (bFound)
      {
        NameTextBox dImageNameTextBox = FindNameInListBoxDataTemplate<NameTextBox>("ImageTextName");
        if (dImageNameTextBox != null)
          return (dImageNameTextBox.ActualText);
      }

      return (null);
    }

    private void ArrangeIcons_Click(object sender, RoutedEventArgs e)
    {
      CallCommand(QVCommand.WindowsArrangeIcons);
    }

    private void TileVertically_Click(object sender, RoutedEventArgs e)
    {
      CallCommand(QVCommand.WindowsTileVertically);
    }

    private void TileHorizontally_Click(object sender, RoutedEventArgs e)
    {
      CallCommand(QVCommand.WindowsTileHorizontally);
    }

    private void Cascade_Click(object sender, RoutedEventArgs e)
    {
      CallCommand(QVCommand.WindowsCascade);
    }

    private void CopyFilesasaLink_Click(object sender, RoutedEventArgs e)
    {
      CallCommand(QVCommand.CopyFileAsALink);
    }

    private void CloseAll_Click(object sender, RoutedEventArgs e)
    {
      CallCommand(QVCommand.CloseAll);
    }

    private void CloseOtherFiles_Click(object sender, RoutedEventArgs e)
    {
      CallCommand(QVCommand.CloseOtherFiles);
    }

    private void SaveAll_Click(object sender, RoutedEventArgs e)
    {
      CallCommand(QVCommand.SaveAll);
    }

    private void CloseFILENAME_Click(object sender, RoutedEventArgs e)
    {
      CallCommand(QVCommand.CloseFile);
    }

    /// <summary>
    /// Level and index are resolved at click time from the active item; if it is not found or no
    /// callback was supplied, the click does nothing.
    /// </summary>
    private void CallCommand(QVCommand qvCommand)
    {
      int level = -1;
      int index = -1;

      bool bFound = FindLevelIndex(mActiveLBI, ref level, ref index);
      if (bFound)
      {
        if(mPerformQVCommand != null)
          mPerformQVCommand(qvCommand, level, index);
      }
    }

    protected override UIElement GetControlPanel()
    {
      // Returns null when the dictionary cannot be loaded as a ResourceDictionary; otherwise it
      // returns the QVControlPanel border with its buttons added to the StackPanel inside it.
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
          mQVPinButton.ToolTip = ResxResource.GetString("TT_QVD_CP_PIN");

        // Create TitleBar New Drawing button
        Button b = Autodesk.AutoCAD.Util.AddButton(resDict, "QVNewDrawingButton",
          QVNewDrawingButton_Click, stackPanel);
        if (b != null)
          b.ToolTip = ResxResource.GetString("TT_QVD_CP_NEW");

        // Create TitleBar Open Drawing button
        b = Autodesk.AutoCAD.Util.AddButton(resDict, "QVOpenDrawingButton",
          QVOpenDrawingButton_Click, stackPanel);
        if (b != null)
          b.ToolTip = ResxResource.GetString("TT_QVD_CP_OPEN");

        // Create TitleBar Close button
        b = Autodesk.AutoCAD.Util.AddButton(resDict, "QVCloseButton",
          QVCloseButton_Click, stackPanel);
        if (b != null)
          b.ToolTip = ResxResource.GetString("TT_QVD_CP_CLOSE");
           
        return border;
      }
      return null;
    }

    /// <summary>
    /// The tooltip names the action the next click takes: pinned shows unpin, unpinned shows pin.
    /// </summary>
    protected override void SetToolTipPinButton(bool bIsPinned)
    {
      if (bIsPinned)
        mQVPinButton.ToolTip = ResxResource.GetString("TT_QVD_CP_UNPIN");
      else
        mQVPinButton.ToolTip = ResxResource.GetString("TT_QVD_CP_PIN");
    }

    private void QVNewDrawingButton_Click(object sender, RoutedEventArgs e)
    {
      // Idle is cleared before the command is sent, so further clicks are ignored while it stays
      // false.
      if (!Idle)
        return;

      Document doc = Core.Application.DocumentManager.MdiActiveDocument;
      if (doc != null)
      {
        Idle = false;
        Autodesk.AutoCAD.Util.RunCommand(doc, "_qnew", "NEW DOCUMENT", true);
      }
    }

    private void QVOpenDrawingButton_Click(object sender, RoutedEventArgs e)
    {
      if (!Idle)
        return;

      Document doc = Core.Application.DocumentManager.MdiActiveDocument;
      if (doc != null)
      {
        Idle = false;
        Autodesk.AutoCAD.Util.RunCommand(doc, "_open", "", true);
      }
    }

    private void QVPinButton_Click(object sender, RoutedEventArgs e)
    {
      // Toggles the state, updates the UI and then stores it in QVDRAWINGPIN, which the
      // constructor reads when the control is next created.
      mIsPinned = !mIsPinned;
      UpdatePinState(mIsPinned);
      Autodesk.AutoCAD.Util.CIPClickedLog(mIsPinned ? "PINNED" : "UNPINNED");
      Core.Application.SetSystemVariable("QVDRAWINGPIN", mIsPinned ? 1 : 0);
    }

    private void QVCloseButton_Click(object sender, RoutedEventArgs e)
    {
      // Unlike new and open, close is not gated by Idle.
      Document doc = Core.Application.DocumentManager.MdiActiveDocument;
      if (doc != null)
        Autodesk.AutoCAD.Util.RunCommand(doc, "_QVDrawingClose", "", true);
    }
  }
}
