using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.LivePreview
{
    /// <summary>
    /// Runs live preview for the elements marked IsPreviewable. When the pointer rests on an
    /// element inside one, the evaluators give that element its preview context once (IsMarked
    /// records it); after its delay, on an idle, the target and value go to the host's preview
    /// engine and IsPreviewing is set. Leaving the element, or a value or target that says the
    /// preview ended, ends it.
    /// </summary>
    internal static class PreviewContextManager
    {
        /// <summary>
        /// The delay when an element sets none: half a second, in 100 ns ticks.
        /// </summary>
        const long DefaultDelay = 5000000;

        static readonly PreviewMeasuringTimer<FrameworkElement> mTimer = new PreviewMeasuringTimer<FrameworkElement>();
        static IPreviewContextEvaluator[] mEvaluators;
        static FrameworkElement mPreviewing;

        internal static void Initialize()
        {
            LivePreviewBindings.IsPreviewableChanged += OnIsPreviewableChanged;
            LivePreviewBindings.ValueChanged += OnValueOrTargetChanged;
            LivePreviewBindings.TargetChanged += OnValueOrTargetChanged;
            mTimer.OnTime += OnTime;
        }

        static IPreviewContextEvaluator[] Evaluators
        {
            get
            {
                if (mEvaluators == null)
                {
                    IPreviewContextProvider provider = PreviewContextService.ContextProvider;
                    mEvaluators = new IPreviewContextEvaluator[]
                    {
                        new ExistingBindingsEvaluator(),
                        new BindingsContextEvaluator(),
                        new RibbonColorItemEvaluator(provider),
                        new RibbonListItemEvaluator<Autodesk.Windows.RibbonItem, ListBoxItem>(provider),
                    };
                }
                return mEvaluators;
            }
        }

        static void OnIsPreviewableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element == null)
                return;
            element.PreviewMouseMove -= OnMouseMove;
            element.MouseLeave -= OnMouseLeave;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseMove += OnMouseMove;
                element.MouseLeave += OnMouseLeave;
            }
        }

        /// <summary>
        /// The element under the pointer gets its context once; the preview of the element with a
        /// context starts after its delay.
        /// </summary>
        static void OnMouseMove(object sender, MouseEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element == null)
                return;
            if (!LivePreviewBindings.GetIsMarked(element))
            {
                LivePreviewBindings.SetIsMarked(element, true);
                foreach (IPreviewContextEvaluator evaluator in Evaluators)
                {
                    if (evaluator.TryHandle(element))
                        break;
                }
            }

            FrameworkElement context = FindContext(element, (FrameworkElement)sender);
            // A part with no context ends the preview and the pending timer of the one left.
            if (context == null)
            {
                mTimer.ClearTimer();
                EndPreview();
                return;
            }
            if (context == mPreviewing || context == mTimer.Measurable)
                return;

            EndPreview();
            short delay = LivePreviewBindings.GetPreviewDelay(context);
            mTimer.ResetTimer(context, delay < 0 ? DefaultDelay : delay * TimeSpan.TicksPerMillisecond);
        }

        /// <summary>
        /// The element or ancestor, up to the previewable root, that has a target to preview.
        /// </summary>
        static FrameworkElement FindContext(FrameworkElement element, FrameworkElement root)
        {
            for (FrameworkElement current = element; current != null; current = current == root ? null : current.FindVisualParent<FrameworkElement>())
            {
                if (LivePreviewBindings.GetTarget(current) != LivePreviewBindings.EndPreview)
                    return current;
            }
            return null;
        }

        static void OnMouseLeave(object sender, MouseEventArgs e)
        {
            mTimer.ClearTimer();
            EndPreview();
        }

        static void OnTime(object sender, PreviewMeasuringEventArgs<FrameworkElement> e)
        {
            BeginPreview(e.Measurable);
        }

        static void BeginPreview(FrameworkElement element)
        {
            object target = LivePreviewBindings.GetTarget(element);
            object value = LivePreviewBindings.GetValue(element);
            if (target == LivePreviewBindings.EndPreview || value == LivePreviewBindings.EndPreview)
                return;
#pragma warning disable 618
            ILivePreviewRule rule = LivePreviewBindings.GetRule(element);
#pragma warning restore 618
            if (rule != null && !rule.IsPreviewAble)
                return;

            var previewable = new LivePreviewableSet(target, value, rule, LivePreviewBindings.GetPreviewDelay(element));
            if (!Autodesk.AutoCAD.EditorInput.LivePreview.BeginPreview(previewable))
                return;
            mPreviewing = element;
            LivePreviewBindings.SetIsPreviewing(element, true);
        }

        static void EndPreview()
        {
            FrameworkElement element = mPreviewing;
            if (element == null)
                return;
            mPreviewing = null;
            Autodesk.AutoCAD.EditorInput.LivePreview.EndPreview();
            LivePreviewBindings.SetIsPreviewing(element, false);
        }

        /// <summary>
        /// A new value for the element in preview previews that value instead; the end-preview
        /// marker ends the preview.
        /// </summary>
        static void OnValueOrTargetChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != mPreviewing)
                return;
            var element = (FrameworkElement)sender;
            EndPreview();
            BeginPreview(element);
        }
    }
}
