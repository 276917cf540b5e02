/*
 * A WPF progress bar that looks up its default style by its own type and adds an IsSleeping
 * dependency property, false by default, which LiveProgressBar sets after its sleep delay and
 * clears on wake-up.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.StatusBar
{
    class ProgressBar : System.Windows.Controls.ProgressBar
    {
        public static readonly DependencyProperty IsSleepingProperty;

        static ProgressBar()
        {
            IsSleepingProperty = DependencyProperty.Register("IsSleeping", typeof(bool), typeof(ProgressBar), new PropertyMetadata(false));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressBar), new FrameworkPropertyMetadata(typeof(ProgressBar)));
        }

        public bool IsSleeping
        {
            get { return (bool)GetValue(IsSleepingProperty); }
            set { SetValue(IsSleepingProperty, value); }
        }
    }
}
