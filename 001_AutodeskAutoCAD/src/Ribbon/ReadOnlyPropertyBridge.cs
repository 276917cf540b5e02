using System.ComponentModel;
using System.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// A bridge class that allows binding to a property of an custom type descriptor.
    /// </summary>
    public class ReadOnlyPropertyBridge : DependencyObject, System.ComponentModel.INotifyPropertyChanged
    {

        public static readonly DependencyProperty SourceValueProperty =
            DependencyProperty.Register("SourceValue", typeof(object), typeof(ReadOnlyPropertyBridge), new PropertyMetadata(null, OnSourceValueChanged));

        /// <summary>
        /// Gets or sets the value of this property; this is of a dependency property
        /// that can be bound to. It has a changed handler that fires the <seealso cref = "INotifyPropertyChanged.PropertyChanged"/>
        /// event.
        /// </summary>
        public object SourceValue
        {
            get { return GetValue(SourceValueProperty); }
            set { SetValue(SourceValueProperty, value); }
        }

        /// <summary>
        /// The Value property reads SourceValue, so a change to SourceValue is raised as a change
        /// of "Value" for bindings on Value.
        /// </summary>
        private static void OnSourceValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ReadOnlyPropertyBridge bridge = sender as ReadOnlyPropertyBridge;
            if (bridge != null)
                if (bridge.PropertyChanged != null)
                    bridge.PropertyChanged(bridge, new PropertyChangedEventArgs("Value"));
        }


        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(object), typeof(ReadOnlyPropertyBridge),
                                        new PropertyMetadata(null));

        /// <summary>
        /// The source object that provides the custom type descriptor
        /// </summary>
        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Name of the property in Source to bridge.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// The value of the property in Source, using the name
        /// defined in PropertyName.
        /// </summary>
        public object Value
        {
            // Reads come from the bound SourceValue, not from the descriptor; writes go through
            // the descriptor on Source.
            get { return SourceValue; }
            set { WriteValueBack(value); }
        }

        /// <summary>
        /// The write is skipped when Source is not an ICustomTypeDescriptor, the name is not found,
        /// or the property is read-only.
        /// </summary>
        private void WriteValueBack(object propValue)
        {
            PropertyDescriptor propDesc = GetPropertyDescriptor(Source, PropertyName);
            if (propDesc != null && !propDesc.IsReadOnly)
                propDesc.SetValue(Source, propValue);
        }

        internal static PropertyDescriptor GetPropertyDescriptor(object source, string propertyName)
        {
            ICustomTypeDescriptor iCustomTypeDescriptor = source as ICustomTypeDescriptor;
            if (iCustomTypeDescriptor == null)
                return null;

            PropertyDescriptorCollection propDescs = iCustomTypeDescriptor.GetProperties();
            if (propDescs == null)
                return null;

            // The lookup is case-sensitive because ignoreCase is false; a null or unknown name
            // gives null.
            return propDescs.Find(propertyName, false);
        }

        /// <summary>
        /// Property change event delegate.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
