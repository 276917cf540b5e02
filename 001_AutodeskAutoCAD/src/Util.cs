using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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

        /// <summary>
        /// The element of that name below the element, or null.
        /// </summary>
        public static DependencyObject FindChildByName(DependencyObject element, string name)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is FrameworkElement fe && fe.Name == name)
                    return child;
                DependencyObject found = FindChildByName(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static StringCollection CreateStringCollection(params string[] strings)
        {
            var collection = new StringCollection();
            collection.AddRange(strings);
            return collection;
        }

        /// <summary>
        /// A child dimension style, the variant of a style for one kind of dimension, is named
        /// after its parent with "$" and a digit, e.g. "Standard$0".
        /// </summary>
        public static bool IsChildDimStyle(string name)
        {
            return name != null && name.Length > 2 && name[name.Length - 2] == '$' && char.IsDigit(name[name.Length - 1]);
        }

        public static ICommand CreateDelegateCommand(Action execute)
        {
            return new DelegateCommand(execute);
        }

        sealed class DelegateCommand : ICommand
        {
            readonly Action mExecute;
            public DelegateCommand(Action execute) { mExecute = execute; }
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) => true;
            public void Execute(object parameter) => mExecute();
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
