using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Internal;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;

namespace Autodesk.AutoCAD.Ribbon
{
    // Adds a check list of the application toolbars
    internal class ToolbarsCheckList : RibbonMenuButton
    {
        public ToolbarsCheckList() : base()
        {
            this.DropDownOpened += new EventHandler<EventArgs>(ToolbarsCheckList_Opened);
        }

        /// <summary>
        /// rebuilds the items from the toolbars menu each time the menu opens
        /// </summary>
        private void ToolbarsCheckList_Opened(object? sender, EventArgs e)
        {
            MenuItem menu = Utils.ApplicationToolbarsMenu;
            // With no toolbars menu the previous items are left in place rather than cleared.
            if (menu is null)
                return;

            // The list is rebuilt on each opening so the check marks match toolbars shown or
            // hidden by other means since the last opening.
            Items.Clear();
            Add(menu.Items, this.Items);
        }

        /// <summary>
        /// recursively add menu items to a sub menu
        /// </summary>
        private void Add(System.Windows.Controls.ItemCollection menuItems, RibbonItemCollection subMenuItems)
        {
            foreach (object obj in menuItems)
            {
                // Separators and other non-MenuItem entries are skipped, so only real menu items
                // appear in the list.
                if (obj is MenuItem)
                {
                    MenuItem menuItem = obj as MenuItem;

                    // Setup the RibbonMenuItem
                    RibbonMenuItem listItem = new RibbonMenuItem();
                    listItem.Text = menuItem != null ? RibbonUtil.RemoveAccessKey(menuItem.Header as string) : null;
                    listItem.IsChecked = menuItem != null && menuItem.IsChecked;
                    if (menuItem != null)
                    {
                        listItem.Tag = menuItem.Tag;
                    }

                    // Since this is a check list we depend purely on the check box
                    // and do not want the tool tips to mess up our UI
                    listItem.IsToolTipEnabled = false;

                    // Add a property changed handler
                    if (menuItem is { IsCheckable: true })
                    {
                        listItem.IsCheckable = menuItem.IsCheckable;
                        listItem.PropertyChanged += ListItem_CheckStateChanged;
                    }

                    // Ok, how about some recursion
                    if (menuItem != null && menuItem.Items.Count != 0)
                    {
                        // Children are added before the item itself is appended, so each submenu
                        // is complete by the time it joins its parent.
                        Add(menuItem.Items, listItem.Items);
                    }

                    subMenuItems.Add(listItem);
                }
            }
        }

        /// <summary>
        /// fires the corresponding menu item's action
        /// </summary>
        private void ListItem_CheckStateChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only concerned with IsChecked
            if (e.PropertyName == "IsChecked")
            {
                // Ok, sender better be one of ours
                RibbonCommandItem listItem = sender as RibbonCommandItem;
                if (listItem is null)
                    return;

                // Otherwise, raise the event
                ExecuteMenuCommand(listItem);
            }
        }

        // Sends the command and does some clean up
        private static void ExecuteMenuCommand(RibbonCommandItem listItem)
        {
            if (listItem is null)
                return;

            RibbonMenuItem menu = listItem as RibbonMenuItem;
            string tag = (string)menu.Tag;

            // Depending on the sate of the menu, construct our
            // toolbar show/hide command
            string cmd;
            // The check state has already flipped when this runs, so a newly ticked item sends
            // SHOW and an unticked one sends HIDE; the menu's Tag is used as the toolbar name in
            // the command.
            if (menu.IsChecked)
                cmd = string.Format("_-TOOLBAR\n{0}\n_SHOW\n", tag);
            else
                cmd = string.Format("_-TOOLBAR\n{0}\n_HIDE\n", tag);

            // Execute the command
            RibbonUtil.SendStringToExecute(cmd, true, true, false, false, null, null, RibbonItemHost.AWI, false, false);
        }
    }

    // Handles the Aux Undo and Redo buttons. Currently there
    // is no support for Ribbon grid buttons. So this class
    // is setup to imitate the Command class. UpdateHistory is
    // basically the old OnQuery function from PaletteSet. Execute
    // will handle the menu call to the old LISPFUNC.
    internal class UndoRedoHandler : ICommand
    {
        private ToolBarHistoryButton mHistoryButton;
        private ObservableCollection<string>? mItems;
        private bool mbUndo;
        private bool mIsEnabledBefore;

        #region ICommand Members

        // Check to see if the AutoCAD is in a state to allow execution
        public bool CanExecute(object parameter)
        {
            return IsEnabled;
        }

        // Do whatever Undo and Redo need to do. In this case perform
        // the binary equivalent of the menu action Undo or MRedo.
        public void Execute(object parameter)
        {
            // The history list is filled only when the drop-down opens, so a click before any
            // opening would otherwise count against an empty list.
            if (mItems is null || mItems.Count <= 0)
                UpdateHistory();

            // Only the count of selected history entries matters, not their text, since undo and
            // redo run that many steps from the most recent one.
            int num = 0;
            foreach (string item in mHistoryButton.GetSelectedItems(parameter as RibbonItem))
                num++;

            if (num > 0)
            {
                string cmd = IsUndo ? "_.undo" : "_.mredo";
                // Leading ^C^C cancels any running command first, and the trailing space acts as
                // Enter; with three items selected for undo the string becomes "^C^C_.undo 3 ".
                cmd = string.Format("^C^C{0} {1} ", cmd, num);
                Autodesk.AutoCAD.Internal.Utils.SendMenuStringToExecute(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument, cmd, true);
            }

            // Raised after each run because the undo or redo steps change whether another step is
            // possible.
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, new EventArgs());
        }

        // Upon change of status ask for requery the state change
        public event EventHandler CanExecuteChanged;
        #endregion

        // Constructor
        internal UndoRedoHandler(ToolBarHistoryButton historyButton, bool bUndo)
        {
            this.mHistoryButton = historyButton;
            this.mbUndo = bUndo;
            this.mIsEnabledBefore = false;

            // Attach to the menu's DropDownOpening event. Since we are
            //  handling that event we need to manually populate the list.
            mHistoryButton.DropDownOpening += new System.EventHandler(mHistoryButton_DropDownOpening);

            //Force the RibbonControl to re-evaluate the Enabled property for
            //all of its controls by attaching an event to QuadatorApplication_Idle.
            //This will force it to keep the buttons Enabled properties
            //in sync with the QuadatorApplication_Idle events.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new System.EventHandler(QuadatorApplication_Idle);
        }

        private void mHistoryButton_DropDownOpening(object? sender, System.EventArgs e)
        {
            // The sender has to be a ToolBarHistoryButton; otherwise the history is not refreshed.
            if (!(sender is ToolBarHistoryButton historyButton))
                return;
            //Update History
            UpdateHistory();
        }

        // Is this the Undo or Redo?
        private bool IsUndo
        {
            get
            {
                return mbUndo;
            }
        }

        // Check to see if the AutoCAD is in a state to allow execution.
        private bool IsEnabled
        {
            get
            {
                if (IsUndo)
                    return Autodesk.AutoCAD.Internal.Utils.IsUndoAvailable();
                return Autodesk.AutoCAD.Internal.Utils.IsMultiRedoAvaliable();
            }
        }

        // Get the list and set it to the menus source
        private void UpdateHistory()
        {
            mItems = IsUndo ? Autodesk.AutoCAD.Internal.Utils.GetUndoHistory() : Autodesk.AutoCAD.Internal.Utils.GetRedoHistory();
            //Bind Items source
            mHistoryButton.ItemsSource = mItems;
        }

        // Updated the Enable mechanism. Only fire the enable/disable event
        //  when the value has changed.
        private void QuadatorApplication_Idle(object? sender, System.EventArgs e)
        {
            // Requery is suggested only on a transition, because idle fires often and invalidating
            // every time would make WPF re-evaluate every command constantly.
            if (this.mIsEnabledBefore != IsEnabled)
            {
                this.mIsEnabledBefore = IsEnabled;
                CommandManager.InvalidateRequerySuggested();
            }
            // The button's enabled state is set on every idle, whether or not the value changed.
            this.mHistoryButton.IsEnabled = IsEnabled;
        }
    }
}
