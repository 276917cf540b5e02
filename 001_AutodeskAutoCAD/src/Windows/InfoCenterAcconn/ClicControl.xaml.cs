using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.AutoCAD.Windows.InfoCenterAcconn
{
    /// <summary>
    /// The CLIC button of the info center toolbar: a badge image and a text, drawn with the
    /// normal brushes, and with the hover brushes while the mouse is over it. UserData is the
    /// action sent back when it is clicked.
    /// </summary>
    public partial class ClicControl : UserControl
    {
        public static readonly DependencyProperty ClicBackgroundBrushProperty = DependencyProperty.Register("ClicBackgroundBrush", typeof(Brush), typeof(ClicControl));
        public static readonly DependencyProperty ClicBorderBrushProperty = DependencyProperty.Register("ClicBorderBrush", typeof(Brush), typeof(ClicControl));
        public static readonly DependencyProperty ClicForegroundBrushProperty = DependencyProperty.Register("ClicForegroundBrush", typeof(Brush), typeof(ClicControl));

        public ClicControl()
        {
            InitializeComponent();
            mButton.MouseEnter += (s, e) => ShowBrushes(true);
            mButton.MouseLeave += (s, e) => ShowBrushes(false);
        }

        public string UserData { get; set; }

        public Brush ClicBackgroundBrush
        {
            get { return (Brush)GetValue(ClicBackgroundBrushProperty); }
            set { SetValue(ClicBackgroundBrushProperty, value); }
        }

        public Brush ClicBorderBrush
        {
            get { return (Brush)GetValue(ClicBorderBrushProperty); }
            set { SetValue(ClicBorderBrushProperty, value); }
        }

        public Brush ClicForegroundBrush
        {
            get { return (Brush)GetValue(ClicForegroundBrushProperty); }
            set { SetValue(ClicForegroundBrushProperty, value); }
        }

        public Brush ClicHoverBackgroundBrush { get; set; }
        public Brush ClicHoverBorderBrush { get; set; }
        public Brush ClicHoverForegroundBrush { get; set; }

        // SetCurrentValue keeps the XAML bindings, so later changes of the normal brushes show.
        private void ShowBrushes(bool hover)
        {
            mButton.SetCurrentValue(Control.BackgroundProperty, hover ? ClicHoverBackgroundBrush : ClicBackgroundBrush);
            mButton.SetCurrentValue(Control.BorderBrushProperty, hover ? ClicHoverBorderBrush : ClicBorderBrush);
            mButton.SetCurrentValue(Control.ForegroundProperty, hover ? ClicHoverForegroundBrush : ClicForegroundBrush);
        }
    }
}
