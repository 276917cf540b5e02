/*
 * BindingSource holds one value in the WPF dependency property BindingValue, so a WPF binding can
 * feed it. Each change is passed on as the ValueChanged event, plus PropertyChanged notices for
 * Value, ExactValue and the four checker properties. Value is a plain alias for BindingValue, and
 * the checker objects are created lazily around this instance as its IValue. The custom type
 * descriptor supports only the property lookup, which builds an "ExactValue" descriptor that reads
 * and writes Value, so a binding path of ExactValue reaches the held value. Every other
 * ICustomTypeDescriptor member throws NotSupportedException.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Markup;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// XAML content placed between this element's tags is assigned to BindingValue.
    /// </summary>
    [ContentProperty("BindingValue")]
    internal class BindingSource : DependencyObject, IValue,ICustomTypeDescriptor, INotifyPropertyChanged
    {
        /// <summary>
        /// The metadata passes only a change callback, so no framework flags are set and
        /// BindsTwoWayByDefault stays false. NormalPropertySynch reads this flag when the binding
        /// mode is Default.
        /// </summary>
        public static readonly DependencyProperty BindingValueProperty =
            DependencyProperty.Register("BindingValue", typeof(object), typeof(BindingSource),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(ValuePropertyChangedCallback)));
        /// <summary>
        /// The registration needs a static callback, so this one forwards the change to the
        /// instance that owns it. Objects of other types are ignored.
        /// </summary>
        private static void ValuePropertyChangedCallback(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BindingSource BS)
            {
                BS.ValuePropertyChanged(e);
            }
        }
        /// <summary>
        /// Reads and writes go through the dependency property system, so a binding on this
        /// property and the change callback both see every set.
        /// </summary>
        public object? BindingValue
        {
            get 
            { 
                return GetValue(BindingValueProperty); 
            }
            set 
            { 
                SetValue(BindingValueProperty, value); 
            }
        }
        /// <summary>
        /// The IValue member, backed by the same storage as BindingValue. Setting either one raises
        /// the same change path.
        /// </summary>
        public object? Value
        {
            get { return BindingValue; }
            set { BindingValue = value; }
        }
        private VerifyChecker? mSelfValidFor = null;
        /// <summary>
        /// Created on first read with negation off, then cached, so repeated binding reads get the
        /// same VerifyChecker.
        /// </summary>
        public VerifyChecker? SelfValidFor
        {
            get
            {
                if (mSelfValidFor == null)
                {
                    mSelfValidFor = new VerifyChecker(this, false);
                }
                return mSelfValidFor;
            }
        }
        private VerifyChecker? mSelfValidForNot = null;
        /// <summary>
        /// Same as SelfValidFor, but the VerifyChecker is built with negation on.
        /// </summary>
        public VerifyChecker? SelfValidForNot
        {
            get
            {
                if (mSelfValidForNot == null)
                {
                    mSelfValidForNot = new VerifyChecker(this, true);
                }
                return mSelfValidForNot;
            }
        }
        private EqualityChecker? mEqualTo = null;
        /// <summary>
        /// Lazily created EqualityChecker over this instance with negation off. It is cached after
        /// the first read.
        /// </summary>
        public EqualityChecker EqualTo
        {
            get
            {
                if (mEqualTo == null)
                {
                    mEqualTo = new EqualityChecker(this, false);
                }
                return mEqualTo;
            }
        }
        private EqualityChecker? mNotEqualTo = null;
        /// <summary>
        /// Lazily created EqualityChecker over this instance with negation on.
        /// </summary>
        public EqualityChecker NotEqualTo
        {
            get
            {
                if (mNotEqualTo == null)
                {
                    mNotEqualTo = new EqualityChecker(this, true);
                }
                return mNotEqualTo;
            }
        }
        /// <summary>
        /// Carries the old and new BindingValue taken from the dependency property change.
        /// </summary>
        public event DependencyPropertyChangedEventHandler? ValueChanged;
        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnNormalPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// While LivePreview reports a recording, the change is dropped completely: neither
        /// ValueChanged nor any PropertyChanged is raised. Otherwise the checker properties are
        /// announced as well, even though their instances stay the same. Their indexer results
        /// depend on the value, so bindings must query them again.
        /// </summary>
        private void ValuePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (Autodesk.AutoCAD.EditorInput.LivePreview.IsPreviewRecording())
                return;
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
            OnNormalPropertyChanged("Value");
            OnNormalPropertyChanged("ExactValue");
            OnNormalPropertyChanged("EqualTo");
            OnNormalPropertyChanged("NotEqualTo");
            OnNormalPropertyChanged("SelfValidFor");
            OnNormalPropertyChanged("SelfValidForNot");
        }
        #region Custom TypeDescriptor
        /// <summary>
        /// Every ICustomTypeDescriptor member except the two GetProperties overloads throws
        /// NotSupportedException.
        /// </summary>
        object? ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor? pd)
        {
            throw new NotSupportedException();
        }
        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            throw new NotSupportedException();
        }
        string? ICustomTypeDescriptor.GetClassName()
        {
            throw new NotSupportedException();
        }
        string? ICustomTypeDescriptor.GetComponentName()
        {
            throw new NotSupportedException();
        }
        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            throw new NotSupportedException();
        }
        EventDescriptor? ICustomTypeDescriptor.GetDefaultEvent()
        {
            throw new NotSupportedException();
        }
        PropertyDescriptor? ICustomTypeDescriptor.GetDefaultProperty()
        {
            throw new NotSupportedException();
        }
        object? ICustomTypeDescriptor.GetEditor(Type? editorBaseType)
        {
            throw new NotSupportedException();
        }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            throw new NotSupportedException();
        }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Both overloads ignore any attribute filter and return the same lazily created
        /// collection.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return Properties;
        }
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[]? attributes)
        {
            return Properties;
        }
        private CustomBindingProperties Properties
        {
            get
            {
                if (mProperties == null)
                {
                    mProperties = new CustomBindingProperties(this);
                }
                return mProperties;
            }
        }
        private CustomBindingProperties? mProperties = null;
        /// <summary>
        /// The collection starts empty and fills on demand. The first Find for "ExactValue" creates
        /// a descriptor and stores it, and later lookups return the stored one. The name test uses
        /// ==, which is ordinal and case sensitive, so "exactvalue" finds nothing even when
        /// ignoreCase is true. If a different descriptor is already stored under that name, a fresh
        /// ExactValue descriptor is returned but not stored.
        /// </summary>
        private class CustomBindingProperties : PropertyDescriptorCollection
        {
            private BindingSource mComponent;
            /// <summary>
            /// Passing null gives an empty collection that is not read-only, which is what lets
            /// Find add to it.
            /// </summary>
            public CustomBindingProperties(BindingSource component) : base(null)
            {
                mComponent = component;
            }
            public override PropertyDescriptor? Find(string name, bool ignoreCase)
            {
                PropertyDescriptor? pd = base.Find(name, ignoreCase);
                if (name == ExactValuePropertyDescriptor.PROPERTY_NAME)
                {
                    if (pd == null)
                    {
                        pd = new ExactValuePropertyDescriptor(mComponent);
                        _ = Add(pd);
                    }
                    else if (pd is not ExactValuePropertyDescriptor)
                    {
                        pd = new ExactValuePropertyDescriptor(mComponent);
                    }
                }
                return pd;
            }
            /// <summary>
            /// Each descriptor is tied to one BindingSource. GetValue and SetValue throw
            /// NotSupportedException for any other component.
            /// </summary>
            internal class ExactValuePropertyDescriptor : PropertyDescriptor
            {
                public const string PROPERTY_NAME = "ExactValue";
                private BindingSource mComponent;
                public ExactValuePropertyDescriptor(BindingSource component)
                    : base(PROPERTY_NAME, null)
                {
                    mComponent = component;
                }
                /// <summary>
                /// The type comes from the current value at run time: an int 5 gives typeof(int),
                /// and a null value gives typeof(object).
                /// </summary>
                public override Type? PropertyType
                {
                    get
                    {
                        object? pValue = this.GetValue(mComponent);
                        return (pValue is not null) ? pValue.GetType() : typeof(object);
                    }
                }
                public override string? Name
                {
                    get { return PROPERTY_NAME; }
                }
                public override Type? ComponentType
                {
                    get { return typeof(BindingSource); }
                }
                /// <summary>
                /// Reset is not supported, and ResetValue does nothing.
                /// </summary>
                public override bool CanResetValue(object component)
                {
                    return false;
                }
                public override void ResetValue(object component)
                {}
                public override object? GetValue(object? component)
                {
                    if (component != mComponent)
                    {
                        throw new NotSupportedException();
                    }
                    return mComponent.Value;
                }
                public override void SetValue(object? component, object? value)
                {
                    if (component != mComponent)
                    {
                        throw new NotSupportedException();
                    }
                    mComponent.Value = value;
                }
                /// <summary>
                /// Always reports the value as worth serializing, whatever the component.
                /// </summary>
                public override bool ShouldSerializeValue(object? component)
                {
                    return true;
                }
                public override bool IsReadOnly
                {
                    get { return false; }
                }
            }
        }
        #endregion
    }
}
