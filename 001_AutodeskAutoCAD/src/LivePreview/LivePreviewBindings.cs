using System;
using System.Windows;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.LivePreview
{
    /*
     * Provides binding capacity for when an environment with FrameworkElements has the LivePreview behavior enabled.
     * In this scenario, when a value in such environment needs restoring, the behavior sets its
     * respective PreviewTarget and PreviewValue attached properties. Being the environment within the user's control,
     * it is now easier to le him/her decide how to use them and act respectively.
     * */
    public class LivePreviewBindings : DependencyObject
    {
        /// <summary>
        /// Readonly object used to specify the LivePreview is ended. It is declared first because
        /// the Value and Target properties below take it as their default.
        /// </summary>
        public static readonly object mEndPreview = new object();

        /// <summary>
        /// Identifies the LivePreview.IsPreviewable attached property.
        /// </summary>
        public static readonly DependencyProperty IsPreviewableProperty = DependencyProperty.RegisterAttached("IsPreviewable", typeof(bool), typeof(LivePreviewBindings), new UIPropertyMetadata(false, IsPreviewableChangedCallback));

        /// <summary>
        /// Identifies the LivePreview.Value attached property.   <!--IDE1002 ignore-->
        /// Retrieves the current value to be previewed.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached("Value", typeof(object), typeof(LivePreviewBindings), new UIPropertyMetadata(mEndPreview, ValueChangedCallback));

        /// <summary>
        /// Identifies the LivePreview.Target attached property.   <!--IDE1002 ignore-->
        /// Targets the restore location.
        /// </summary>
        public static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached("Target", typeof(object), typeof(LivePreviewBindings), new FrameworkPropertyMetadata(mEndPreview, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, TargetChangedCallback));

        /// <summary>
        /// Identifies the LivePreview.IsPreviewing attached property.
        /// </summary>
        public static readonly DependencyProperty IsPreviewingProperty = DependencyProperty.RegisterAttached("IsPreviewing", typeof(bool), typeof(LivePreviewBindings), new UIPropertyMetadata(false, IsPreviewingChangedCallback));

        /// <summary>
        /// Identifies the LivePreview.IsMarked attached property.
        /// </summary>
        public static readonly DependencyProperty IsMarkedProperty = DependencyProperty.RegisterAttached("IsMarked", typeof(bool), typeof(LivePreviewBindings), new UIPropertyMetadata(false));

        /// <summary>
        /// Identifies the LivePreview.Rule attached property.
        /// </summary>
        [Obsolete("Rule property and its Preview context's ILivePreviewRule are obsolete, since it allows user to change other AutoCAD states.  Those states have their respective preview context helpers to provide PreviewCancellation capacity, such ObjectContextHelper, ModalDialogHelper...")]
        public static readonly DependencyProperty RuleProperty = DependencyProperty.RegisterAttached("Rule", typeof(ILivePreviewRule), typeof(LivePreviewBindings), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the LivePreview.PreviewDelay attached property.
        /// </summary>
        public static readonly DependencyProperty PreviewDelayProperty = DependencyProperty.RegisterAttached("PreviewDelay", typeof(short), typeof(LivePreviewBindings), new UIPropertyMetadata((short)-1));

        /// <summary>
        /// Static getter for LivePreview.IsPreviewable attached property
        /// Enables live preview system for the spawned frameworkelement, otherwise no live preview handling will occurs.
        /// </summary>
        /// <param name="obj">target dependencyobject</param>
        /// <returns>whether previewable is enabled or not</returns>
        public static bool GetIsPreviewable(DependencyObject obj)
        {
            // The cast is safe because the property is registered as bool with a false default.
            return (bool)obj.GetValue(IsPreviewableProperty);
        }

        /// <summary>
        /// Static setter for LivePreview.IsPreviewable attached property
        /// </summary>
        /// <param name="obj">target dependencyobject</param>
        /// <param name="value">value to set</param>
        public static void SetIsPreviewable(DependencyObject obj, bool value)
        {
            // Setting false later raises IsPreviewableChanged, which lets listeners detach live
            // preview handling from the element.
            obj.SetValue(IsPreviewableProperty, value);
        }

        /// <summary>
        /// Static getter for LivePreview.Value attached property
        /// Retrieves the current value to be previewed as object
        /// </summary>
        /// <param name="obj">target dependencyobject</param>
        /// <returns>value to be previewed</returns>
        public static object GetValue(DependencyObject obj)
        {
            return obj.GetValue(ValueProperty);
        }

        /// <summary>
        /// Static setter for LivePreview.Value attached property
        /// Sets the current value to be previewed as object
        /// </summary>
        /// <param name="obj">target dependencyobject</param>
        /// <param name="value">value to set</param>
        public static void SetValue(DependencyObject obj, object value)
        {
            obj.SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Static getter for LivePreview.Target attached property
        /// Targets the restore location as object
        /// </summary>
        /// <param name="obj">target dependencyobject</param>
        /// <returns>restore location of value to be previewed</returns>
        public static object GetTarget(DependencyObject obj)
        {
            return obj.GetValue(TargetProperty);
        }

        /// <summary>
        /// Static setter for LivePreview.Target attached property
        /// Sets the restore location as object
        /// </summary>
        /// <param name="obj">target dependencyobject</param>
        /// <param name="value">value to set</param>
        public static void SetTarget(DependencyObject obj, object value)
        {
            // Writing the end-preview marker here signals the target that the preview finished.
            obj.SetValue(TargetProperty, value);
        }

        /// <summary>
        /// Static getter for LivePreview.IsPreviewing attached property
        /// Gets the current state of value being rendered in live preview
        /// </summary>
        /// <param name="obj">target dependencyobject</param>
        /// <returns>whether the value is rendering or not</returns>
        public static bool GetIsPreviewing(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPreviewingProperty);
        }

        /// <summary>
        /// Static setter for LivePreview.IsPreviewing attached property
        /// Sets the target state of value being rendered in live preview, this is largely consumed by the system, as an environment should not be accepting changes to this property without coupling them to the behavior appropriately.
        /// </summary>
        /// <param name="obj">target dependencyobject</param>
        /// <param name="value">value to be set</param>
        public static void SetIsPreviewing(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPreviewingProperty, value);
        }

        /// <summary>
        /// Static getter for LivePreview.IsMarked attached property (read-only)
        /// Sets the target state of value being investigated for evaluation of preview context, largely consumed by the behavior
        /// </summary>
        /// <param name="obj">target dependencyobject</param>
        /// <returns>whether the given element is evaluated or not</returns>
        public static bool GetIsMarked(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMarkedProperty);
        }

        /// <summary>
        /// Static setter for LivePreview.IsMarked attached property (read-only)
        /// </summary>
        /// <param name="obj">target dependencyobject</param>
        /// <param name="value">value to set</param>
        public static void SetIsMarked(DependencyObject obj, bool value)
        {
            // The flag records that the element was already looked at, so context evaluation is
            // not repeated.
            obj.SetValue(IsMarkedProperty, value);
        }

        /// <summary>
        /// Static getter for LivePreview.Rule
        /// </summary>
        /// <param name="obj">target dependencyobject</param>
        /// <returns>ILivePreviewRule which is ready to be evaluated</returns>
        [Obsolete("Rule property and its Preview context's ILivePreviewRule are obsolete, since it allows user to change other AutoCAD states.  Those states have their respective preview context helpers to provide PreviewCancellation capacity, such ObjectContextHelper, ModalDialogHelper...")]
        public static ILivePreviewRule GetRule(DependencyObject obj)
        {
            return (ILivePreviewRule)obj.GetValue(RuleProperty);
        }

        /// <summary>
        /// Static setter for LivePreview.Rule
        /// </summary>
        /// <param name="obj">target dependencyobject</param>
        /// <param name="value">the rule to be set</param>
        [Obsolete("Rule property and its Preview context's ILivePreviewRule are obsolete, since it allows user to change other AutoCAD states.  Those states have their respective preview context helpers to provide PreviewCancellation capacity, such ObjectContextHelper, ModalDialogHelper...")]
        public static void SetRule(DependencyObject obj, ILivePreviewRule value)
        {
            obj.SetValue(RuleProperty, value);
        }

        /// <summary>
        /// Static getter for LivePreview.PreviewDelay
        /// </summary>
        /// <param name="obj">target dependencyobject</param>
        /// <returns>preview delay ready to be consumed</returns>
        public static short GetPreviewDelay(DependencyObject obj)
        {
            // The default of -1 is what callers see when no delay was set on the element.
            return (short)obj.GetValue(PreviewDelayProperty);
        }
        /// <summary>
        /// Static setter for LivePreview.PreviewDelay
        /// </summary>
        /// <param name="obj">target dependencyobject</param>
        /// <param name="value">the preview delay to be set, this is temporarily consumed, after preview was marked, it no longer takes any effect on preview</param>
        public static void SetPreviewDelay(DependencyObject obj, short value)
        {
            obj.SetValue(PreviewDelayProperty, value);
        }

        /// <summary>
        /// Define type of object that specifies that the LivePreview is ended
        /// </summary>
        public static object EndPreview
        {
            get
            {
                // Callers compare Value or Target against this instance by reference to detect
                // that a preview has ended.
                return mEndPreview;
            }
        }

        /// <summary>
        /// The preview manager listens to the events below from the first use of these
        /// properties on.
        /// </summary>
        static LivePreviewBindings()
        {
            PreviewContextManager.Initialize();
        }

        #region event handlers
        /// <summary>
        /// These events fan out every attached-property change on any element to internal
        /// listeners; a change is dropped if nothing is subscribed.
        /// </summary>
        internal static event DependencyPropertyChangedEventHandler IsPreviewableChanged;
        internal static event DependencyPropertyChangedEventHandler ValueChanged;
        internal static event DependencyPropertyChangedEventHandler TargetChanged;
        internal static event DependencyPropertyChangedEventHandler IsPreviewingChanged;

        /// <summary>
        /// Callbacks raise the event with the same element and arguments, so a handler sees both
        /// old and new values.
        /// </summary>
        private static void IsPreviewableChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (IsPreviewableChanged != null)
                IsPreviewableChanged(d, e);
        }

        /// <summary>
        /// Value starts as the end-preview marker, so the first real value is always a change and
        /// triggers this callback.
        /// </summary>
        private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (ValueChanged != null)
                ValueChanged(d, e);
        }

        /// <summary>
        /// Target binds two-way by default, so this callback also fires when a bound source pushes
        /// a restore value in.
        /// </summary>
        private static void TargetChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (TargetChanged != null)
                TargetChanged(d, e);
        }

        /// <summary>
        /// IsPreviewing changes are forwarded like the others, letting the behaviour react whether
        /// the system or the environment flipped it.
        /// </summary>
        private static void IsPreviewingChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (IsPreviewingChanged != null)
                IsPreviewingChanged(d, e);
        }
        #endregion
    }
}
