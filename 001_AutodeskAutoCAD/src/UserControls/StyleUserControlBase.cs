using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.AutoCAD.UserControls
{
    // Base class of all usercontrols.  Implements modifications to the Tab key to make it
    // more like the Tab key on dialog boxes.
    class StyleUserControlBase : UserControl
    {
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Get the TextBox from which the event originated
            if ((e.OriginalSource is TextBox) && 
                (e.Key == Key.Tab))
            {
                // Reached only for Tab from a TextBox. Multi-line boxes keep default handling, and
                // because the else is skipped, base handling is skipped too.
                TextBox tb = e.OriginalSource as TextBox;
                // Make sure it doesn't accept Enter
                if (tb.AcceptsReturn == false)
                {
                    // Set hanlded to true and Move focus to the next item
                    e.Handled = true;
                    // Marking the event handled first stops the TextBox from receiving the Tab
                    // itself.
                    tb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
            else
                base.OnPreviewKeyDown(e);
        }
    }
}
