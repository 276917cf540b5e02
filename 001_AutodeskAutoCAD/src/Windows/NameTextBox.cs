/*
 * Shows a name in a read-only text box, shortened with a trailing ellipsis to fit MaxWidth, and
 * lets the user rename it in place. ActualText holds the full name, while Text holds what is shown
 * or being edited. Double-click, Enter or F2 open editing through Activate. Enter or losing focus
 * call Update, which raises Renamed when the text changed and then returns to display mode, while
 * Escape discards the edit. A Renamed handler can set SameName to keep the box in edit mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Globalization;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows
{
    internal class EditStateChangedEventArgs : EventArgs
    {
        private EditState mState;

        public EditState State
        {
            get { return mState; }
            set { mState = value; }
        }

    }

    internal class RenamedEventArgs : EventArgs
    {
        private string mOldName;
        private string mNewName;

        public string OldName
        {
            get { return mOldName; }
            set { mOldName = value; }
        }
        public string NewName
        {
            get { return mNewName; }
            set { mNewName = value; }
        }
    }

    internal class NameTextBox : TextBox
    {
        #region Members
        /// <summary>
        /// The full, untruncated name; changing it re-runs the ellipsis fitting through
        /// OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty mActualTextProperty = DependencyProperty.RegisterAttached("ActualText", typeof(string),
                                                                                                                     typeof(NameTextBox));
        /// <summary>
        /// Reads false when unset, and Activate then refuses to enter edit mode.
        /// </summary>
        public static readonly DependencyProperty mIsEditableProperty = DependencyProperty.RegisterAttached("IsEditable", typeof(bool), typeof(NameTextBox));
        /// <summary>
        /// Background saved by Activate and put back by Deactivate; OnApplyTemplate seeds it so the
        /// first Deactivate has a value.
        /// </summary>
        private Brush oldBrush;
        private string mTextBeforEdit;
        /// <summary>
        /// Re-entrancy guard: a nested Update, such as one from OnLostFocus while Renamed handlers
        /// run, returns at once.
        /// </summary>
        private bool mRenameText = false;
        /// <summary>
        /// Reset to false at the end of each Update, so a Renamed handler must set it again on
        /// every attempt.
        /// </summary>
        private bool mbSameName;
        #endregion

        #region Constructor

        public NameTextBox()
        {

        }

        #endregion

        #region Properties
        public event EditStateChangedEventHandler EditStateChanged;
        public string ActualText
        {
            get
            {
                return (string)GetValue(mActualTextProperty);
            }

            set
            {
                SetValue(mActualTextProperty, value);
            }
        }

        public bool IsEditable
        {
            get
            {
                return (bool)GetValue(mIsEditableProperty);
            }

            set
            {
                SetValue(mIsEditableProperty, value);
            }
        }
        #endregion

        #region Methods

        public void Activate()
        {
            if (!IsEditable)
                return;

            // Editing starts from the full name rather than the truncated display, and Update
            // compares against this full name.
            mTextBeforEdit = ActualText;
            this.Text = ActualText;
            this.IsReadOnly = false;
            this.Focus();
            this.SelectAll();

            this.BorderThickness = new Thickness(1);
            oldBrush = Background;
            this.Background = Brushes.White;

            if (EditStateChanged != null)
            {
                EditStateChangedEventArgs args = new EditStateChangedEventArgs();
                args.State = EditState.ReadWrite;

                EditStateChanged(this, args);
            }
        }

        public void Deactivate()
        {
            IsReadOnly = true;

            CalculateDisplayText();

            this.BorderThickness = new Thickness(0);
            this.Background = oldBrush;

            if (EditStateChanged != null)
            {
                EditStateChangedEventArgs args = new EditStateChangedEventArgs();
                args.State = EditState.Read;

                EditStateChanged(this, args);
            }
        }

        /// <summary>
        /// Shortens the prefix one character at a time until the prefix plus "..." measures within
        /// MaxWidth. If the whole name plus "..." fits, nIndex stays at Length and nothing changes.
        /// Example: an 11-character name whose 7-character prefix is the first to fit gives nIndex
        /// 7, and the display becomes the first 5 characters plus "...". If fewer than 3 characters
        /// fit, or nothing fits and the loop ends at -1, the full name stays.
        /// </summary>
        private void CalculateDisplayText()
        {
            int nIndex = 0;
            this.Text = ActualText;
            nIndex = this.Text.Length;
            while (nIndex >= 0)
            {
                FormattedText fText = new FormattedText(this.Text.Substring(0, nIndex) + "...",
                    System.Globalization.CultureInfo.CurrentCulture, this.FlowDirection, new Typeface(FontFamily,
                    FontStyle, FontWeight, FontStretch), FontSize, System.Windows.Media.Brushes.Black);
                if (fText.Width <= MaxWidth)
                    break;
                --nIndex;
            }
            if (nIndex < this.Text.Length && nIndex >= 3)
            {
                this.Text = this.Text.Substring(0, nIndex - 2);
                this.Text = this.Text + "...";
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Template application ends in Deactivate, so the box starts read-only, showing the
            // fitted display text.
            TextWrapping = TextWrapping.NoWrap;
            oldBrush = Background;

            Deactivate();
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            if (this.IsReadOnly)
                Activate();
            this.SelectAll();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // In edit mode Escape cancels and Enter commits, and these keys skip base handling.
            if(!IsReadOnly)
            {
                if (e.Key == Key.Escape)
                {
                    CalculateDisplayText();
                    Deactivate();
                }
                else if (e.Key == Key.Enter || e.Key == Key.Return)
                    Update();
            }
            else
            {
                // In display mode Enter or F2 start editing; other keys go to the base TextBox.
                if (e.Key == Key.Enter || e.Key == Key.F2)
                    Activate();
                else
                    base.OnKeyDown(e);
            }
        }

        public void Update()
        {
            if (mRenameText)
                return;
            mRenameText = true;

            // Compared with the full name captured by Activate, so Renamed fires only on a real
            // change.
            if (mTextBeforEdit != Text)
            {
                if (Renamed != null)
                {
                    RenamedEventArgs args = new RenamedEventArgs();
                    args.OldName = mTextBeforEdit;
                    args.NewName = Text;
                    Renamed(this, args);
                }
            }
            // A handler may set SameName during Renamed; the box then stays in, or returns to,
            // edit mode with the text selected instead of closing.
            if (!SameName)
                Deactivate();
            else if (SameName)
            {
                if (IsReadOnly)
                    Activate();
                SelectAll();

            }
            mbSameName = false;
            mRenameText = false;
        }

        /// <summary>
        /// Leaving the box while editing commits the edit as Enter would.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            if (!IsReadOnly)
                Update();
            base.OnLostFocus(e);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Compared by name; MaxWidth changes also re-fit the display text.
            if (e.Property.Name == "ActualText" || e.Property.Name == "MaxWidth")
                CalculateDisplayText();
        }

        public bool SameName
        {
            get { return mbSameName; }
            set { mbSameName = value; }
        }
        #endregion

        public event RenamedEventHandler Renamed;
    }

}
