/*
 * Hands an element's ILivePreviewBindings data context to that element's context root and returns
 * true; any other data context returns false with nothing set.
 */
using System.Windows;

namespace Autodesk.AutoCAD.LivePreview
{
    class BindingsContextEvaluator : ContextEvaluatorBase
    {
        public override bool TryHandle(FrameworkElement element)
        {
            var previewable = element.DataContext as ILivePreviewBindings;
            if (previewable != null)
            {
                SetLivePreviewBindings(GetContextRootElement(element), previewable);

                return true;
            }

            return false;
        }
    }
}
