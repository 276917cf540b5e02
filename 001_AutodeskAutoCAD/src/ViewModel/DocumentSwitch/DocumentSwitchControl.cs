using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    /// <summary>
    /// The tab strip of a switch bar: its items show in SwitchContentControls, which can be
    /// dragged to reorder the tabs.
    /// </summary>
    internal class SwitchItemsControl : ItemsControl
    {
        protected override DependencyObject GetContainerForItemOverride() => new SwitchContentControl();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is SwitchContentControl;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var advisor = new TabDragDropAdvisor(this);
            DragDropManager.SetDragSourceAdvisor(element, advisor);
            DragDropManager.SetDropTargetAdvisor(element, advisor);
        }
    }

    /// <summary>
    /// The file tab bar: a list of every open drawing and a tab for each drawing the width holds.
    /// A click on a tab makes its drawing active.
    /// </summary>
    internal class DocumentSwitchControl : UserControl
    {
        public DocumentSwitchControl()
        {
            DataContext = FileTabsData.Instance;

            var title = new FrameworkElementFactory(typeof(TextBlock));
            title.SetBinding(TextBlock.TextProperty, new Binding(nameof(WindowData.Title)));
            title.SetValue(FrameworkElement.MarginProperty, new Thickness(8, 3, 8, 3));
            var tabTemplate = new DataTemplate { VisualTree = title };

            var tabs = new SwitchItemsControl { ItemTemplate = tabTemplate, ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(StackPanel))) };
            tabs.ItemsPanel.VisualTree.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            tabs.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(FileTabsData.TabsCollection)));
            tabs.CommandBindings.Add(new System.Windows.Input.CommandBinding(System.Windows.Input.ApplicationCommands.NotACommand,
                (sender, e) => { if (e.Parameter is WindowData data) data.IsSelected = true; }));

            var list = new DocumentSwitchDropDownComboBox { ItemTemplate = tabTemplate, Width = 24 };
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(FileTabsData.DropDownCollection)));
            list.SelectionChanged += (sender, e) => { if (list.SelectedItem is WindowData data) data.IsSelected = true; };

            var bar = new DockPanel();
            DockPanel.SetDock(list, Dock.Right);
            bar.Children.Add(list);
            bar.Children.Add(tabs);
            Content = bar;
        }
    }
}
