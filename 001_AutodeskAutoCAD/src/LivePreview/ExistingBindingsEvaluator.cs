/*
 * Treats an element as already handled when its Target attached property gets its value from any
 * source but the default.
 */
using System.Windows;

namespace Autodesk.AutoCAD.LivePreview
{
    class ExistingBindingsEvaluator : IPreviewContextEvaluator
    {
        public bool  TryHandle(FrameworkElement element)
        {
            return  !(DependencyPropertyHelper.GetValueSource(element, LivePreviewBindings.TargetProperty).BaseValueSource == BaseValueSource.Default);
        }
    }
}
