/*
 * Describes the rows of a property grid: each ExtendedPropertyInfo names a property and its type,
 * the source property it reads, an optional converter and parameter, a custom source, a read-only
 * flag and a notified property name, and ExtendedDataItem gathers them in an observable list
 * tagged with an object type.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

/**/
/* This file contains data & classes used by the Property Grid
/*
/**/

namespace Autodesk.AutoCAD.ViewModel
{
    internal class ExtendedPropertyInfo : DependencyObject
    {
        public string PropertyName { get; set; }
        public Type PropertyType { get; set; }
        public string SourceProperty { get; set; }
        public IValueConverter Converter { get; set; }

        public object ConverterParameter
        {
            get { return GetValue(ConverterParameterProperty); }
            set { SetValue(ConverterParameterProperty, value); }
        }
        /// <summary>
        /// ConverterParameter and CustomSource are dependency properties, unlike the other members,
        /// so they can be targets of bindings; both default to null.
        /// </summary>
        public static readonly DependencyProperty ConverterParameterProperty =
            DependencyProperty.Register("ConverterParameter", typeof(object), typeof(ExtendedPropertyInfo),
                new UIPropertyMetadata());

        public object CustomSource
        {
            get { return GetValue(CustomSourceProperty); }
            set { SetValue(CustomSourceProperty, value); }
        }

        public static readonly DependencyProperty CustomSourceProperty =
            DependencyProperty.Register("CustomSource"
                , typeof(object)
                , typeof(ExtendedPropertyInfo)
                    , new UIPropertyMetadata());


        public bool IsReadOnly { get; set; }

        public string NotifiedProperty { get; set; }

        public ExtendedPropertyInfo()
        {
            IsReadOnly = false;
        }
    }

    internal class ExtendedDataItem : ObservableCollection<ExtendedPropertyInfo>
    {
        public string ObjectType { get; set; }
    }
}
