using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.AutoCAD
{
    /// <summary>
    /// Helpers the assembly's controls share: argument checks, screen units and visual-tree
    /// searches.
    /// </summary>
    public static class Util
    {
        public static void VerifyNullArguments(object argument)
        {
            if (argument == null)
                throw new ArgumentNullException(nameof(argument));
        }

        /// <summary>
        /// Device pixels per device-independent unit on each axis (1.0 at 96 dpi).
        /// </summary>
        public static Vector DeviceIndependentScale
        {
            get
            {
                DpiScale dpi = VisualTreeHelper.GetDpi(new DrawingVisual());
                return new Vector(dpi.DpiScaleX, dpi.DpiScaleY);
            }
        }

        /// <summary>
        /// The cursor's screen position, in pixels or, with inDIP, in device-independent units.
        /// </summary>
        public static Point GetCursorPosition(bool inDIP = false)
        {
            var position = System.Windows.Forms.Control.MousePosition;
            var point = new Point(position.X, position.Y);
            return inDIP ? point.FromPixelToDIP() : point;
        }

        public static Point FromPixelToDIP(this Point point)
        {
            Vector scale = DeviceIndependentScale;
            return new Point(point.X / scale.X, point.Y / scale.Y);
        }

        public static T FindVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            for (DependencyObject parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is T found)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The first T below the element, searched breadth first.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject element) where T : DependencyObject
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    if (child is T found)
                        return found;
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        public static FrameworkElement FindContainer(this ItemsControl itemsControl, object item)
        {
            return itemsControl.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
        }

        /// <summary>
        /// The panel's children from the front, in groups that each end with a divider.
        /// </summary>
        public static IEnumerable<IEnumerable<FrameworkElement>> GetGroupedItemsFromFront(this StackPanel panel)
        {
            var group = new List<FrameworkElement>();
            foreach (FrameworkElement child in panel.Children.OfType<FrameworkElement>())
            {
                group.Add(child);
                if (child.DataContext is StatusBar.Divider)
                {
                    yield return group;
                    group = new List<FrameworkElement>();
                }
            }
            if (group.Count > 0)
                yield return group;
        }
    }
}
