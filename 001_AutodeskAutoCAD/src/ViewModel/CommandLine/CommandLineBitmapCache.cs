/*
 * Converts native command-line image bitmap handles into WPF image sources and caches them by the
 * handle's integer value. One shared instance is created by the static constructor. Entries are
 * held only weakly, so an image that nothing else references can be collected and is rebuilt on
 * its next request.
 */
using System;
using System.Collections.Generic;
using Autodesk.Windows.Interop;
using System.Windows.Media;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    class CommandLineBitmapCache
    {
        public static CommandLineBitmapCache Instance { get; private set; }

        static CommandLineBitmapCache()
        {
            Instance = new CommandLineBitmapCache();
        }

        private Dictionary<int, WeakReference> Cache { get; set; }

        private CommandLineBitmapCache()
        {
            Cache = new Dictionary<int, WeakReference>();
        }

        public ImageSource GetCommandImage(IntPtr imagePtr)
        {
            // A null handle never creates a cache entry.
            if (imagePtr == IntPtr.Zero)
                return null;

            var key = imagePtr.ToInt32();
            WeakReference item;
            if (this.Cache.TryGetValue(key, out item))
            {
                var image = item.Target as ImageSource;
                if (image != null)
                    return image;
                // The image was collected, so the dead entry is dropped and the image rebuilt
                // below.
                this.Cache.Remove(key);
            }

            // Need to create an entry for this item
            var rv = InteropAdaptiveBitmap.FromHBitmap(imagePtr, false);
            this.Cache[key] = new WeakReference(rv);
            return rv;
        }

        private void Invalidate()
        {
            this.Cache.Clear();
        }
    }
}
