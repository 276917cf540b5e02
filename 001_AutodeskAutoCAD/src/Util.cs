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
        /// <summary>
        /// The system variable's value as T; default(T) when it is missing or of another type.
        /// </summary>
        public static T GetSysVarSafely<T>(string name)
        {
            return ApplicationServices.Core.Application.GetSystemVariable(name) is T value ? value : default(T);
        }

        /// <summary>
        /// The face opacity of the current visual style (VSFACEOPACITY); its sign tells the X-ray
        /// mode.
        /// </summary>
        public static double XRayModeValue => Convert.ToDouble(ApplicationServices.Core.Application.GetSystemVariable("VSFACEOPACITY") ?? 60, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// What a property shows when the selected objects' values differ.
        /// </summary>
        public static string VariesString => Windows.ResxResource.GetString("VariesString");

        public static void VerifyNullArguments(params object[] arguments)
        {
            foreach (object argument in arguments)
            {
                if (argument == null)
                    throw new ArgumentNullException(nameof(arguments));
            }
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
            var point = Win32.GetCursorPosition();
            return inDIP ? point.FromPixelToDIP() : point;
        }

        public static Point FromPixelToDIP(this Point point)
        {
            Vector scale = DeviceIndependentScale;
            return new Point(point.X / scale.X, point.Y / scale.Y);
        }

        public static Size FromPixelToDIP(this Size size)
        {
            Vector scale = DeviceIndependentScale;
            return new Size(size.Width / scale.X, size.Height / scale.Y);
        }

        public static Point FromDIPToPixel(this Point point)
        {
            Vector scale = DeviceIndependentScale;
            return new Point(point.X * scale.X, point.Y * scale.Y);
        }

        public static Size FromDIPToPixel(this Size size)
        {
            Vector scale = DeviceIndependentScale;
            return new Size(size.Width * scale.X, size.Height * scale.Y);
        }

        /// <summary>
        /// The element's size as laid out, or as set where it has not been laid out yet.
        /// </summary>
        public static Size GetSize(this FrameworkElement element)
        {
            return element.IsLoaded ? new Size(element.ActualWidth, element.ActualHeight) : new Size(element.Width, element.Height);
        }

        /// <summary>
        /// A native rectangle in pixels as a rectangle in device-independent units, moved by the
        /// offsets given.
        /// </summary>
        public static Rect NativeRectToManagedRect(Win32.RECT rect, double offsetX, double offsetY)
        {
            Point topLeft = new Point(rect.Left, rect.Top).FromPixelToDIP();
            Point bottomRight = new Point(rect.Right, rect.Bottom).FromPixelToDIP();
            return new Rect(topLeft.X + offsetX, topLeft.Y + offsetY, bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
        }

        /// <summary>
        /// The drawing area of the main window on the screen, in device-independent units; empty
        /// when the main window has no handle.
        /// </summary>
        public static Rect GetCanvasRect()
        {
            IntPtr handle = ApplicationServices.Core.Application.MainWindow.Handle;
            if (handle == IntPtr.Zero || !Win32.GetWindowRect(handle, out Win32.RECT rect))
                return Rect.Empty;
            return NativeRectToManagedRect(rect, 0.0, 0.0);
        }

        /// <summary>
        /// What the window shows on the screen now, as a bitmap.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource CaptureScreen(IntPtr handle)
        {
            Win32.GetWindowRect(handle, out Win32.RECT rect);
            int width = Math.Max(1, rect.Right - rect.Left), height = Math.Max(1, rect.Bottom - rect.Top);
            using (var bitmap = new System.Drawing.Bitmap(width, height))
            {
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                    graphics.CopyFromScreen(rect.Left, rect.Top, 0, 0, bitmap.Size);
                return Windows.QuickView.QuickViewManagerUtility.CreateBitmapSourceFromBitmap(bitmap);
            }
        }

        /// <summary>
        /// The side of the drawing area that a docked window keeps to.
        /// </summary>
        internal static Windows.DockPosition ParseDockPosition(Windows.Direction direction)
        {
            if (direction.HasFlag(Windows.Direction.Top)) return Windows.DockPosition.Top;
            if (direction.HasFlag(Windows.Direction.Bottom)) return Windows.DockPosition.Bottom;
            if (direction.HasFlag(Windows.Direction.Left)) return Windows.DockPosition.Left;
            if (direction.HasFlag(Windows.Direction.Right)) return Windows.DockPosition.Right;
            return Windows.DockPosition.None;
        }

        /// <summary>
        /// Adds a copy of the button the dictionary holds under the key to the panel, its Click
        /// going to the handler; null when the dictionary has no button there.
        /// </summary>
        public static Button AddButton(ResourceDictionary resources, string key, RoutedEventHandler click, Panel panel)
        {
            if (!(resources[key] is Style style))
                return null;
            var button = new Button { Style = style, Content = Windows.ResxResource.GetString(key) };
            button.Click += click;
            panel.Children.Add(button);
            return button;
        }

        public static MenuItem AddChildtoContextMenu(ContextMenu menu, string header, RoutedEventHandler click, bool isEnabled = true)
        {
            var item = new MenuItem { Header = header, IsEnabled = isEnabled };
            if (click != null)
                item.Click += click;
            menu.Items.Add(item);
            return item;
        }

        public static MenuItem AddChildToMenu(MenuItem menu, string header, RoutedEventHandler click)
        {
            var item = new MenuItem { Header = header };
            item.Click += click;
            menu.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Runs the command line in the drawing, cancelling what runs there first; a usage entry
        /// records it under its name when one is given.
        /// </summary>
        public static void RunCommand(ApplicationServices.Document doc, string command, string usageName, bool cancelRunning)
        {
            if (!string.IsNullOrEmpty(usageName))
                CIPClickedLog(usageName);
            SendStringToExecute(doc, command, true, false, false, cancelRunning);
        }

        /// <summary>
        /// Records a click in the usage log (QuickViewUtil's entry).
        /// </summary>
        public static void CIPClickedLog(string value)
        {
            Windows.QuickView.QuickViewUtil.CIPClickedLog(value);
        }

        /// <summary>
        /// Sends the command line to the drawing given, or to the active one.
        /// </summary>
        public static void SendStringToExecute(ApplicationServices.Document doc, string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand, bool cancelRunning)
        {
            doc = doc ?? ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            doc?.SendStringToExecute((cancelRunning ? "\x03\x03" : "") + command + " ", activate, wrapUpInactiveDoc, echoCommand);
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
        /// The first T below the element, searched breadth first; with a name, the first of that
        /// name.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject element, string name = null) where T : DependencyObject
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    if (child is T found && (name == null || (child as FrameworkElement)?.Name == name))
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

        /// <summary>
        /// The adorner layer above the element, or null when nothing above it holds one.
        /// </summary>
        public static System.Windows.Documents.AdornerLayer CreateAdornerLayer(this FrameworkElement element)
        {
            return System.Windows.Documents.AdornerLayer.GetAdornerLayer(element);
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
