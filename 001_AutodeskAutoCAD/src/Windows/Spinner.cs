/*
 * Numeric up/down control built from template parts named buttonSpinUp, buttonSpinDown and
 * textBox. The buttons add or subtract Increment from Value, and Enter in the text box parses its
 * text into Value. Every Value assignment is coerced into the Minimum to Maximum range. Text is
 * pushed into the template TextBox whenever it changes, and the box reverts to Text when it loses
 * focus. The parts are found in OnApplyTemplate, so nothing reaches the text box before the
 * template is applied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.AutoCAD.Windows
{
    internal class Spinner : Control
    {
        #region Members

        public static DependencyProperty MaximumProperty;
        public static DependencyProperty MinimumProperty;
        public static DependencyProperty IncrementProperty;
        public static DependencyProperty ValueProperty;
        public static DependencyProperty TextProperty;
        public static DependencyProperty ImageProperty;

        private TextBox mTextBox;
        private RepeatButton mUpButton;
        private RepeatButton mDownButton;

        #endregion

        #region Constructor

        /// <summary>
        /// Registers the properties once per type; overriding the default style key makes the theme
        /// style for Spinner supply the template.
        /// </summary>
        static Spinner()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Spinner), new FrameworkPropertyMetadata(typeof(Spinner)));

            // Minimum and Maximum both default to 0, so Value is coerced to 0 until a range is
            // set.
            MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(Spinner), new PropertyMetadata(0.0));

            MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(Spinner), new PropertyMetadata(0.0));

            // Coercion runs on each Value set. Example: Minimum 0, Maximum 10, Increment 2, Value
            // 9; pressing Up gives 11, which is stored as 10.
            ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Spinner), new PropertyMetadata(0.0, null, OnCoerceValue));

            IncrementProperty = DependencyProperty.Register("Increment", typeof(double), typeof(Spinner), new PropertyMetadata(0.0));

            // Changes affect layout and are pushed into the template TextBox through
            // OnTextChanged.
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Spinner), new FrameworkPropertyMetadata(string.Empty,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender, OnTextChanged));

            ImageProperty = DependencyProperty.Register("Image", typeof(ImageSource), typeof(Spinner), new PropertyMetadata(null));
        }

        private static void OnTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Spinner spin = sender as Spinner;
            if (spin == null)
                return;

            // A null new value leaves the template TextBox unchanged.
            string text = e.NewValue as string;

            if (text != null)
            {
                spin.SetText(text);
            }
        }

        private static object OnCoerceValue(DependencyObject sender, object value)
        {
            Spinner spin = sender as Spinner;
            if (spin == null || value == null)
                return null;

            if ((double)value >= spin.Maximum)
            {
                return spin.Maximum;
            }
            if ((double)value <= spin.Minimum)
            {
                return spin.Minimum;
            }

            return value;
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            mUpButton = Template.FindName("buttonSpinUp", this) as RepeatButton;
            if (mUpButton != null)
            {
                mUpButton.Click += OnUpButtonClicked;
                // Each button is square at half the control's Height; an unset Height gives NaN,
                // which leaves the button size automatic.
                mUpButton.Width = mUpButton.Height = Height / 2;
            }

            mDownButton = Template.FindName("buttonSpinDown", this) as RepeatButton;
            if (mDownButton != null)
            {
                mDownButton.Click += OnDownButtonClicked;
                mDownButton.Width = mDownButton.Height = Height / 2;
            }

            mTextBox = Template.FindName("textBox", this) as TextBox;
            if (mTextBox != null)
            {
                // Enter commits typed text to Value, and losing focus restores the box to the Text
                // property.
                mTextBox.PreviewKeyDown += OnPreviewKeyDown;
                mTextBox.LostFocus += OnLostFocus;
            }
        }

        /// <summary>
        /// Does nothing until OnApplyTemplate has found the textBox part.
        /// </summary>
        public void SetText(string text)
        {
            if (mTextBox == null)
                return;

            mTextBox.Text = text;
        }

        #region Properties Getter/Setter

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
        #endregion

        #region Event Handlers

        private void OnUpButtonClicked(object sender, RoutedEventArgs e)
        {
            Value += Increment;
        }

        private void OnDownButtonClicked(object sender, RoutedEventArgs e)
        {
            Value -= Increment;
        }
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                double newValue;
                // TryParse uses the current culture; text that does not parse is ignored and Value
                // keeps its old value.
                if (double.TryParse(mTextBox.Text, out newValue))
                    Value = newValue;
            }
        }
        private void OnLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Discards any typed text not committed with Enter by showing Text again.
            mTextBox.Text = Text;
        }
        #endregion
    }
}
