using System.Windows;
using System.Windows.Input;

namespace Autodesk.AutoCAD.StatusBar
{
    /// <summary>
    /// An entry of the status bar. Its Owner is the bar whose list holds it; State is the last
    /// state it was sent to, which its template shows.
    /// </summary>
    public abstract class StatusBarItem : DependencyObject
    {
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(string), typeof(StatusBarItem), new PropertyMetadata(null));

        public StatusBar Owner { get; internal set; }

        public object ToolTip { get; set; }

        public string HelpID { get; set; }

        /// <summary>
        /// The menu a right click opens; its items are moved into the popup while it is open.
        /// </summary>
        public System.Windows.Controls.MenuItem ContextMenu { get; set; }

        public string State
        {
            get { return (string)GetValue(StateProperty); }
        }

        /// <summary>
        /// Raised when the item is taken off its status bar.
        /// </summary>
        public event EventHandler Deleted;

        /// <summary>
        /// Sends the item to a state; true when the item handled it.
        /// </summary>
        public bool GoToState(string state)
        {
            SetValue(StateProperty, state);
            return OnStateChanged(state, null);
        }

        protected virtual bool OnStateChanged(string state, object parameter)
        {
            return false;
        }

        /// <summary>
        /// A right click opens the item's context menu at the item.
        /// </summary>
        public virtual void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right && ContextMenu != null)
            {
                StatusBarService.ShowContextMenu(ContextMenu, this, new Point());
                e.Handled = true;
            }
        }

        internal void OnStatusBarItemDeleted()
        {
            Deleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
