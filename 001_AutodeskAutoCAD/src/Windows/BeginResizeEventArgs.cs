/*
 * Routed event data raised as ResizeThumb.BeginResizeEvent, carrying the direction in which a
 * resize starts.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Autodesk.AutoCAD.Windows
{
    internal class BeginResizeEventArgs : RoutedEventArgs
    {
        public BeginResizeEventArgs(Direction direction)
            : base(ResizeThumb.BeginResizeEvent)
        {
            ResizeDirection = direction;
        }

        /// <summary>
        /// Assigned only by the constructor.
        /// </summary>
        public Direction ResizeDirection { get; private set; }
    }
}
