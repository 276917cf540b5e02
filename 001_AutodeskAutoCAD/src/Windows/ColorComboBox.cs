/*
 * Keeps a two-way bindable CurrentColor in step with the selected ColorItem, so a binding on
 * CurrentColor receives each colour the user picks.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// A drop-down of colour items whose CurrentColor follows the chosen item.
    /// </summary>
    public class ColorComboBox : ComboBox
    {
        public static readonly DependencyProperty CurrentColorProperty =
            DependencyProperty.Register("CurrentColor", typeof(Autodesk.AutoCAD.Colors.Color), typeof(ColorComboBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Autodesk.AutoCAD.Colors.Color CurrentColor
        {
            get { return (Autodesk.AutoCAD.Colors.Color)GetValue(CurrentColorProperty); }
            set { SetValue(CurrentColorProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // A cleared selection, or an item that is not a ColorItem, leaves CurrentColor at its
            // last value.
            if (SelectedItem is ColorItem item)
                CurrentColor = item.QuadatorColor;
        }
    }
}
