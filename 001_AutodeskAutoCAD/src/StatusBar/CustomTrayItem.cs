using System.Windows;
using System.Windows.Markup;


namespace Autodesk.AutoCAD.StatusBar
{
    /// <className version="1.0" group="StatusBar"/>
    [ContentProperty("Content")]
    public class CustomTrayItem : TrayItem
    {

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(DataTemplate), typeof(CustomTrayItem),
            new PropertyMetadata(null));
        /// <summary>
        ///Gets or sets the control for this tray item
        ///</summary>
        public DataTemplate Content
        {
            get { return (DataTemplate)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Called to change the state of the tray item.
        /// </summary>
        /// <remarks>
        /// If the base tray item does not handle the state, this method asks the
        /// VisualStateManager to go to the requested visual state.
        /// </remarks>
        protected override bool OnStateChanged(string state, object parameter)
        {
            // States that the base class handles take priority. The visual state manager is asked
            // only about the remaining states.
            if (base.OnStateChanged(state, parameter))
                return true;

            bool useTransitions = true;
            // The states belong to the root of the item's own template (Content), below the tray's
            // presenter. The result of GoToElementState becomes the return value, so a state with
            // no matching visual state, or an item that is not shown, is reported as unhandled.
            var presenter = StatusBarService.GetItemContainer(this)?.FindVisualChild<System.Windows.Controls.ContentPresenter>();
            var root = presenter != null && System.Windows.Media.VisualTreeHelper.GetChildrenCount(presenter) > 0 ? System.Windows.Media.VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement : null;
            return root != null && VisualStateManager.GoToElementState(root, state, useTransitions);
        }
    }
}
