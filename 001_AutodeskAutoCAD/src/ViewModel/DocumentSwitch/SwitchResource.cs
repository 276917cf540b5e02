/*
 * Builds the layout bar's pop-up menu. Each entry is a SwitchContentControl whose click raises
 * ApplicationCommands.NotACommand with the entry's CommandUIItem. The popup's own command binding
 * catches that command, closes the popup and passes the item to the menu data to run.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.AutoCAD.ViewModel.LayoutSwitch;

namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    /// <summary>
    /// The popups the switch bars open.
    /// </summary>
    internal static class SwitchResource
    {
        /// <summary>
        /// A popup at the pointer listing the menu's entries; choosing one closes it and runs the
        /// entry.
        /// </summary>
        internal static Popup MenuPopup(LayoutMenuData data)
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(CommandUIItem.Text)));
            text.SetValue(FrameworkElement.MarginProperty, new Thickness(8, 3, 8, 3));

            var entry = new FrameworkElementFactory(typeof(SwitchContentControl));
            // A Binding with no path sets the content to the CommandUIItem itself, so the click's
            // command parameter is that item.
            entry.SetBinding(ContentControl.ContentProperty, new Binding());
            // A disabled element gets no mouse input in WPF, so a disabled entry raises no
            // command.
            entry.SetBinding(UIElement.IsEnabledProperty, new Binding(nameof(CommandUIItem.IsEnabled)));
            entry.SetValue(ContentControl.ContentTemplateProperty, new DataTemplate { VisualTree = text });

            // The popup opens at the pointer, and because StaysOpen is false it closes on a click
            // outside it.
            var popup = new Popup
            {
                Placement = PlacementMode.MousePoint,
                StaysOpen = false,
                Child = new Border
                {
                    Background = SystemColors.MenuBrush,
                    BorderBrush = SystemColors.ActiveBorderBrush,
                    BorderThickness = new Thickness(1),
                    Child = new ItemsControl { ItemsSource = data, ItemTemplate = new DataTemplate { VisualTree = entry } },
                },
            };
            popup.CommandBindings.Add(new CommandBinding(ApplicationCommands.NotACommand, (sender, e) =>
            {
                // Any other parameter is ignored and the popup stays open.
                if (e.Parameter is CommandUIItem item)
                {
                    // The popup closes before the entry runs.
                    popup.IsOpen = false;
                    data.Execute(item);
                }
            }));
            return popup;
        }
    }
}
