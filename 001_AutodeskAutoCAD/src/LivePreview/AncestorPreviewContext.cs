/*
 * Supplies a value by walking up the visual tree from the target element and reusing the preview
 * target binding of the first ancestor whose data context offers a non-null one, or else yields
 * the end-preview marker.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;

namespace Autodesk.AutoCAD.LivePreview
{
    public class AncestorPreviewContext : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget targetProvider = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            if (targetProvider == null)
                return null;

            var target = targetProvider.TargetObject as FrameworkElement;
            if (target == null)
                throw new NotSupportedException("PreviewBinding can only apply on FrameworkElement");

            // The walk starts at the parent, so the target element's own DataContext is never
            // consulted.
            for (DependencyObject parent = VisualTreeHelper.GetParent(target); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                var element = parent as FrameworkElement;
                if (element != null)
                {
                    if (element.DataContext is ILivePreviewBindings previewable)
                    {
                        var previewBinding = previewable.PreviewTargetBinding;
                        if (previewBinding != null)
                        {
                            return previewBinding.ProvideValue(serviceProvider);
                        }
                    }
                }
            }

            // Reached once the tree root is passed with no usable binding found.
            return LivePreviewBindings.mEndPreview;
        }
    }
}
