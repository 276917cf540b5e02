/*
 * Covers the native window whose handle is passed in with a transparent-style WPF overlay: the
 * overlay copies that window's screen rectangle, fills OverlayPath with a brush and keeps one
 * rectangle per caller-supplied data object in CutoutGeometry to mark holes. Callers add, move and
 * remove holes by data object. Update re-reads the parent rectangle. On a full update with blur
 * enabled, it also captures the screen behind the parent on a worker thread and shows the image
 * once the UI thread is idle. Focus that lands on the overlay is handed to the application window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Autodesk.AutoCAD.ViewModel.CommandLine;
using Autodesk.AutoCAD.Internal;


namespace Autodesk.AutoCAD.Windows.Controls
{
    /// <summary>
    /// The purpose of this window is to create holes in common dialogs used by AutoCAD.
    /// For example, when there  is a modal window and a miniviper on top of this window, we create a hole and place the miniviper in it.
    /// This class itsefls does not know where the holes are or even how many there are.
    /// From an external caller's point of view, these holes are identified by their bounding rectangles.
    /// We associate a given hole with the data object used to create the palette set or host dialog
    /// </summary>
    public partial class OverlayWindow : System.Windows.Window
    {
        /// <summary>
        /// Native window the overlay tracks; when it is IntPtr.Zero, Update does nothing.
        /// </summary>
        IntPtr ParentWindowHandle;
        bool HasBlurBackground { get; set; }

        public bool EnableBlurBackground
        {
            set
            {
                // Only windows built with a background image may show it, so the setter is a no-op
                // otherwise; there is no getter.
                if (HasBlurBackground)
                {
                    if (value)
                        BackgroundImage.Visibility = System.Windows.Visibility.Visible;
                    else
                        BackgroundImage.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Maps each caller's data object to the one rectangle it owns, so a repeated AddExclusion
        /// moves that rectangle instead of adding a second hole.
        /// </summary>
        private Dictionary<object, System.Windows.Media.RectangleGeometry> associatedRectangleGeometry = new Dictionary<object, System.Windows.Media.RectangleGeometry>();

        public bool Active { get; set; } = true;

        public OverlayWindow(IntPtr hWnd, bool hasBlurBackground)
        {
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
            windowInteropHelper.Owner = hWnd;
            Win32.EnableWindow(windowInteropHelper.Handle, false);

            InitializeComponent();
            ParentWindowHandle = hWnd;
            HasBlurBackground = hasBlurBackground;
            // Hides the background image until a capture finishes.
            EnableBlurBackground = false;

            // The resize subscription exists only while the window is loaded, so an unloaded
            // overlay is not refreshed and does not stay referenced by the view-model singleton.
            Loaded += (sender, args) =>
            {
                if(hasBlurBackground)
                    CommandLineViewModel.Instance.LastDWGResized += LastDWGResized;
            };

            Unloaded += (sender, args) =>
            {
                if (hasBlurBackground)
                    CommandLineViewModel.Instance.LastDWGResized -= LastDWGResized;
            };

            // Any size change, including the one Update causes by setting Rect, hides the old
            // capture so a stale image is not stretched over the new bounds.
            SizeChanged += (sender, args) => { EnableBlurBackground = false; };
            Update(true);
        }

        private void LastDWGResized(object sender, EventArgs e)
        {
            Update(true);
        }

        public void Clear()
        {
            CutoutGeometry.Children.Clear();
            // Both collections must be emptied together, or a later AddExclusion for an old data
            // object would update a geometry that is no longer drawn.
            associatedRectangleGeometry?.Clear();
        }

        public void ClearBackground()
        {
            BackgroundImage.Source = null;
        }

        /// <summary>
        /// Add a hole to this overlay window
        /// </summary>
        public void AddExclusion(Rect r, bool isScreenCoordinates, object dataObject)
        {
            // A null data object is ignored because it could not serve as a key for later updates
            // or removal.
            if (dataObject == null)
                return;

            // Screen coordinates become window-relative: a rect at (500, 300) with the overlay at
            // Left 100, Top 50 becomes (400, 250) with the same size.
            Rect r1 = isScreenCoordinates ? new Rect(r.Left - Left, r.Top - Top, r.Width, r.Height) : r;

            if (associatedRectangleGeometry.ContainsKey(dataObject))
            {
                System.Windows.Media.RectangleGeometry  rg1 = associatedRectangleGeometry[dataObject];
                rg1.Rect = r1;
            }
            else
            {
                System.Windows.Media.RectangleGeometry rg = new System.Windows.Media.RectangleGeometry(r1);
                CutoutGeometry.Children.Add(rg);
                associatedRectangleGeometry.Add(dataObject, rg);
            }
        }

        public void RemoveExclusion(object dataObject)
        {
            if (associatedRectangleGeometry != null)
                if (associatedRectangleGeometry.ContainsKey(dataObject))
                {
                    CutoutGeometry.Children.Remove(associatedRectangleGeometry[dataObject]);
                    associatedRectangleGeometry.Remove(dataObject);
                }
        }

        public void SetOverlayColor(System.Windows.Media.Brush b)
        {
            OverlayPath.Fill = b;
        }

        public Rect Rect
        {
            get { return new Rect(Left, Top, Width, Height); }
            set
            {
                Left = value.Left;
                Top = value.Top;
                Width = value.Width;
                Height = value.Height;
            }
        }

        /// <summary>
        /// The type of update required when the owning palette's position, size, or state changes
        /// </summary>
        public void Update(bool fullUpdate)
        {
            // Setting Rect fires SizeChanged, which hides the background. The queued capture then
            // sets the new image and shows it, but only if nothing else has made it visible first.
            if (ParentWindowHandle != IntPtr.Zero)
            {
                Autodesk.AutoCAD.Win32.RECT win32rect;
                Autodesk.AutoCAD.Win32.GetWindowRect(ParentWindowHandle, out win32rect);
                Rect = Autodesk.AutoCAD.Util.NativeRectToManagedRect(win32rect, 0.0, 0.0);
                if (HasBlurBackground && fullUpdate)
                {
                    BackgroundImage.Source = null;
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        BitmapSource blurBackground = Autodesk.AutoCAD.Util.CaptureScreen(ParentWindowHandle);
                        // Freezing lets the bitmap created on the worker thread be used by the UI
                        // thread.
                        blurBackground.Freeze();
                        Dispatcher.InvokeAsync(() =>
                        {
                            if (BackgroundImage.Visibility != Visibility.Visible)
                            {
                                BackgroundImage.Source = blurBackground;
                                EnableBlurBackground = true;
                            }
                        }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                    });
                }
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource hwndSource;
            hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            if (hwndSource != null)
            {
                hwndSource.AddHook(WndProc);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Focus is pushed to the application window and the message is marked handled. Every
            // other message passes through unhandled.
            if (msg == Win32.WM_SETFOCUS)
            {
                if (Autodesk.Windows.ComponentManager.ApplicationWindow != IntPtr.Zero)
                {
                    Autodesk.AutoCAD.Win32.SetFocus(Autodesk.Windows.ComponentManager.ApplicationWindow);
                }
                handled = true;
            }
            return IntPtr.Zero;
        }
    }
}
