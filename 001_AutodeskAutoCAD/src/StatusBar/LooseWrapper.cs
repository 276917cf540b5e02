using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.StatusBar
{
    /// <summary>
    /// Keeps a one-to-one map both ways between native pointers and managed objects. The two
    /// dictionaries must always change together.
    /// </summary>
    static class LooseWrapper
    {
        static readonly Dictionary<IntPtr, object> mNativeToManaged = new Dictionary<IntPtr, object>();
        static readonly Dictionary<object, IntPtr> mManagedToNative = new Dictionary<object, IntPtr>();

        /// <summary>
        /// Registers the object pointer in the wrapper.
        /// </summary>
        /// <param name="ptr">The pointer of the unmanaged object</param>
        /// <param name="obj">The managed object</param>
        public static bool Register(IntPtr ptr, object obj)
        {
            // A zero pointer, a null object, or a pointer or object already registered is
            // rejected. A second registration never replaces the first.
            if (ptr == IntPtr.Zero || obj == null || mNativeToManaged.ContainsKey(ptr) || mManagedToNative.ContainsKey(obj))
            {
                return false;
            }

            mNativeToManaged[ptr] = obj;
            mManagedToNative[obj] = ptr;
            return true;
        }

        /// <summary>
        /// Unregister the object from the wrapper.
        /// </summary>
        /// <param name="ptr">The pointer of the unmanaged object</param>
        public static bool Unregister(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero || !mNativeToManaged.ContainsKey(ptr))
            {
                return false;
            }

            object obj = mNativeToManaged[ptr];
            mNativeToManaged.Remove(ptr);
            mManagedToNative.Remove(obj);
            return true;
        }

        /// <summary>
        /// Unregister the object from the wrapper.
        /// </summary>
        /// <param name="obj">The managed oject.</param>
        public static bool Unregister(object obj)
        {
            if (obj == null || !mManagedToNative.ContainsKey(obj))
            {
                return false;
            }

            IntPtr ptr = mManagedToNative[obj];
            mNativeToManaged.Remove(ptr);
            mManagedToNative.Remove(obj);
            return true;
        }

        /// <summary>
        /// Gets the unmaneged object pointer for the managed object stored.
        /// </summary>
        /// <param name="obj">The managed object.</param>
        public static IntPtr GetPointer(object obj)
        {
            // Returns IntPtr.Zero when the object is null or not registered.
            if (obj == null)
            {
                return IntPtr.Zero;
            }
            IntPtr ptr;
            mManagedToNative.TryGetValue(obj, out ptr);
            return ptr;
        }

        /// <summary>
        /// Gets the managed object stored for the unmaneged object pointer.
        /// </summary>
        /// <param name="ptr">The unmanaged object pointer.</param>
        public static T GetReference<T>(IntPtr ptr) where T : class
        {
            // Returns null when the pointer is unknown or the object is not of type T.
            if (ptr == IntPtr.Zero)
            {
                return null;
            }
            object obj;
            mNativeToManaged.TryGetValue(ptr, out obj);
            return obj as T;
        }
    }
}
