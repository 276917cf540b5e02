/*
 * Drives a context menu for automatic numbering in the in-place text editor. IsRedo chooses
 * between two layouts: the undo layout shows Start, Continue and Undo, and the redo layout shows
 * only Redo, which is visible when automatic lists are on. Each refresh reads AutoListEnabled and
 * NumberingEnabled from the current editor. Undo switches the menu to the redo layout and Redo
 * switches it back, so the two alternate. The Stop item flips between a stop label and an enable
 * label, turning automatic lists off and undoing, or on and redoing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using TextIPEUtils = Autodesk.AutoCAD.Internal.TextIPEUtils;

namespace Autodesk.AutoCAD.ViewModel.TextIPEControl
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class TextIPENumberingCtrl : UserControl
    {
        public TextIPENumberingCtrl()
        {
            InitializeComponent();
            // Starting with IsStop set to true makes the first click on the Stop item a stop.
            IsStop = true;
        }

        #region private attributes & methods
        private bool IsRedo { get; set; }

        private bool IsStop { get; set; }

        /// <summary>
        /// Always returns true, and the menu is rebuilt at once.
        /// </summary>
        public bool setMenuItemStatus(bool bIsRedo)
        {
            IsRedo = bIsRedo;
            refreshMenuItems();

            return true;
        }

        /// <summary>
        /// For example, with IsRedo true, AutoListEnabled true and NumberingEnabled false, Redo is
        /// visible but disabled, and the Stop item shows the stop label.
        /// </summary>
        private void refreshMenuItems()
        {
            //for the menuItem "Stop...", we enable it only when the numbering is also enabled
            menuStop.IsEnabled = isNumberingEnabled();

            //"redo" and "undo" are mutex
            if (IsRedo)
            {
                menuStart.Visibility = System.Windows.Visibility.Collapsed;
                menuStart.IsEnabled = false;
                menuContinue.Visibility = System.Windows.Visibility.Collapsed;
                menuContinue.IsEnabled = false;
                menuUndo.Visibility = System.Windows.Visibility.Collapsed;
                menuUndo.IsEnabled = false;

                menuRedo.Visibility = isAutomaticEnabled() ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                menuRedo.IsEnabled = (isAutomaticEnabled() && isNumberingEnabled());
                // In the redo layout the Stop label follows AutoListEnabled.
                stop_or_enable(isAutomaticEnabled());
            }
            else
            {
                menuRedo.Visibility = System.Windows.Visibility.Collapsed;
                menuRedo.IsEnabled = false;

                menuStart.Visibility = System.Windows.Visibility.Visible;
                menuStart.IsEnabled = isNumberingEnabled();
                menuContinue.Visibility = System.Windows.Visibility.Visible;
                menuContinue.IsEnabled = isNumberingEnabled();
                menuUndo.Visibility = System.Windows.Visibility.Visible;
                menuUndo.IsEnabled = isNumberingEnabled();
                
                // The undo layout always shows the stop label.
                stop_or_enable(true);
            }
        }

        private bool isAutomaticEnabled()
        {
            return InplaceTextEditor.Current.AutoListEnabled;
        }

        private bool isNumberingEnabled()
        {
            return InplaceTextEditor.Current.NumberingEnabled;
        }
        #endregion

        #region wpf callback functions
        private void MI_Start_Auto_Numbering_Click(object sender, RoutedEventArgs e)
        {
            TextIPEUtils.RestartAutoNumbering();
        }

        private void MI_Continue_Auto_Numbering_Click(object sender, RoutedEventArgs e)
        {
            TextIPEUtils.ContinueAutoNumbering();
        }

        private void stop_or_enable(bool is_stop)
        {
            IsStop = is_stop;
            // The label comes from the resource keys MI_STOP_AUTO_BN and MI_ENABLE_AUTO_BN.
            menuStop.Header = ResxResource.GetString(is_stop ? "MI_STOP_AUTO_BN" : "MI_ENABLE_AUTO_BN");
        }

        private void MI_Undo_Auto_Numbering_Click(object sender, RoutedEventArgs e)
        {
            TextIPEUtils.UndoAutoNumbering();
            //At most three steps are allowed: Start, Undo and Redo
            IsRedo = true;
            // After Undo, only Redo is offered.
            refreshMenuItems();
        }

        private void MI_Redo_Auto_Numbering_Click(object sender, RoutedEventArgs e)
        {
            TextIPEUtils.RedoAutoNumbering();
            //At most three steps are allowed: Start, Undo and Redo
            IsRedo = false;
            refreshMenuItems();
        }

        /// <summary>
        /// Each click flips IsStop. The Undo or Redo handler called afterwards refreshes the menu,
        /// and in the redo layout that refresh sets the label again from AutoListEnabled.
        /// </summary>
        private void MI_Stop_Auto_Bullets_and_Numbering_Click(object sender, RoutedEventArgs e)
        {
            if (IsStop)
            {
                stop_or_enable(false);
                // The flag is cleared before the undo runs.
                Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.InplaceTextEditor.IsAutoListEnabled = false;
                MI_Undo_Auto_Numbering_Click(sender, e);
            }
            else
            {
                stop_or_enable(true);
                Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.InplaceTextEditor.IsAutoListEnabled = true;
                MI_Redo_Auto_Numbering_Click(sender, e);
            }
        }
        #endregion
    }
}
