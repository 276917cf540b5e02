using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// Sides of a rectangle, combined for corners.
    /// </summary>
    [Flags]
    internal enum Direction
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
    }

    /// <summary>
    /// The side of the drawing area a window is docked to.
    /// </summary>
    internal enum DockPosition
    {
        None,
        Top,
        Bottom,
        Left,
        Right,
    }

    /// <summary>
    /// What a dock site offers a window dragged over it: whether and where it snaps, and whether
    /// its content leaves the window when it docks.
    /// </summary>
    internal class DockInfo
    {
        public bool Snaps { get; set; }
        public Point SnapsTo { get; set; }
        public bool UnwrapWhenDock { get; set; }
    }

    /// <summary>
    /// Where a dragged window is: its bounds in device-independent screen units.
    /// </summary>
    internal class DragPosition
    {
        public DragPosition(Rect targetBounds)
        {
            TargetBounds = targetBounds;
        }

        public Rect TargetBounds { get; }
    }

    /// <summary>
    /// A place windows dock to.
    /// </summary>
    internal interface IDockSite
    {
        DockInfo OnDragging(DragPosition position);
        bool Dock(object target, DockInfo dockInfo);
        bool Undock(object target);
        bool Hide();
        void Restore(bool state);
        void EndDrag();
    }

    /// <summary>
    /// The dock position of each window, as an attached property its template can follow.
    /// </summary>
    internal static class DockService
    {
        public static readonly DependencyProperty DockProperty =
            DependencyProperty.RegisterAttached("Dock", typeof(DockPosition), typeof(DockService), new PropertyMetadata(DockPosition.None));

        public static void SetDock(System.Windows.Window window, DockPosition position)
        {
            window.SetValue(DockProperty, position);
        }
    }

    internal interface IResize
    {
        void Resize(double width, double height);
    }

    internal interface IHandleLocationChanging
    {
        void OnLocationChanging(object sender, LocationChangingEventArgs e);
    }

    internal interface IHandleWindowPositionChanged
    {
        void OnWindowPositionChanged(object sender, WindowPositionChangedEventArgs e);
    }

    internal delegate void BeginResizeEventHandler(object sender, BeginResizeEventArgs e);

    /// <summary>
    /// A grip on a window's edge or corner: dragging it raises BeginResizeEvent with the sides it
    /// moves, then EndResizeEvent.
    /// </summary>
    internal class ResizeThumb : Thumb
    {
        public static readonly RoutedEvent BeginResizeEvent =
            EventManager.RegisterRoutedEvent("BeginResize", RoutingStrategy.Bubble, typeof(BeginResizeEventHandler), typeof(ResizeThumb));

        public static readonly RoutedEvent EndResizeEvent =
            EventManager.RegisterRoutedEvent("EndResize", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ResizeThumb));

        public Direction ResizeDirection { get; set; }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            RaiseEvent(new BeginResizeEventArgs(ResizeDirection));
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            RaiseEvent(new RoutedEventArgs(EndResizeEvent));
        }
    }

    /// <summary>
    /// Hands the window messages a floating window does not handle to whoever listens.
    /// </summary>
    internal static class ContainerMessageDispatcher
    {
        public delegate void Win32MessageHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);

        public static event Win32MessageHandler Win32Message;

        public static void RaiseWin32Message(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            Win32Message?.Invoke(hwnd, msg, wParam, lParam, ref handled);
        }
    }
}
