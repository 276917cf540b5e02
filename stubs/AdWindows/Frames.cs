// Stand-in for the CAD host's UI framework, Autodesk.Internal.Windows: the floating frame with its
// command buttons, and the ribbon's composite and placeholder items. Plain: a frame is an empty
// window holding its buttons.
using System.Windows;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows
{
    public class FloatingFrame : Window
    {
        public RibbonCommandItemCollection FrameButtons { get; } = new RibbonCommandItemCollection();
        protected virtual void OnFrameButtonCommand(object parameter) { }
        protected virtual void Expand() { }
        protected virtual void Contract() { }
    }

    public enum RibbonAutoHideMode { None, Focus, Toggle }

    // Where a ribbon item that sends a command string lives.
    public enum RibbonItemHost { None, Ribbon, Core, AWI, PropertyPalette }

    public class RibbonCompositeItem : RibbonItem { }

    // A ribbon tooltip with the help it opens on F1.
    public class ToolTip : System.Windows.Controls.ToolTip
    {
        public System.Uri HelpSource { get; set; }
        public string HelpTopic { get; set; }
    }

    public class RibbonPlaceholder : RibbonItem { }

    // The settings of a dialog the user may hide ("do not show again").
    public class HideableDialogSettings
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Category { get; set; }
        public string Application { get; set; }
    }

    // The hidden dialogs, by id, with the answer each gives while hidden.
    public class HideableDialogSettingsDictionary
    {
        private readonly System.Collections.Generic.Dictionary<string, HideableDialogSettings> settings = new System.Collections.Generic.Dictionary<string, HideableDialogSettings>();
        private readonly System.Collections.Generic.Dictionary<string, int> results = new System.Collections.Generic.Dictionary<string, int>();

        public bool ContainsKey(string id) => settings.ContainsKey(id);
        public void Add(HideableDialogSettings dialog) => settings[dialog.Id] = dialog;
        public void Remove(string id) { settings.Remove(id); results.Remove(id); }
        public void SetResult(string id, int result) => results[id] = result;
        public int GetResult(string id) => results.TryGetValue(id, out int result) ? result : 0;
    }

    // The list of hidden dialogs that the user may show again; Save keeps the choices.
    public class HideableDialogSettingsControl : System.Windows.Controls.Control
    {
        public string DefaultApplication { get; set; }
        public void Save() { }
    }

    // The floating frame of a ribbon panel.
    public class RibbonPanelFrame : FloatingFrame { }
}

namespace Autodesk.Internal.Windows
{
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public enum AdornerPosition { CenterTopLeft, CenterTopRight, CenterBottomLeft, CenterBottomRight }

    // An adorner that shows one element, centred on a corner of the adorned element.
    public class FrameworkElementAdorner : Adorner
    {
        private FrameworkElement child;

        public FrameworkElementAdorner(UIElement adornedElement) : base(adornedElement) { }

        public AdornerPosition ChildPosition { get; set; }

        public FrameworkElement Child
        {
            get { return child; }
            set
            {
                if (child != null) RemoveVisualChild(child);
                child = value;
                if (child != null) AddVisualChild(child);
            }
        }

        protected override int VisualChildrenCount => child == null ? 0 : 1;
        protected override Visual GetVisualChild(int index) => child;

        protected override Size MeasureOverride(Size constraint)
        {
            child?.Measure(constraint);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (child == null) return finalSize;
            Size size = child.DesiredSize;
            bool right = ChildPosition == AdornerPosition.CenterTopRight || ChildPosition == AdornerPosition.CenterBottomRight;
            bool bottom = ChildPosition == AdornerPosition.CenterBottomLeft || ChildPosition == AdornerPosition.CenterBottomRight;
            double x = (right ? finalSize.Width : 0) - size.Width / 2;
            double y = (bottom ? finalSize.Height : 0) - size.Height / 2;
            child.Arrange(new Rect(new Point(x, y), size));
            return finalSize;
        }
    }

    // The notification badge; its shape is a small red dot.
    public class Badge
    {
        private FrameworkElement mShape = new Ellipse { Width = 10, Height = 10, Fill = Brushes.Red };
    }
}
