using System.Windows;
using System.Windows.Data;
using System.ComponentModel;

namespace Autodesk.AutoCAD.ViewModel
{
    /// <summary>
    /// Implements a bridge between a WPF control and the ViewModel.
    /// </summary>
    class BindingBridge : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
            "Value", typeof(object), typeof(BindingBridge),
            new PropertyMetadata(OnValueChanged));

        object _source;
        string _property;
        BindingMode _mode;

        public object Value
        {
            get { return (object)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Binds Value to the named property of the source. Each change is passed on through
        /// PropertyChanged, with the source as sender.
        /// </summary>
        public BindingBridge(object source, string property, BindingMode mode)
        {
            Binding binding = new Binding(_property = property);

            binding.Mode = _mode = mode;
            binding.Source = _source = source;

            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        /// <summary>
        /// Raises the PropertyChanged event when the dependency
        /// property value changes.
        /// </summary>
        static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var bridge = sender as BindingBridge;

            if (bridge != null && bridge.PropertyChanged != null)
            {
                bridge.PropertyChanged(bridge._source,
                    new PropertyChangedEventArgs(bridge._property));
            }
        }

        /// <summary>
        /// Raised when the bound value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
