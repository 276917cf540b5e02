using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Autodesk.AutoCAD.ViewModel.LayoutSwitch;
using WINDOW = System.Windows;

namespace Autodesk.AutoCAD.UserControls
{
    /// <summary>
    /// custom control supporting inline editing
    /// </summary>
    internal partial class DoubleClickEditTextBox : UserControl
    {
        // constants
        const int WH_MOUSE_LL = 14;
        /// <summary>
        /// Answering WM_GETDLGCODE with DLGC_WANTALLKEYS tells a dialog host to send Enter, Escape
        /// and Tab to this window instead of using them for dialog navigation.
        /// </summary>
        const int WM_GETDLGCODE = 0x0087;
        const int DLGC_WANTALLKEYS = 0x0004;

        // mouse hook proc
        private Win32.HookProc winProc;

        /// <summary>
        /// Set by the mouse hook when a click lands outside the control. DelayedExitEditMode and
        /// OnStopEditModeChanged save only while it is set and then clear it, so several queued
        /// calls save once.
        /// </summary>
        private bool bSaveandExitEdit;

        /// <summary>
        /// ctor
        /// </summary>
        public DoubleClickEditTextBox()
        {
            try
            {
                InitializeComponent();
                DataObject.AddCopyingHandler(this, new DataObjectCopyingEventHandler(CancelDragCopy));
            }
            catch (Exception)
            {
            }
            // Loaded can fire more than once. FixWidth is set to -1 after use so it is applied
            // only once, and the window hook is added here because PresentationSource is null
            // until the control is in a window.
            this.Loaded += (sender, args) =>
            {
                LayoutData layoutData = this.DataContext as LayoutData;
                if (layoutData != null && layoutData.FixWidth > 0)
                {
                    this.Width = layoutData.FixWidth;
                    layoutData.FixWidth = -1;
                }
                HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
                if (source != null)
                {
                    source.AddHook(WantAllKeysHook);
                }
                if (IsInEditMode && hookID == IntPtr.Zero)
                {
                    winProc = new Win32.HookProc(this.MouseHookCallback);
                    hookID = SetMouseHook(winProc);
                }
            };
            this.Unloaded += (sender, args) =>
            {
                if (IsInEditMode && hookID != IntPtr.Zero)
                {
                    Win32.UnhookWindowsHookEx(hookID);
                    hookID = IntPtr.Zero;
                }
            };
        }

        /// <summary>
        /// Asks the host window to pass all keys to this control.
        /// </summary>
        private static IntPtr WantAllKeysHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_GETDLGCODE)
            {
                handled = true;
                return new IntPtr(DLGC_WANTALLKEYS);
            }
            // Any other message returns zero with handled left false, so the window procedure
            // handles it as usual.
            return IntPtr.Zero;
        }

        #region win32 aware inputBox
        /// <summary>
        /// Static, so at most one mouse hook is installed for all instances. EnterEditMode installs
        /// it only while this is zero, and ExitEditMode resets it.
        /// </summary>
        private static IntPtr hookID = IntPtr.Zero;

        // Sets the hook to this actual library and attach
        // to the MouseHookCallback Function
        private static IntPtr SetMouseHook(Win32.HookProc proc)
        {
            // A WH_MOUSE_LL hook with thread id 0 sees mouse clicks anywhere on the desktop, not
            // only in this application's windows.
            using (Process curProcess = Process.GetCurrentProcess())
            using (ProcessModule module = curProcess.MainModule)
            {
                if (module == null)
                {
                    // No hook is installed; hookID stays zero, so the next EnterEditMode tries
                    // again.
                    return IntPtr.Zero;
                }
                return Win32.SetWindowsHookEx(WH_MOUSE_LL, proc, Win32.GetModuleHandle(module.ModuleName), 0);
            }
        }

        // Defines what we should do as soon as a mouse button down Event
        // occurs - in our case edit mode will be ended and saved if the User clicks outside
        // the control.
        private IntPtr MouseHookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // When nCode is negative, the hook must pass the message on without processing it.
            if (nCode >= 0)
            {
                // For low-level mouse hooks, wParam holds the mouse message id.
                Win32.MouseMessages mouseMsgType = (Win32.MouseMessages)wParam;


                if (mouseMsgType == Win32.MouseMessages.WM_LEFTBUTTONDOWN ||
                   mouseMsgType == Win32.MouseMessages.WM_RIGHTBUTTONDOWN ||
                   mouseMsgType == Win32.MouseMessages.WM_MBUTTONDOWN)
                {
                    // Clicks over the control itself, such as placing the caret, keep edit mode
                    // open.
                    if (IsInEditMode && !this.IsMouseOver)
                    {
                        bSaveandExitEdit = true;

                        // Hook can be on a separate thread, So we will need to invoke
                        this.Dispatcher.BeginInvoke(new Action(DelayedExitEditMode));
                    }
                }
            }
            // Always passed on, so the click still reaches its target and other hooks.
            return Win32.CallNextHookEx(hookID, nCode, wParam, lParam);
        }
        #endregion


        #region events
        /// <summary>
        /// Fired when the user double clicks this control.
        /// </summary>
        public event EventHandler MouseDoubleClicked;
        /// <summary>
        /// Fired when the user has entered incorrect value.
        /// </summary>
        public event EventHandler<ValidationErrorEventArgs> ValidationHasError;

        /// <summary>
        /// Fired when the edit operation is done.
        /// </summary>
        public event EventHandler EditEnded;
        #endregion


        #region dependency properties
        /// <summary>
        /// Dependency property actual text
        /// </summary>
        public static readonly DependencyProperty ActualTextProperty =
            DependencyProperty.Register("ActualText", typeof(string), typeof(DoubleClickEditTextBox),
                new PropertyMetadata(""));

        /// <summary>
        /// Dependency property enabling edit
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register("IsEditable", typeof(bool), typeof(DoubleClickEditTextBox),
                new PropertyMetadata(true));

        /// <summary>
        /// Dependency property of the 'Bold' property
        /// </summary>
        public static readonly DependencyProperty IsBoldProperty =
            DependencyProperty.Register("IsBold", typeof(bool), typeof(DoubleClickEditTextBox),
                new PropertyMetadata(false));

        /// <summary>
        /// dependency property of the 'TextOperatorDelegate' delegate
        /// </summary>
        public static readonly DependencyProperty TextOperatorDelegateProperty =
            DependencyProperty.Register("TextOperatorDelegate", typeof(Delegate), typeof(DoubleClickEditTextBox));

        /// <summary>
        /// dependency property of the 'VerifyTextDelegate' delegate
        /// </summary>
        public static readonly DependencyProperty VerifyTextDelegateProperty =
            DependencyProperty.Register("VerifyTextDelegate", typeof(Delegate), typeof(DoubleClickEditTextBox));
        /// <summary>
        /// Dependency property enabling to trigger edit mode automatically
        /// </summary>
        public static readonly DependencyProperty AutoEnterEditModeProperty =
            DependencyProperty.Register("AutoEnterEditMode", typeof(bool), typeof(DoubleClickEditTextBox),
                new PropertyMetadata(true));
        /// <summary>
        /// Dependency property that keeps information whether the TextBox is in edit mode.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty =
            DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(DoubleClickEditTextBox),
                new PropertyMetadata(false, OnIsInEditModeChanged));
        /// <summary>
        /// Dependency property that keeps information whether edit mode should be ended
        /// </summary>
        public static readonly DependencyProperty StopEditModeProperty =
            DependencyProperty.Register("StopEditMode", typeof(bool), typeof(DoubleClickEditTextBox),
                new PropertyMetadata(false, OnStopEditModeChanged));
        #endregion

        #region properties
        /// <summary>
        /// Text shown and edited by the control
        /// </summary>
        public string ActualText
        {
            get { return (string)GetValue(ActualTextProperty); }
            set { SetValue(ActualTextProperty, value); }
        }

        /// <summary>
        /// Whether the text can be edited
        /// </summary>
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        /// <summary>
        /// Whether the text is shown bold
        /// </summary>
        public bool IsBold
        {
            get { return (bool)GetValue(IsBoldProperty); }
            set { SetValue(IsBoldProperty, value); }
        }

        /// <summary>
        /// Delegate used to shorten the displayed text
        /// </summary>
        public Delegate TextOperatorDelegate
        {
            // The converter calls this only if it returns string, passing one
            // TextOperationParameters argument. Any other delegate leaves the text unshortened.
            get { return (Delegate)GetValue(TextOperatorDelegateProperty); }
            set { SetValue(TextOperatorDelegateProperty, value); }
        }

        /// <summary>
        /// Delegate used to verify the new text
        /// </summary>
        public Delegate VerifyTextDelegate
        {
            // Called only if it returns bool, with the trimmed new name as its single argument. If
            // it is null or returns another type, any new name that passed validation is accepted.
            get { return (Delegate)GetValue(VerifyTextDelegateProperty); }
            set { SetValue(VerifyTextDelegateProperty, value); }
        }

        /// <summary>
        /// Whether a double click enters edit mode
        /// </summary>
        public bool AutoEnterEditMode
        {
            get { return (bool)GetValue(AutoEnterEditModeProperty); }
            set { SetValue(AutoEnterEditModeProperty, value); }
        }

        /// <summary>
        /// Whether the control is in edit mode
        /// </summary>
        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            // Setting true enters edit mode; setting it back to false exits and discards the typed
            // text.
            set { SetValue(IsInEditModeProperty, value); }
        }

        /// <summary>
        /// Requests the end of edit mode
        /// </summary>
        public bool StopEditMode
        {
            // Write-only. Setting true saves only while a click outside is pending; otherwise it
            // does nothing. The change callback fires only on a change, so the value must go back
            // to false before another true takes effect.
            set { SetValue(StopEditModeProperty, value); }
        }
        #endregion

        #region public routed events and helper methods
        /// <summary>
        /// Single click event, raised on click
        /// </summary>
        public static readonly RoutedEvent MouseSingleClickEvent =
        EventManager.RegisterRoutedEvent("MouseSingleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DoubleClickEditTextBox));
        /// <summary>
        /// Directly attach the click handler
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="handler"></param>
        public static void AddMouseSingleClickHandler(DependencyObject dependencyObject, RoutedEventHandler handler)
        {
            UIElement element = dependencyObject as UIElement;
            if (element != null)
                element.AddHandler(MouseSingleClickEvent, handler);
        }
        /// <summary>
        /// Directly remove the click handler
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="handler"></param>
        public static void RemoveMouseSingleClickHandler(DependencyObject dependencyObject, RoutedEventHandler handler)
        {
            UIElement element = dependencyObject as UIElement;
            if (element != null)
                element.RemoveHandler(MouseSingleClickEvent, handler);
        }
        #endregion

        #region methods
        /// <summary>
        /// Ends editing after the mouse was clicked outside the inline TextBox
        /// To allow the Layout tab renaming into inline TextBox.
        /// </summary>
        private void DelayedExitEditMode()
        {
            // Runs later on the UI thread. The flag may already be cleared by an earlier queued
            // call or by StopEditMode.
            if (bSaveandExitEdit)
            {
                ExitEditMode(true);
                bSaveandExitEdit = false;
            }
        }
        /// <summary>
        /// Handle keyboard focus loss
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox control = sender as TextBox;
            if (control == null)
            {
                return;
            }
            // keep the keyboard focus on the inline TextBox while it is in edit mode
            if (IsInEditMode)
            {
                // Refocusing means edit mode ends only through Enter, Escape, a click outside or
                // IsInEditMode.
                Keyboard.Focus(control);
            }
        }

        /// <summary>
        /// Handle DoubleClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoubleClickEditTextBox_Root_MouseLeftButtonDown(
            object sender, MouseButtonEventArgs e)
        {
            // Every left click is marked handled so it does not bubble to parent elements.
            e.Handled = true;
            if (e.ClickCount > 1)
            {
                OnMouseDoubleClicked(e);
                if (AutoEnterEditMode)
                {
                    EnterEditMode();
                }
            }
            else if (e.ClickCount == 1)
            {
                FireMouseSingleClicked(e);
            }
        }
        /// <summary>
        /// Handle KeyDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Enter may leave the control in edit mode if the name fails validation. Other
                // keys go on to the TextBox.
                case Key.Enter:
                    ExitEditMode(true);
                    break;
                case Key.Escape:
                    ExitEditMode(false);
                    break;
            }
        }
        /// <summary>
        /// Callback when the value of IsInEditMode changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnIsInEditModeChanged
             (object sender, DependencyPropertyChangedEventArgs e)
        {
            DoubleClickEditTextBox thisControl = sender as DoubleClickEditTextBox;
            if (thisControl == null)
            {
                return;
            }
            if ((bool)e.NewValue && (bool)e.NewValue != (bool)e.OldValue)
            {
                thisControl.EnterEditMode();
            }
            else
            {
                // ExitEditMode sets IsInEditMode to false at its end, which comes back here. By
                // then the TextBlock is visible, so the nested call returns at its first check.
                thisControl.ExitEditMode(false);
            }
        }
        /// <summary>
        /// Callback when the value of StopEditMode changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnStopEditModeChanged
            (object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                DoubleClickEditTextBox thisControl = sender as DoubleClickEditTextBox;
                if (thisControl != null)
                {
                    if (!thisControl.bSaveandExitEdit)
                    {
                        return;
                    }
                    thisControl.ExitEditMode(true);
                    thisControl.bSaveandExitEdit = false;
                }
            }
        }
        /// <summary>
        /// Method notifying CLR event MouseDoubleClicked event
        /// </summary>
        /// <param name="e"></param>
        protected void OnMouseDoubleClicked(EventArgs e)
        {
            if (MouseDoubleClicked != null)
            {
                MouseDoubleClicked(this, e);
            }
        }
        /// <summary>
        /// Method notifying routed MouseSingleClick event
        /// Please see the declaration of the routed event
        /// </summary>
        /// <param name="e"></param>
        private void FireMouseSingleClicked(MouseButtonEventArgs e)
        {
            // Raised as a bubbling routed event, so handlers added on ancestors through
            // AddMouseSingleClickHandler receive it.
            if (MouseSingleClickEvent != null)
            {
                this.RaiseEvent(new RoutedEventArgs(MouseSingleClickEvent, this));
            }
        }
        /// <summary>
        /// Method notifying EditEnded event
        /// </summary>
        private void FireEditEnded()
        {
            if (EditEnded != null)
            {
                EventArgs e = new EventArgs();
                EditEnded(this, e);
            }
        }
        /// <summary>
        /// Disallow Drag and copy of this control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelDragCopy(object sender, DataObjectCopyingEventArgs e)
        {
            if (e.IsDragDrop)
            {
                // Only drag-and-drop copies are cancelled; copying to the clipboard still works.
                e.CancelCommand();
            }
        }
        /// <summary>
        /// Method notifies ValidationHasError event, which informs that
        /// validation failed on the input value.
        /// </summary>
        /// <param name="args"></param>
        protected void OnValidationHasError(ValidationErrorEventArgs args)
        {
            if (ValidationHasError != null)
            {
                ValidationHasError(this, args);
            }
        }
        /// <summary>
        /// Enter Edit Mode
        /// </summary>
        public void EnterEditMode(bool bResetText = true)
        {
            // Setting IsInEditMode to false re-enters ExitEditMode, which returns at once because
            // IsEditable is false.
            if (IsEditable == false)
            {
                IsInEditMode = false;
                return;
            }
            // false keeps the text the user typed, for staying in edit mode after a rejected save.
            if (bResetText)
            {
                this.mEditTextBox.Text = this.ActualText;
            }
            ToggleTextContainerVisibilty(false);
            mEditTextBox.Focus();
            Keyboard.Focus(mEditTextBox);
            // Selecting all makes the first keystroke replace the whole name.
            mEditTextBox.SelectAll();

            if (hookID == IntPtr.Zero)
            {
                // The delegate is kept in a field so it is not collected while native code still
                // calls it.
                winProc = new Win32.HookProc(this.MouseHookCallback);
                hookID = SetMouseHook(winProc);
            }
            IsInEditMode = true;
        }
        /// <summary>
        /// Exit edit mode - save or discard any changes made after entering edit mode.
        /// </summary>
        public bool ExitEditMode(bool bSave)
        {
            //if the mDisPlayTextBlock is active but the IsInEditMode property is not, updated the property and then return
            if ((!IsInEditMode && this.mDisplayTextBlock.Visibility == Visibility.Visible)
                || IsEditable == false)
            {
                IsInEditMode = false;
                return true;
            }

            //if a hook is setup to capture mouse event, remove it
            if (hookID != IntPtr.Zero)
            {
                // Removed before validating. When a save is rejected, EnterEditMode(false)
                // installs the hook again.
                Win32.UnhookWindowsHookEx(hookID);
            }
            hookID = IntPtr.Zero;

            if (bSave == true)
            {
                // Errors here come from validation rules on the text box's binding. The first
                // error's content is a ValidationErrorEventArgs when it comes from
                // ValidCharactersRule.
                if (Validation.GetHasError(this.mEditTextBox))
                {
                    // when the validation has failed, notifies the host by an event 
                    // so the host can show validation error. Stay in edit mode
                    // let the user still edit the right string
                    ValidationErrorEventArgs errors =
                        Validation.GetErrors(this.mEditTextBox)[0].ErrorContent as ValidationErrorEventArgs;

                    if (errors != null)
                    {
                        // The handler gets the rejected text, which the rule itself does not
                        // record.
                        errors.NewValue = this.mEditTextBox.Text;
                        OnValidationHasError(errors);
                    }
                    EnterEditMode(false);
                    return false;
                }

                string newText = this.mEditTextBox.Text.Trim();
                // A case-only change skips VerifyTextDelegate. For example, "Layout1" edited to
                // "layout1 " is trimmed and stored as "layout1" without being verified.
                if (newText.ToLower() == this.ActualText.ToLower())
                {
                    this.ActualText = newText;
                }
                else if (VerifyTextDelegate != null && typeof(bool) == this.VerifyTextDelegate.Method.ReturnType)
                {
                    //invoke the delegate with a string object and return a boolean
                    object[] args = new object[] { newText };
                    // Invoked by reflection with one string; a delegate with a different parameter
                    // list throws here.
                    bool isValid = (bool)this.VerifyTextDelegate.Method.Invoke(this.VerifyTextDelegate.Target, args);
                    //if validation has passed, accept the new name
                    if (isValid)
                    {
                        this.ActualText = newText;
                    }
                    else
                    {
                        //if validation has not passed stay in edit mode.
                        //this gives user a chance to mark the error
                        EnterEditMode(false);
                        // false tells the caller editing goes on; EditEnded is not raised.
                        return false;
                    }
                }
                else
                {
                    //assume that the string is valid and no delegate has been attached.
                    this.ActualText = newText;
                }
            }
            else
            {
                // Cancel puts the box back to the stored name; ActualText is unchanged.
                this.mEditTextBox.Text = this.ActualText;
            }
            // Must come before IsInEditMode is cleared. The callback then finds the TextBlock
            // visible, and EditEnded is not raised a second time.
            ToggleTextContainerVisibilty(true);
            FireEditEnded();
            this.IsInEditMode = false;
            return true;
        }
        /// <summary>
        /// Toggles the Visibility of the TextBlock and the edit TextBox
        /// </summary>
        /// <param name="bShowTextBlock">true --> shows the TextBlock
        ///                              false --> shows the edit TextBox</param>
        private void ToggleTextContainerVisibilty(bool bShowTextBlock)
        {
            // Switches only when the current state differs, so repeated calls with the same
            // argument do nothing.
            if (this.mEditTextBox.Visibility == WINDOW.Visibility.Visible && bShowTextBlock)
            {
                this.mEditTextBox.Visibility = WINDOW.Visibility.Collapsed;
                this.mDisplayTextBlock.Visibility = WINDOW.Visibility.Visible;
            }
            else if (this.mDisplayTextBlock.Visibility == WINDOW.Visibility.Visible && !bShowTextBlock)
            {
                this.mDisplayTextBlock.Visibility = WINDOW.Visibility.Collapsed;
                this.mEditTextBox.Visibility = WINDOW.Visibility.Visible;
            }
        }
        #endregion
    }
}
