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
            // The states belong to the element that shows this item. The result of GoToState
            // becomes the return value, so a state with no matching visual state, or an item that
            // is not shown, is reported as unhandled.
            FrameworkElement element = StatusBarService.GetItemContainer(this);
            return element != null && VisualStateManager.GoToState(element, state, useTransitions);
        }
    }
}
