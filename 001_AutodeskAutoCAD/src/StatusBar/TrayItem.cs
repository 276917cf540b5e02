using System.Windows;
using System.Windows.Media;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.StatusBar
{
    /// <summary>
    /// An icon in the status bar's tray. A state named "Image.&lt;name&gt;" shows the state image
    /// of that name; AllowsAnimation lets its template play the animation of the next state once.
    /// </summary>
    public class TrayItem : StatusBarItem
    {
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(TrayItem), new PropertyMetadata(null));

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public bool AllowsAnimation { get; set; }

        protected override bool OnStateChanged(string state, object parameter)
        {
            const string imageState = "Image.";
            if (state != null && state.StartsWith(imageState, StringComparison.Ordinal))
                return SetActiveStateImage(state.Substring(imageState.Length));
            return false;
        }

        /// <summary>
        /// Shows the state image the resources hold under the name; false when there is none.
        /// </summary>
        protected bool SetActiveStateImage(string name)
        {
            var stateImage = Module.Resources[name] as TrayItemStateImage;
            if (stateImage == null)
                return false;
            Image = stateImage.Image;
            return true;
        }
    }

    /// <summary>
    /// A tray item of the host's (Application.StatusBar) in the bar's tray: its icon and tooltip;
    /// a click goes back to it, and its balloons show as BubbleWindows at the item.
    /// </summary>
    internal class HostTrayItem : TrayItem
    {
        readonly Autodesk.AutoCAD.Windows.TrayItem mHostItem;

        public HostTrayItem(Autodesk.AutoCAD.Windows.TrayItem hostItem)
        {
            mHostItem = hostItem;
            ToolTip = hostItem.ToolTipText;
            if (hostItem.Icon != null)
                Image = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(hostItem.Icon.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            hostItem.BubbleWindowShown += window => StatusBarService.ShowBubbleWindow(new BubbleWindow
            {
                Title = window.Title,
                Text = window.Text,
                Description = window.Text2,
                Hyperlink = window.HyperLink,
                Hypertext = window.HyperText,
            }, this);
        }

        public override void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            mHostItem.OnMouseDown(new StatusBarMouseDownEventArgs());
            base.OnMouseDown(sender, e);
        }
    }
}
