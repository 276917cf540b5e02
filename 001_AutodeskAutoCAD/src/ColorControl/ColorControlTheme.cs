/*
 * Holds the look of the color control as a set of WPF dependency properties. The styles cover the
 * buttons, the "more colors" button and the special-color list items, and the brushes cover the
 * popup's background, border, separator and text. Because each value is registered with the
 * property system, XAML can bind to a theme object and set its values, and bound elements pick up
 * changes. Every property defaults to null except the popup text color, which defaults to a black
 * brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ColorControl
{
    public class ColorControlTheme : DependencyObject
    {
        public static readonly DependencyProperty ButtonStyleProperty = DependencyProperty.Register("ButtonStyle", typeof(Style), typeof(ColorControlTheme), new UIPropertyMetadata(null));
        public Style ButtonStyle
        {
            get { return (Style)GetValue(ButtonStyleProperty); }
            set { SetValue(ButtonStyleProperty, value); }
        }

        public static readonly DependencyProperty PopupBackgroundBrushProperty = DependencyProperty.Register("PopupBackgroundBrush", typeof(Brush), typeof(ColorControlTheme), new UIPropertyMetadata(null));
        public Brush PopupBackgroundBrush
        {
            get { return (Brush)GetValue(PopupBackgroundBrushProperty); }
            set { SetValue(PopupBackgroundBrushProperty, value); }
        }

        public static readonly DependencyProperty PopupBorderBrushProperty = DependencyProperty.Register("PopupBorderBrush", typeof(Brush), typeof(ColorControlTheme), new UIPropertyMetadata(null));
        public Brush PopupBorderBrush
        {
            get { return (Brush)GetValue(PopupBorderBrushProperty); }
            set { SetValue(PopupBorderBrushProperty, value); }
        }

        /// <summary>
        /// Despite the "Color" in its name, this property is registered as a Brush, so XAML must
        /// assign a brush rather than a Color.
        /// </summary>
        public static readonly DependencyProperty PopupSeparatorColorProperty = DependencyProperty.Register("PopupSeparatorColor", typeof(Brush), typeof(ColorControlTheme), new UIPropertyMetadata(null));
        public Brush PopupSeparatorColor
        {
            get { return (Brush)GetValue(PopupSeparatorColorProperty); }
            set { SetValue(PopupSeparatorColorProperty, value); }
        }

        /// <summary>
        /// One static brush serves as the default text brush for every theme instance that does not
        /// set PopupTextColor itself, so the popup text is black rather than null by default.
        /// </summary>
        private static SolidColorBrush mDefaultTextColor = new SolidColorBrush(System.Windows.Media.Colors.Black);
        public static readonly DependencyProperty PopupTextColorProperty = DependencyProperty.Register("PopupTextColor", typeof(Brush), typeof(ColorControlTheme), new UIPropertyMetadata(mDefaultTextColor));
        public Brush PopupTextColor
        {
            get { return (Brush)GetValue(PopupTextColorProperty); }
            set { SetValue(PopupTextColorProperty, value); }
        }

        public static readonly DependencyProperty MoreColorsButtonStyleProperty = DependencyProperty.Register("MoreColorsButtonStyle", typeof(Style), typeof(ColorControlTheme), new UIPropertyMetadata(null));
        public Style MoreColorsButtonStyle
        {
            get { return (Style)GetValue(MoreColorsButtonStyleProperty); }
            set { SetValue(MoreColorsButtonStyleProperty, value); }
        }

        public static readonly DependencyProperty SpecialColorListBoxItemStyleProperty = DependencyProperty.Register("SpecialColorListBoxItemStyle", typeof(Style), typeof(ColorControlTheme), new UIPropertyMetadata(null));
        public Style SpecialColorListBoxItemStyle
        {
            get { return (Style)GetValue(SpecialColorListBoxItemStyleProperty); }
            set { SetValue(SpecialColorListBoxItemStyleProperty, value); }
        }
    }
}
