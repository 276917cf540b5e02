using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.LivePreview
{
    /// <summary>
    /// Gives an entry of a ribbon list its preview context: the ribbon item of type T that holds
    /// the entry names, by its Id, a previewable control of the context provider, whose rule and
    /// delay apply; the subclass says where the value goes and what it is.
    /// </summary>
    abstract class RibbonContextEvaluatorBase<T> : ContextEvaluatorBase where T : Autodesk.Windows.RibbonItem
    {
        readonly IPreviewContextProvider mProvider;

        protected RibbonContextEvaluatorBase(IPreviewContextProvider provider)
        {
            mProvider = provider;
        }

        public override bool TryHandle(FrameworkElement element)
        {
            FrameworkElement effective = GetEffectiveElement(element);
            T item = effective == null ? null : FindItem(effective);
            ILivePreviewControl control = item == null || item.Id == null ? null : mProvider?.GetPreviewControl(item.Id);
            if (control == null)
                return false;

            BindingBase target = GetTargetBinding(effective, item);
            if (target == null)
                return false;

            ILivePreviewRule rule = string.IsNullOrEmpty(control.Rule) ? null : mProvider.GetPreviewRule(control.Rule);
            SetLivePreviewBindings(effective, new LivePreviewBindingSet(target, GetValueBinding(effective, item),
                rule == null ? null : CreateSourceBinding(rule), CreateSourceBinding(control.PreviewDelay)));
            return true;
        }

        protected virtual FrameworkElement GetEffectiveElement(FrameworkElement element)
        {
            return element;
        }

        protected abstract BindingBase GetTargetBinding(FrameworkElement element, T item);

        protected abstract BindingBase GetValueBinding(FrameworkElement element, T item);

        /// <summary>
        /// The nearest ribbon item of type T that an ancestor of the element shows.
        /// </summary>
        static T FindItem(FrameworkElement element)
        {
            for (DependencyObject current = VisualTreeHelper.GetParent(element); current != null; current = VisualTreeHelper.GetParent(current))
            {
                if (current is FrameworkElement fe && fe.DataContext is T item)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// The element itself or its nearest visual ancestor of type TContainer.
        /// </summary>
        protected static TContainer GetContainer<TContainer>(FrameworkElement element) where TContainer : DependencyObject
        {
            return element as TContainer ?? element.FindVisualParent<TContainer>();
        }

        /// <summary>
        /// The binding a property of type BindingBase holds on the object, or, when
        /// searchInherited, on one of its base types' properties too; null when there is none.
        /// </summary>
        protected static BindingBase GetBinding(object source, string propertyName, bool searchInherited)
        {
            if (source == null)
                return null;
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | (searchInherited ? 0 : BindingFlags.DeclaredOnly);
            return source.GetType().GetProperty(propertyName, flags)?.GetValue(source) as BindingBase;
        }

        /// <summary>
        /// A copy of the binding that only reads, so previewing never writes through it.
        /// </summary>
        protected static BindingBase GetOneWayBinding(Binding binding)
        {
            var copy = new Binding
            {
                Path = binding.Path,
                Converter = binding.Converter,
                ConverterParameter = binding.ConverterParameter,
                Mode = BindingMode.OneWay,
            };
            if (binding.Source != null)
                copy.Source = binding.Source;
            else if (binding.RelativeSource != null)
                copy.RelativeSource = binding.RelativeSource;
            else if (binding.ElementName != null)
                copy.ElementName = binding.ElementName;
            return copy;
        }

        protected static Binding CreateSourceBinding(object source)
        {
            return new Binding { Source = source, Mode = BindingMode.OneWay };
        }
    }
}
