/*
 * Pairs one preview target binding with one value binding, plus optional rule and delay bindings,
 * behind the ILivePreviewBindings interface. Three constructor overloads cover the combinations,
 * and the properties can be set only through them.
 */
using System.Windows.Data;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.LivePreview 
{
    // Class represents 1 control to Preview and 1 value to Preview with it.
    class LivePreviewBindingSet : ILivePreviewBindings
    {
        /// <summary>
        /// The shorter overloads set the bindings they do not take to null, so callers can test for
        /// null to find out whether a rule or delay was given.
        /// </summary>
        public LivePreviewBindingSet(BindingBase targetBinding, BindingBase valueBinding)
        {
            PreviewTargetBinding = targetBinding;
            PreviewValueBinding = valueBinding;
            PreviewRuleBinding = null;
            PreviewDelayBinding = null;
        }

        public LivePreviewBindingSet(BindingBase targetBinding,
                           BindingBase valueBinding,
                           BindingBase ruleBinding)
        {
            PreviewTargetBinding = targetBinding;
            PreviewValueBinding = valueBinding;
            PreviewRuleBinding = ruleBinding;
            PreviewDelayBinding = null;
        }

        public LivePreviewBindingSet(BindingBase targetBinding, 
                                     BindingBase valueBinding, 
                                     BindingBase ruleBinding, 
                                     BindingBase delayBinding)
        {
            PreviewTargetBinding = targetBinding;
            PreviewValueBinding = valueBinding;
            PreviewRuleBinding = ruleBinding;
            PreviewDelayBinding = delayBinding;
        }


        /// <summary>
        /// Private setters fix each binding at construction, so a set never changes after it is
        /// created.
        /// </summary>
        public BindingBase PreviewTargetBinding { get; private set; }
 
        public BindingBase PreviewValueBinding { get; private set; }

        public BindingBase PreviewRuleBinding { get; private set; }

        public BindingBase PreviewDelayBinding { get; private set; }
    }
}
