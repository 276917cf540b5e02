using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.Internal.Windows
{
    /// <summary>
    /// Base of the assembly's styled tooltips. Once F1 has opened help for what the pointer rests
    /// on, the open tooltip closes.
    /// </summary>
    public class QuadatorToolTip : ToolTip
    {
        static QuadatorToolTip sOpenToolTip;

        public static void SetToolTipProcessedHelp(bool processed)
        {
            if (processed && sOpenToolTip != null)
                sOpenToolTip.IsOpen = false;
        }

        protected override void OnOpened(RoutedEventArgs e)
        {
            base.OnOpened(e);
            sOpenToolTip = this;
        }

        protected override void OnClosed(RoutedEventArgs e)
        {
            base.OnClosed(e);
            if (sOpenToolTip == this)
                sOpenToolTip = null;
        }
    }

    /// <summary>
    /// How a PropertyToolTip row formats its value.
    /// </summary>
    public enum PropertyType
    {
        Auto,
        Distance,
        Angle,
        LineWeight,
    }
}
