/*
 * Provides a borderless, transparent, content-sized window that does not take focus when shown,
 * and whose native message hook adjusts WM_WINDOWPOSCHANGING so that resizing from the top or left
 * edge keeps the opposite edge fixed. ResizeThumb begin and end events record the edge being
 * dragged, and the hook reads that direction while handling the message. Subscribers to
 * SizeChanging and LocationChanging can replace the proposed bounds in device-independent units,
 * and content implementing the handler interfaces is told of changes. The hook is attached in
 * OnSourceInitialized once the native handle exists, and messages it leaves unhandled go to
 * ContainerMessageDispatcher.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Windows.Layout;
using Point = System.Windows.Point;

namespace Autodesk.AutoCAD.Windows
{
    class FloatingWindow : System.Windows.Window, IResize
    {
        /// <summary>
        /// Private message number that the hook answers by forwarding the same message to the
        /// native parent window.
        /// </summary>
        private const int ForwardToParentMessage = 875;

        public FloatingWindow()
        {
            // must set to transparency to avoid shadow and additional border around frame border.
            // Do not use Windowchrome.GlassFrame because that can cause problems with the form's background.
            Background = null;
            ShowInTaskbar = false;
            ShowActivated = false;
            AllowsTransparency = true;
            IsHitTestVisible = true;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            // Although BeginResizeEvent is internal, keep using BeginResizeEventHandler type
            // to be compatible with 2021.
            AddHandler(ResizeThumb.BeginResizeEvent, new BeginResizeEventHandler(OnBeginResize));
            AddHandler(ResizeThumb.EndResizeEvent, new RoutedEventHandler(OnEndResize));
        }

        /// <summary>
        /// Runs once the native handle exists, so the style bits can be rewritten and the static
        /// hook attached; the hook finds this window again from the handle's root visual.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            var handle = new WindowInteropHelper(this).Handle;
            int style = Win32.GetWindowLong(handle, Win32.GWL.Style).ToInt32();

            // Adds the popup style and removes the system-menu style on the native window before
            // writing the style back.
            style |= unchecked((int)Win32.WindowStyles.WsPopup);
            style &= ~(int)Win32.WindowStyles.WsSysMenu;


            Win32.SetWindowLong(handle, Win32.GWL.Style, new IntPtr(style));
            var source = HwndSource.FromHwnd(handle);
            source.AddHook(WndProc);

        }

        /// <summary>
        /// The edge being dragged between BeginResize and EndResize; outside a drag it is
        /// Direction.None and HandleResizeDirection moves nothing.
        /// </summary>
        private Direction mResizeDirection;

        private void OnBeginResize(object sender, BeginResizeEventArgs e)
        {
            mResizeDirection = e.ResizeDirection;
        }

        private void OnEndResize(object sender, RoutedEventArgs e)
        {
            mResizeDirection = Direction.None;
        }

        /// <summary>
        /// Anchors the edge opposite the dragged one. When the message carries no move, the
        /// proposed position is first set to the current one. Example: dragging the top edge of a
        /// window whose bottom is 500 to a height cy of 300 gives y = 500 - 300 = 200, and the
        /// no-move flag is then cleared so Windows applies that y.
        /// </summary>
        private void HandleResizeDirection(ref Win32.RECT currentRect, ref Win32.WINDOWPOS pos)
        {
            if ((pos.flags & Win32.SWP_NOMOVE) != 0)
            {
                pos.x = currentRect.Left;
                pos.y = currentRect.Top;
            }

            bool adjustPositionRequired = false;
            if (mResizeDirection.HasFlag(Direction.Top))
            {
                pos.y = currentRect.Bottom - pos.cy;
                adjustPositionRequired = true;
            }
            if (mResizeDirection.HasFlag(Direction.Left))
            {
                pos.x = currentRect.Right - pos.cx;
                adjustPositionRequired = true;
            }

            if (adjustPositionRequired)
            {
                //Adjust position
                pos.flags &= ~Win32.SWP_NOMOVE;
            }
        }

        /// <summary>
        /// Static hook; the first two cases act only when the handle's root visual is a
        /// FloatingWindow.
        /// </summary>
        private static IntPtr WndProc(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (message)
            {
                case Win32.WM_WINDOWPOSCHANGING:
                    if (HwndSource.FromHwnd(hWnd).RootVisual is FloatingWindow floatWindow)
                    {
                        var pos = (Win32.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(Win32.WINDOWPOS));
                        // True when SWP_NOSIZE is clear, that is when the message carries a new
                        // size.
                        var noResize = (pos.flags & Win32.SWP_NOSIZE) == 0;

                        if (noResize)
                        {
                            var currentRect = new Win32.RECT();
                            Win32.GetWindowRect(hWnd, out currentRect);

                            floatWindow.HandleResizeDirection(ref currentRect, ref pos);
                            if (floatWindow.SizeChanging != null)
                            {
                                var e = new SizeChangingEventArgs(new Point((double)pos.x, (double)pos.y), new Size((double)pos.cx, (double)pos.cy));
                                floatWindow.SizeChanging(floatWindow, e);

                                // Subscribers give locations and sizes in device-independent
                                // units, which FromDIPToPixel turns into the pixel values
                                // WINDOWPOS holds.
                                if (e.NewLocation != null)
                                {
                                    var newLocation = e.NewLocation.Value.FromDIPToPixel();
                                    pos.flags = pos.flags & ~Win32.SWP_NOMOVE;
                                    pos.x = (int)newLocation.X;
                                    pos.y = (int)newLocation.Y;
                                }
                                if (e.NewSize != null)
                                {
                                    var newSize = e.NewSize.Value.FromDIPToPixel();
                                    pos.cx = (int)newSize.Width;
                                    pos.cy = (int)newSize.Height;
                                }
                            }
                            // Writes the edited structure back into the message memory so Windows
                            // uses the adjusted position and size.
                            Marshal.StructureToPtr(pos, lParam, false);
                        }
                        // True when SWP_NOMOVE is clear; HandleResizeDirection or a SizeChanging
                        // subscriber may have just cleared it, so a top or left resize also raises
                        // LocationChanging.
                        var noMove = (pos.flags & Win32.SWP_NOMOVE) == 0;

                        if (noMove  && floatWindow.LocationChanging != null)
                        {
                            var e = new LocationChangingEventArgs(new Point((double)pos.x, (double)pos.y));
                            floatWindow.LocationChanging(floatWindow, e);
                            if (e.NewLocation != null)
                            {
                                var newLocation = e.NewLocation.Value.FromDIPToPixel();
                                pos.x = (int)newLocation.X;
                                pos.y = (int)newLocation.Y;
                            }
                            Marshal.StructureToPtr(pos, lParam, false);
                        }
                        
                        // Content is told of either kind of change, with the position left after
                        // both event stages ran.
                        if (noMove || noResize)
                        {
                            if (floatWindow.Content is IHandleLocationChanging content)
                            {
                                content.OnLocationChanging(floatWindow, new LocationChangingEventArgs(new Point(pos.x, pos.y)));
                            }
                        }
                    }
                    break;
                case Win32.WM_WINDOWPOSCHANGED:
                    {
                        FloatingWindow changedWindow = HwndSource.FromHwnd(hWnd).RootVisual as FloatingWindow;
                        // After the change, only content implementing IHandleWindowPositionChanged
                        // is told which of location and size changed, taken from the same flags.
                        if (changedWindow != null && changedWindow.Content is IHandleWindowPositionChanged content)
                        {
                            var pos = (Win32.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(Win32.WINDOWPOS));

                            var sizeChanged = (pos.flags & Win32.SWP_NOSIZE) == 0;
                            var locationChanged = (pos.flags & Win32.SWP_NOMOVE) == 0;
                            content.OnWindowPositionChanged(changedWindow, new WindowPositionChangedEventArgs(locationChanged, sizeChanged));

                        }
                    }
                    break;
                case ForwardToParentMessage:
                    var parent = Win32.GetParent(hWnd);
                    // Returns the parent's answer, or the parent handle itself when that answer is
                    // zero, and marks the message handled so it is not dispatched further.
                    var hr = Win32.SendMessage(parent, (uint)ForwardToParentMessage, IntPtr.Zero, IntPtr.Zero);
                    if (hr == IntPtr.Zero)
                    {
                        hr = parent;
                    }
                    handled = true;

                    return hr;
            }

            // A message another hook already handled is not dispatched again; the hook returns
            // zero for everything not answered above.
            if (!handled)
            {
                ContainerMessageDispatcher.RaiseWin32Message(hWnd, message, wParam, lParam, ref handled);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Delegates to content that can resize itself; otherwise a negative value leaves that
        /// dimension as is, e.g. Resize(300, -1) sets only Width.
        /// </summary>
        public void Resize(double width, double height)
        {
            var result = this.Content as IResize;
            if (result != null)
            {
                result.Resize(width, height);
            }
            else
            {
                if (width >= 0)
                {
                    this.Width = width;
                }
                if (height >= 0)
                {
                    this.Height = height;
                }
            }
        }

        public event EventHandler<LocationChangingEventArgs> LocationChanging;
        public event EventHandler<SizeChangingEventArgs> SizeChanging;
    }
}
