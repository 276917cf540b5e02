/*
 * Supplies custom property descriptors for extended properties: when the manager raises its
 * registration event, the handler finds an item in a shared collection whose object type and
 * property name match the event, and hands back an ExtendedPropertyDescriptor. The descriptor
 * reads and writes a value on a source object, which is the event's data item unless the property
 * info supplies a custom source. Paths containing '/' go through the data item's own property
 * descriptor, while plain paths go through a WPF binding held by BindingHelper. When the source
 * value changes, the descriptor asks the data item to invalidate its property and an optional
 * second property. RegisterEvent must run before any lookups are answered.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel
{
    /// <summary>
    /// ExtendedPropertyProvider  
    /// To use it, register for RegisterExtendedProperty Event & Change PropDesc
    /// </summary>
    internal class ExtendedPropertyProvider : ObservableCollection<ExtendedDataItem>
    {
        /// <summary>
        /// Shared collection fetched lazily from DataProvider under the key
        /// "extendedPropertyProvider". Only the event handler assigns it, and once it is non-null
        /// it is reused for every later event.
        /// </summary>
        private static ExtendedPropertyProvider ms_provider = null;

        /// <summary>
        /// Register for RegisterExtendedProperty Event 
        /// </summary>
        public static void RegisterEvent()
        {
            // A second call adds the handler a second time, so each call should be paired with one
            // UnRegisterEvent.
            ExtendedPropertyManager.RegisterExtendedProperty += ExtendedPropertyManager_RegisterExtendedProperty;
        }

        public static void UnRegisterEvent()
        {
            ExtendedPropertyManager.RegisterExtendedProperty -= ExtendedPropertyManager_RegisterExtendedProperty;
        }

        /// <summary>
        /// When nothing matches, e.PropertyDesc is left untouched, so the raiser keeps whatever it
        /// had before.
        /// </summary>
        private static void ExtendedPropertyManager_RegisterExtendedProperty(object sender, ExtendedPropertyEventArgs e)
        {
            if (ms_provider == null)
            {
                // The lookup is retried on every event until DataProvider returns a collection,
                // and events that arrive before then are ignored.
                ms_provider = DataProvider.GetData<ExtendedPropertyProvider>("extendedPropertyProvider");
                if (ms_provider == null)
                    return;
            }

            if (e == null)
                return;

            if (string.IsNullOrEmpty(e.DataItemType) || string.IsNullOrEmpty(e.PropertyName))
                return;

            // The first matching item and the first matching property win, and later duplicates
            // are never reached.
            foreach (ExtendedDataItem item in ms_provider)
            {
                if (item == null || string.IsNullOrEmpty(item.ObjectType))
                    continue;

                // Types are compared case-insensitively by upper-casing both sides, so an
                // ObjectType of "Line" matches a DataItemType of "LINE".
                if (item.ObjectType.ToUpper() != e.DataItemType.ToUpper())
                    continue;

                foreach (ExtendedPropertyInfo propInfo in item)
                {
                    if (propInfo == null)
                        continue;

                    if (string.IsNullOrEmpty(propInfo.PropertyName))
                        continue;

                    if (propInfo.PropertyName.ToUpper() != e.PropertyName.ToUpper())
                        continue;

                    // Get propDesc with our ExtendedPropertyDescriptor
                    e.PropertyDesc = (PropertyDescriptor)new ExtendedPropertyDescriptor(propInfo, e.DataItem);

                    // The return ends both loops at the first match.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// ExtendedPropertyDescriptor  
    /// Extended Property Depend On Other Class
    /// 
    /// Intend to support different Bind Source & Property 
    /// </summary>
    internal class ExtendedPropertyDescriptor : PropertyDescriptor
    {
        string mPropName = "";
        Type mPropType = null;
        /// <summary>
        /// Either the data item passed in or propInfo.CustomSource when that is set, and it is the
        /// object whose value is read and written.
        /// </summary>
        object mSource = null; // the source class to fetch property
        /// <summary>
        /// Always the passed data item, even when a custom source is used. It is used to find '/'
        /// paths and to receive invalidation calls.
        /// </summary>
        ICustomTypeDescriptor mSourceDataItem; //the class to post invalidate property
        /// <summary>
        /// An empty value makes GetValue return the source object itself, and it makes SetValue do
        /// nothing.
        /// </summary>
        string mSrcPropName = ""; // the property name, it may include '/' character
        IValueConverter mConverter;
        object mConverterParameter;

        /// <summary>
        /// Set only for a non-empty path without '/'. Its presence selects the binding route in
        /// GetValue and SetValue.
        /// </summary>
        private readonly BindingHelper mBindingHelper = null;
        bool mIsReadOnly = false;
        string mNotifiedProperty = "";
        /// <summary>
        /// The descriptor is named after propInfo.PropertyName and carries no attributes.
        /// </summary>
        public ExtendedPropertyDescriptor(ExtendedPropertyInfo propInfo, ICustomTypeDescriptor source) : base(propInfo.PropertyName, null)
        {
            mPropName = propInfo.PropertyName;
            mPropType = propInfo.PropertyType;

            mSource = source;
            // The custom source replaces only the value source. Change notifications still go to
            // the data item held in mSourceDataItem.
            if (propInfo.CustomSource != null)
                mSource = propInfo.CustomSource;
            mSourceDataItem = source;
            mSrcPropName = propInfo.SourceProperty;
            mConverter = propInfo.Converter;
            mConverterParameter = propInfo.ConverterParameter;
            mIsReadOnly = propInfo.IsReadOnly;
            mNotifiedProperty = propInfo.NotifiedProperty;

            //// we get the chained property once and only once.
            if (!string.IsNullOrEmpty(mSrcPropName))
            {
                ////to be noted that we listen on the property of current data item! That's because we want to handle nested object binding
                if (mSrcPropName.Contains("/"))
                {
                    // The Find call is case-sensitive and runs against the data item's own
                    // descriptors, not the custom source's. The change handler is attached to the
                    // data item.
                    PropertyDescriptor propSource = mSourceDataItem.GetProperties().Find(mSrcPropName, false);
                    propSource.AddValueChanged(mSourceDataItem, OnPropertyValueChanged);
                }
                else
                {
                    mBindingHelper = new BindingHelper();
                    // Read-only properties bind OneWay. Other properties bind TwoWay, so that
                    // writing the helper's Value pushes the result back to the source.
                    mBindingHelper.BindTo(mSource, mSrcPropName, propInfo.IsReadOnly == true ? BindingMode.OneWay : BindingMode.TwoWay);
                    // The handler is attached after BindTo.
                    mBindingHelper.OnValueChanged += OnPropertyValueChanged;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the data item implements IInvalidateProperty.
        /// </summary>
        private void OnPropertyValueChanged(object sender, EventArgs e)
        {
            IInvalidateProperty invalidStub = mSourceDataItem as IInvalidateProperty;
            if (invalidStub != null)
            {
                // Notify the current property
                invalidStub.InvalidateProperty(mPropName);

                // Notify the other property too
                if (!string.IsNullOrEmpty(mNotifiedProperty))
                {
                    invalidStub.InvalidateProperty(mNotifiedProperty);
                }
            }
        }

        #region Override PropertyDescriptor
        public override Type PropertyType { get { return mPropType; } }

        public override string Name { get { return mPropName; } }

        /// <summary>
        /// Reports the type of the source object, not of any component passed to GetValue or
        /// SetValue.
        /// </summary>
        public override Type ComponentType
        {
            get
            {
                if (mSource == null)
                    return typeof(object);

                return mSource.GetType();
            }
        }

        public override bool CanResetValue(object component)
        {
            // Resetting is not supported, so ResetValue below does nothing.
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override bool IsReadOnly
        {
            get
            {
                return mIsReadOnly;
            }
        }

        /// <summary>
        /// The component argument is ignored, and all reads come from mSource.
        /// </summary>
        public override object GetValue(object component)
        {
            if (mSource == null)
                return null;

            // Without a source path the value is the source object itself. A binding helper or a
            // descriptor lookup replaces it below.
            object value = mSource; // fetch value

            // use vouched binding helper!
            if (mBindingHelper != null)
            {
                // This is the value last transferred by the binding from the source property.
                value = mBindingHelper.Value;
            }
            else if (!string.IsNullOrEmpty(mSrcPropName))
            {
                //it recursive: find the targeted class, and use it to fetch property
                value = mSourceDataItem.GetProperties().Find(mSrcPropName, false).GetValue(mSource);
            }

            // use converter to return
            if (mConverter != null)
            {
                // The converter receives the descriptor's PropertyType as its target type, the
                // stored parameter, and a null culture.
                return mConverter.Convert(value, this.PropertyType, mConverterParameter, null);
            }

            return value;
        }

        public override void SetValue(object component, object value)
        {
            if (mSource == null)
                return;

            // SetValue does nothing without a source path.
            if (!string.IsNullOrEmpty(mSrcPropName))
            {
                // The current value is read only so that it can serve as the converter parameter
                // when no parameter is configured.
                object current = mSource;
                PropertyDescriptor propSource = null; // the property to set value
                if (mBindingHelper != null)
                {
                    current = mBindingHelper.Value;
                }
                else if (!string.IsNullOrEmpty(mSrcPropName))
                {
                    //it recursive: find the targeted class, and use it to fetch property
                    propSource = mSourceDataItem.GetProperties().Find(mSrcPropName, false);
                    current = propSource.GetValue(mSource);
                }

                object result = value;
                if (mConverter != null)
                {
                    // When mConverterParameter is null, the current value is passed in its place.
                    // For example, with a current value of 5, ConvertBack receives (value,
                    // PropertyType, 5, null).
                    result = mConverter.ConvertBack(value, PropertyType, mConverterParameter ?? current, null);
                }

                // use vouched binding helper!
                if (mBindingHelper != null)
                {
                    // On a TwoWay binding, this assignment flows back to the bound source
                    // property.
                    mBindingHelper.Value = result;
                }
                else if (propSource != null)
                {
                    propSource.SetValue(mSource, result);
                }
                else
                {
                    PropertyDescriptor propSourceTemp = mSourceDataItem.GetProperties().Find(mSrcPropName, false);
                    if (propSourceTemp != null)
                        propSourceTemp.SetValue(mSource, result);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Helper class for binding property.
    /// </summary>
    internal class BindingHelper : DependencyObject
    {
        // Using a DependencyProperty as the backing store for Value.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(BindingHelper), new PropertyMetadata(OnValueChangedCallback));

        /// <summary>
        /// Routes the static dependency-property callback to the instance's OnValueChanged event.
        /// </summary>
        private static void OnValueChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((BindingHelper)sender).NotifyValueChanged();
        }

        // note: when we notify the change, the outside will retrieve the new value
        public event EventHandler OnValueChanged;

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        // Use on demand to bind property
        public void BindTo(object source, string path, BindingMode mode)
        {
            // Calling BindTo again replaces any earlier binding on ValueProperty.
            Binding b = new Binding(path);
            b.Source = source;
            b.Mode = mode;
            BindingOperations.SetBinding(this, BindingHelper.ValueProperty, b);
        }

        /// <summary>
        /// Listeners receive EventArgs.Empty and read the new value from Value themselves.
        /// </summary>
        private void NotifyValueChanged()
        {
            if (OnValueChanged != null)
                OnValueChanged(this, EventArgs.Empty);
        }
    }
}
