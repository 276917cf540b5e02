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
}
