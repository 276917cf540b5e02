using System.Windows;
using System.Windows.Data;

namespace Autodesk.AutoCAD.LivePreview
{
    /// <summary>
    /// The bindings that give an element its preview context: where a previewed value goes, the
    /// value, the rule that allows it and the delay before it starts. Any of them may be null.
    /// </summary>
    public interface ILivePreviewBindings
    {
        BindingBase PreviewTargetBinding { get; }
        BindingBase PreviewValueBinding { get; }
        BindingBase PreviewRuleBinding { get; }
        BindingBase PreviewDelayBinding { get; }
    }

    /// <summary>
    /// Gives an element its preview context; true when it did.
    /// </summary>
    interface IPreviewContextEvaluator
    {
        bool TryHandle(FrameworkElement element);
    }

    abstract class ContextEvaluatorBase : IPreviewContextEvaluator
    {
        public abstract bool TryHandle(FrameworkElement element);

        /// <summary>
        /// Binds the element's LivePreviewBindings properties to the given bindings; a null
        /// binding leaves its property as it is.
        /// </summary>
        protected static void SetLivePreviewBindings(FrameworkElement element, ILivePreviewBindings bindings)
        {
            SetBinding(element, LivePreviewBindings.TargetProperty, bindings.PreviewTargetBinding);
            SetBinding(element, LivePreviewBindings.ValueProperty, bindings.PreviewValueBinding);
#pragma warning disable 618
            SetBinding(element, LivePreviewBindings.RuleProperty, bindings.PreviewRuleBinding);
#pragma warning restore 618
            SetBinding(element, LivePreviewBindings.PreviewDelayProperty, bindings.PreviewDelayBinding);
        }

        static void SetBinding(FrameworkElement element, DependencyProperty property, BindingBase binding)
        {
            if (binding != null)
                BindingOperations.SetBinding(element, property, binding);
        }

        /// <summary>
        /// The previewable element the given element belongs to: itself or its nearest
        /// previewable ancestor.
        /// </summary>
        protected static FrameworkElement GetContextRootElement(FrameworkElement element)
        {
            for (FrameworkElement current = element; current != null; current = current.FindVisualParent<FrameworkElement>())
            {
                if (LivePreviewBindings.GetIsPreviewable(current))
                    return current;
            }
            return element;
        }
    }
}
