/*
 * NormalPropertySynch keeps an ordinary CLR property, reached by reflection, in step with a WPF
 * binding. A private BindingSource holds the binding, and each change to its value is written by
 * reflection into every hooked target. In the other direction, targets that implement
 * INotifyPropertyChanged are hooked, so a change to the named property is pushed into the
 * BindingSource. That push happens only when the binding mode sends values to the source. Two
 * setting flags mark which direction is running, so a write in one direction does not echo back
 * through the other.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class NormalPropertySynch : PropertySynchBase
    {
        /// <summary>
        /// NormalProperty is set while values are written into targets. DependencyProperty is set
        /// while a target's value is pushed into the BindingSource.
        /// </summary>
        [Flags]
        private enum SettingFlag
        {
            None = 0,
            NormalProperty = 0x01,
            DependencyProperty = 0x02,
        }
        private SettingFlag mSettingFlags;
        private BindingSource? mCustomBinding;
        public NormalPropertySynch(object? targetObj,
            PropertyInfo? targetProperty, BindingBase binding)
            : base(targetObj, targetProperty, binding)
        {   }
        /// <summary>
        /// Returns null when the service provider has no IProvideValueTarget. Otherwise it binds
        /// the BindingSource (created once, then reused), arranges to hook the target's
        /// PropertyChanged, and returns the bound value as the initial value.
        /// </summary>
        public override object? ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget? valueTarget = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (valueTarget == null)
                return null;
            mCustomBinding ??= new BindingSource();
            CustomBindingInit(mCustomBinding);
            // The hook is queued at DataBind priority, so it runs only when the dispatcher reaches
            // that work. The target is passed as a WeakReference, so the queued call does not keep
            // it alive.
            Dispatcher? dispatcher = Dispatcher.CurrentDispatcher;
            if (dispatcher != null)
            {
                _ = dispatcher.BeginInvoke(
                    new Action<WeakReference>(HookPropertyChanged),
                    DispatcherPriority.DataBind,
                    new WeakReference(valueTarget.TargetObject));
            }
            else
            {
                HookPropertyChanged(valueTarget.TargetObject as INotifyPropertyChanged);
            }
            return mCustomBinding.Value;
        }
        /// <summary>
        /// If the target was collected before the queued call runs, nothing is hooked.
        /// </summary>
        private void HookPropertyChanged(WeakReference? refINotify)
        {
            if ((refINotify == null) || (refINotify.IsAlive == false))
                return;
            HookPropertyChanged(refINotify.Target as INotifyPropertyChanged);
        }
        private void HookPropertyChanged(INotifyPropertyChanged? iNotify)
        {
            if (iNotify != null)
            {
                iNotify.PropertyChanged += NormalPropertyChanged;
            }
        }
        /// <summary>
        /// Applies the binding to BindingValue and subscribes to ValueChanged, which drives the
        /// writes into targets.
        /// </summary>
        private void CustomBindingInit(BindingSource customBinding)
        {
            _ = BindingOperations.SetBinding(customBinding, BindingSource.BindingValueProperty, Binding);
            customBinding.ValueChanged += new DependencyPropertyChangedEventHandler(CustomBindingValueChanged);
        }
        /// <summary>
        /// Here a clone only gets its PropertyChanged hooked. The base class adds it to the hooked
        /// targets after this call returns.
        /// </summary>
        public override void OnObjectCloned(ObjectClonedEventArgs e)
        {
            if (e is not null && e.Target is not null)
            {
                HookPropertyChanged(e.Target as INotifyPropertyChanged);
            }
        }
        /// <summary>
        /// Skipped while a target's value is being pushed into the BindingSource, so that push is
        /// not written back to the targets. Only writable properties are written. The
        /// NormalProperty flag surrounds the traversal, so PropertyChanged raised by each setter is
        /// ignored.
        /// </summary>
        private void CustomBindingValueChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsOnSetting(SettingFlag.DependencyProperty) == false)
            {
                PropertyInfo? normalProp = Property as PropertyInfo;
                if (normalProp != null && normalProp.CanWrite)
                {
                    mSettingFlags |= SettingFlag.NormalProperty;
                    TraverseHookedObjects(OnValueChangedTraversing, e.NewValue);
                    mSettingFlags &= ~SettingFlag.NormalProperty;
                }
            }
        }
        /// <summary>
        /// The != test compares references on object. A boxed int 5 read from the getter is a
        /// different box from newValue, so the setter still runs; only the very same reference
        /// skips the write.
        /// </summary>
        private void OnValueChangedTraversing(
            object? targetObject, object? newValue)
        {
            PropertyInfo? normalProp = Property as PropertyInfo;
            if (normalProp is not null && normalProp.GetValue(targetObject, null) != newValue)
            {
                normalProp.SetValue(targetObject, newValue, null);
            }
        }
        /// <summary>
        /// Runs when the event args are null or name the synchronized property. For example,
        /// PropertyChanged("Text") with Property Text continues. A null PropertyName is ignored
        /// while a property is set, because string.Equals(null, "Text") is false.
        /// </summary>
        private void NormalPropertyChanged(object? sender, PropertyChangedEventArgs? e)
        {
            PropertyInfo? normalProp = Property as PropertyInfo;
            if (IsOnSetting(SettingFlag.NormalProperty) == false)
            {
                if (e == null || string.Equals(e.PropertyName, normalProp is not null ? normalProp.Name : ""))
                {
                    DependencyProperty dp = BindingSource.BindingValueProperty;
                    // Nothing flows back to the BindingSource unless the binding sends values
                    // toward its source.
                    if (dp.ReadOnly || IsToSourceBinding() == false)
                        return;
                    if (sender is not null)
                    {
                        object? normalValue = normalProp is not null ? normalProp.GetValue(sender, null) : null;
                        // This uses object.Equals, which compares by value, unlike the reference
                        // test in OnValueChangedTraversing.
                        if (Equals(normalValue, mCustomBinding!.GetValue(dp)) == false)
                        {
                            mSettingFlags |= SettingFlag.DependencyProperty;
                            mCustomBinding.SetValue(dp, normalValue);
                            mSettingFlags &= ~SettingFlag.DependencyProperty;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// TwoWay and OneWayToSource count as writing to the source. For Default, the answer comes
        /// from BindsTwoWayByDefault in the metadata, which BindingSource leaves false.
        /// </summary>
        private bool IsToSourceBinding()
        {
            DependencyProperty dp = BindingSource.BindingValueProperty;
            BindingMode mode = GetBindingMode();
            if ((mode == BindingMode.OneWayToSource) || (mode == BindingMode.TwoWay))
                return true;
            if (mode == BindingMode.Default)
            {
                if (dp.GetMetadata(mCustomBinding!) is FrameworkPropertyMetadata FPM)
                {
                    return FPM.BindsTwoWayByDefault;
                }
            }
            return false;
        }
        /// <summary>
        /// Checks for a plain Binding first, then a MultiBinding, then a PriorityBinding
        /// expression. For the priority case, the mode of the first active child Binding is used;
        /// for example, an active TwoWay child gives TwoWay. When nothing is found, or the active
        /// child is not a Binding, the result is OneWay.
        /// </summary>
        private BindingMode GetBindingMode()
        {
            DependencyProperty dp = BindingSource.BindingValueProperty;
            Binding? binding = null;
            MultiBinding? multiBinding = null;
            PriorityBindingExpression? pbe = null;
            BindingMode mode = BindingMode.OneWay;
            if ((binding = BindingOperations.GetBinding(mCustomBinding!, dp)) != null)
            {
                mode = binding.Mode;
            }
            else if ((multiBinding = BindingOperations.GetMultiBinding(mCustomBinding!, dp)) != null)
            {
                mode = multiBinding.Mode;
            }
            else if ((pbe = BindingOperations.GetPriorityBindingExpression(mCustomBinding!, dp)) != null)
            {
                foreach (BindingExpressionBase be in pbe.BindingExpressions)
                {
                    if (be.Status == BindingStatus.Active)
                    {
                        if ((binding = be.ParentBindingBase as Binding) == null)
                            break;
                        mode = binding.Mode;
                        break;
                    }
                }
            }
            return mode;
        }
        /// <summary>
        /// True only when every bit in flags is currently set.
        /// </summary>
        private bool IsOnSetting(SettingFlag flags)
        {
            return (mSettingFlags & flags) == flags;
        }
    }
}
