/*
 * PropertySynchBase is the shared base for property synchronizers. It stores the binding and the
 * target property, which is a PropertyInfo or a DependencyProperty typed as object. It keeps weak
 * references to every target it synchronizes, including clones. If the first target raises
 * ObjectCloned, each clone is added as a target and is itself watched for further clones.
 * Subclasses reach all live targets through TraverseHookedObjects.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace Autodesk.AutoCAD.Ribbon
{
    internal abstract class PropertySynchBase
    {
        protected delegate void OnTraversingActive<TArgs>(object? targetObject, TArgs args);
        /// <summary>
        /// With a null target nothing is recorded and nothing is subscribed.
        /// </summary>
        protected PropertySynchBase(object? targetObj, object? targetProperty, BindingBase binding)
        {
            mBinding = binding;
            mPropertyInfo = targetProperty;
            _ = AddHookedTarget(targetObj);
            SetForClonableObject(targetObj as INotifyObjectCloned);
        }
        private bool AddHookedTarget(object? targetObj)
        {
            if (targetObj == null)
                return false;
            mHookedObjects.Add(new WeakReference(targetObj));
            return true;
        }
        protected BindingBase Binding
        {
            get { return mBinding; }
        }
        protected object? Property
        {
            get { return mPropertyInfo; }
        }
        /// <summary>
        /// Walks from newest to oldest, so RemoveAt(i) does not shift entries still to be visited.
        /// Dead references and repeats of an already visited target are dropped from the list,
        /// so each live target gets the callback once.
        /// </summary>
        protected void TraverseHookedObjects<TArgs>(
            OnTraversingActive<TArgs> onTraversingCallBack, TArgs args)
        {
            HashSet<object?> visited = new HashSet<object?>(ReferenceEqualityComparer.Instance);
            for (int i = mHookedObjects.Count - 1; i >= 0; i--)
            {
                WeakReference wr = mHookedObjects[i];
                if (wr.IsAlive)
                {
                    object? target = wr.Target;
                    if (visited.Add(target))
                    {
                        onTraversingCallBack(target, args);
                        continue;
                    }
                }
                mHookedObjects.RemoveAt(i);
            }
        }
        public abstract object? ProvideValue(IServiceProvider serviceProvider);
        public virtual void OnObjectCloned(ObjectClonedEventArgs e) { }
        private void SetForClonableObject(INotifyObjectCloned? iNOC)
        {
            if (iNOC != null)
                iNOC.ObjectCloned += ObjectCloned;
        }
        /// <summary>
        /// The subclass's OnObjectCloned runs before the clone is added to the hooked list, so
        /// during that call the clone is not yet traversed.
        /// </summary>
        private void ObjectCloned(object? sender, ObjectClonedEventArgs e)
        {
            OnObjectCloned(e);
            if (e != null && e.Target != null && AddHookedTarget(e.Target))
            {
                SetForClonableObject(e.Target as INotifyObjectCloned);
            }
        }
        private BindingBase mBinding;
        private object? mPropertyInfo;
        /// <summary>
        /// Weak references let tracked targets be collected. Dead entries are removed only during a
        /// traversal.
        /// </summary>
        private List<WeakReference> mHookedObjects = new List<WeakReference>();
    }
}
