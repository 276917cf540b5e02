using System.Windows;
using System.Windows.Input;

namespace Autodesk.AutoCAD.StatusBar
{


    /// <summary>
    /// Defines a pane in the status bar that behaves like a type of command button that becomes checked when clicked.
    /// It can be roughly considered to be a checkbox with a configurable loom when checked 
    /// </summary>
    /// <className version="1.0" group="Pane"/>

    public class MenuItem : StatusBarItem
    {
        /// <summary>
        /// Defaults to false. Every change to the value runs OnIsCheckedChanged below, including
        /// changes made by bindings or styles.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
           DependencyProperty.Register("IsChecked", typeof(bool), typeof(MenuItem),
            new PropertyMetadata(false, OnIsCheckedChanged));

        public static readonly DependencyProperty CheckedImageProperty =
            DependencyProperty.Register("CheckedImage", typeof(
                System.Windows.Media.ImageSource), typeof(MenuItem),
                    new UIPropertyMetadata(null));
        /// <summary>
        /// Gets or sets a flag to indicate the checked state of the Statusbar Menu item
        /// **This is a dependency property
        /// </summary>
        /// <value>true to check the item , otherwise false</value>
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image to display on the statusbar when the item is checked
        /// **This is a dependency property
        /// </summary>
        /// <value>The image to display as an ImageSource object</value>
        public System.Windows.Media.ImageSource CheckedImage
        {
            get { return (System.Windows.Media.ImageSource)GetValue(CheckedImageProperty); }
            set { SetValue(CheckedImageProperty, value); }
        }

        /// <summary>
        /// Menu item do not support context menus. Don't do anything on a right click we simply consume the event
        /// </summary>
        /// <param name="sender">object sending the event (Not used)</param>
        /// <param name="e">MouseButtonEventArgs of the right mouse event ( Not used)</param>
        public sealed override void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// The dependency property system requires a static callback. It receives the owning object
        /// and forwards the change to the instance hook.
        /// </summary>
        private static void OnIsCheckedChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // If the sender is not a MenuItem, the change is ignored.
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
                return;

            // notify that the checked state has changed
            menuItem.OnIsCheckedChanged();
        }

        /// <summary>
        /// Override this in derived items to react to a change of checked state; the base does
        /// nothing. It runs after the new value is stored, so IsChecked already returns the new
        /// state.
        /// </summary>
        protected virtual void OnIsCheckedChanged()
        {
        }
    }
}
