// Stand-in for the CAD host's UI framework, Autodesk.Windows: ribbon items, their collections
// and controls, the component manager and the task dialog. Plain: properties keep what is set,
// collections hold what is added.
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.Windows
{
    public class RibbonItem : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// In this stub, only RibbonMenuItem.IsChecked calls this. Every other property setter
        /// raises no PropertyChanged, unlike the host's ribbon items, whose properties notify bound
        /// controls.
        /// </summary>
        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));

        public string Id { get; set; }
        public string UID { get; set; }
        public string Text { get; set; }
        public double Width { get; set; } = double.NaN;
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public object ToolTip { get; set; }
        public object SourceObject { get; set; }
        public Uri HelpSource { get; set; }
        public string HelpTopic { get; set; }
        public bool IsToolTipEnabled { get; set; } = true;

        // The ribbon copies an item (to a panel's flyout, a floating panel); here, its common state.
        public virtual void CopyFrom(RibbonItem source)
        {
            Id = source.Id;
            Text = source.Text;
            IsVisible = source.IsVisible;
            IsEnabled = source.IsEnabled;
            ToolTip = source.ToolTip;
        }
    }

    public class RibbonCommandItem : RibbonItem, ICloneable
    {
        public const string IsCheckedPropertyName = "IsChecked";
        public ICommand CommandHandler { get; set; }
        public object CommandParameter { get; set; }
        public object Clone() => MemberwiseClone();
    }

    public class RibbonCommandItemCollection : ObservableCollection<RibbonCommandItem>
    {
    }

    public enum RibbonItemSize { Standard, Large }

    public class RibbonButton : RibbonCommandItem
    {
        public bool ShowText { get; set; } = true;
        public System.Windows.Controls.Orientation Orientation { get; set; }
        public RibbonItemSize Size { get; set; }
    }

    public class RibbonPanelBreak : RibbonItem { }

    public class RibbonRowBreak : RibbonItem { }

    public class RibbonRowPanel : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();

        public void CopyFrom(RibbonRowPanel source)
        {
            Id = source.Id;
            SourceObject = source.SourceObject;
            Items.Clear();
            Items.CopyFrom(source.Items);
        }
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public RibbonCommandItem DialogLauncher { get; set; }
        public object SourceObject { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();

        public void CopyFrom(RibbonPanelSource source)
        {
            Id = source.Id;
            Items.Clear();
            Items.CopyFrom(source.Items);
        }
    }

    public class RibbonPanel
    {
        public bool IsVisible { get; set; } = true;
        public bool IsFloating { get; set; }
        public bool IsCollapsed { get; set; }
        public bool IsPinned { get; set; }
        public string UID { get; set; }
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public bool IsContextualTab { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsActive { get; set; }
        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();
    }

    [Flags]
    public enum RibbonLockModes { None = 0, FloatingPanels = 1, DockedPanels = 2 }

    public class RibbonControl : Control
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
        public bool ShowPanelTitleInHorizontalRibbon { get; set; } = true;
        public bool ShowPanelTitleInVerticalRibbon { get; set; } = true;
        public Autodesk.Internal.Windows.RibbonAutoHideMode AutoHideMode { get; set; }
        public Autodesk.Internal.Windows.RibbonAutoHideMode CurrentAutoHideMode => AutoHideMode;
        public RibbonTab ActiveTab { get; set; }
        public RibbonTab FindTab(string id) => System.Linq.Enumerable.FirstOrDefault(Tabs, tab => string.Equals(tab.Id, id, StringComparison.OrdinalIgnoreCase));
        public RibbonLockModes LockMode { get; set; }
    }

    public class RibbonMenuItem : RibbonButton
    {
        private bool isChecked;
        public object Tag { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();

        public bool IsChecked
        {
            get { return isChecked; }
            set { if (isChecked == value) return; isChecked = value; OnPropertyChanged(IsCheckedPropertyName); }
        }

        public bool IsCheckable { get; set; }
    }

    public class ApplicationMenuItem : RibbonMenuItem
    {
    }

    public class RibbonToggleButton : RibbonButton
    {
    }

    public class RibbonMenuButton : RibbonButton
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        /// <summary>
        /// Nothing in this stub opens a drop-down, so this event is never raised; the host raises
        /// it when the list opens.
        /// </summary>
        public event EventHandler<EventArgs> DropDownOpened;
    }

    public enum RibbonListButtonSynchronizeOption { None }

    // What a command of an items control gets: the control and the property holding its current item.
    public class ItemsControlCommandParameter
    {
        public System.Windows.DependencyObject Control { get; set; }
        public System.Windows.DependencyProperty CurrentProperty { get; set; }
    }

    // A drop-down list of ribbon items; Current is the chosen one.
    public class RibbonCombo : RibbonItem
    {
        public object Current { get; set; }
        /// <summary>
        /// This is never raised here, since no list is ever shown.
        /// </summary>
        public event EventHandler<EventArgs> DropDownClosed;
    }

    public class RibbonGallery : RibbonCombo
    {
    }

    public class RibbonSlider : RibbonItem
    {
    }

    // A spin box; the text it shows and reads goes through ConvertToString/ConvertFromString.
    public class RibbonSpinner : RibbonItem
    {
        protected virtual string ConvertToString(object value, System.Globalization.CultureInfo culture) => Convert.ToString(value, culture);
        protected virtual object ConvertFromString(string text, System.Globalization.CultureInfo culture) => text;
    }

    // A command a gallery runs for an item.
    public interface IGalleryCommand
    {
    }

    public class RibbonListButton : RibbonButton
    {
        public RibbonListButtonSynchronizeOption SynchronizeOption { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonSplitButton : RibbonListButton
    {
        public RibbonItem Current { get; set; }
    }

    // The help an item's tooltip opens on F1, as attached properties of its content.
    public static class ToolTipHelpService
    {
        public static readonly System.Windows.DependencyProperty HelpSourceProperty =
            System.Windows.DependencyProperty.RegisterAttached("HelpSource", typeof(Uri), typeof(ToolTipHelpService));
        public static readonly System.Windows.DependencyProperty HelpTopicProperty =
            System.Windows.DependencyProperty.RegisterAttached("HelpTopic", typeof(string), typeof(ToolTipHelpService));
    }

    public class RibbonSeparator : RibbonItem
    {
    }

    public class RibbonItemCollection : ObservableCollection<RibbonItem>
    {
        public void CopyFrom(System.Collections.Generic.IEnumerable<RibbonItem> items)
        {
            foreach (RibbonItem item in items) Add(item);
        }
    }

    public class RibbonItemControl : ContentControl
    {
    }

    public enum TaskDialogNotification { Created, ButtonClicked, HyperLinkClicked }

    public class TaskDialogCallbackArgs : EventArgs
    {
        public TaskDialogNotification Notification { get; set; }
    }

    // The task dialog while it is shown.
    public class ActiveTaskDialog
    {
    }

    // A task dialog read from the host's dialog file by id. Plain: no window of its own, so
    // showing it answers Cancel (2).
    public class TaskDialog
    {
        public static ImageSource DefaultWindowIcon { get; set; }
        public static Autodesk.Internal.Windows.HideableDialogSettingsDictionary HideableDialogSettingsDictionary { get; } = new Autodesk.Internal.Windows.HideableDialogSettingsDictionary();
        public System.Drawing.Icon CustomMainIcon { get; set; }

        /// <summary>
        /// Both overloads ignore the file, the id and the values and give an empty dialog.
        /// </summary>
        public static TaskDialog CreateFromFile(string source, string id) => new TaskDialog();
        public static TaskDialog CreateFromFile(string source, string id, System.Collections.Generic.IDictionary<string, string> values) => new TaskDialog();
        public int Show(IntPtr owner) => 2;
    }

    public enum QuickAccessToolBarLocation { Ribbon, Floating }

    // The quick access toolbar's items and its overflow button.
    public class QuickAccessToolBarSource
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public RibbonItem OverflowButton { get; } = new RibbonButton();
    }

    public static class ComponentManager
    {
        public static QuickAccessToolBarSource QuickAccessToolBar { get; } = new QuickAccessToolBarSource();
        public static QuickAccessToolBarLocation QuickAccessToolBarLocation { get; set; }
        public static IntPtr ApplicationWindow { get; set; }
        public static RibbonControl Ribbon { get; set; }
        public static PaletteMgr InfoCenterPaletteManager { get; } = new PaletteMgr();
        public static InfoToolbar InfoCenterToolBar { get; private set; }
        public static object InfoCenterToolBarHost { get; private set; }

        /// <summary>
        /// Both Create methods ignore the parent window and the connector and only make a bare
        /// toolbar. InfoCenterToolBarHost is never set, while the host builds the info center under
        /// the given parent window.
        /// </summary>
        public static void CreateInfoCenter(IntPtr parent, ICommunicationCenterConnector connector)
        {
            InfoCenterToolBar = new InfoToolbar();
        }

        public static void CreateExchangeInfoCenter(IntPtr parent, ICommunicationCenterConnector connector)
        {
            InfoCenterToolBar = new InfoToolbar();
        }

        /// <summary>
        /// This body is empty, so no window opens.
        /// </summary>
        public static void ShowClicUI() { }
    }
}
