/*
 * Extends the location event data with a size, also converted by FromPixelToDIP, and an optional
 * replacement size.
 */
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Autodesk.AutoCAD.Windows;

internal class SizeChangingEventArgs : LocationChangingEventArgs
{
    public SizeChangingEventArgs(Point locationInPixel, Size sizeInPixel) : 
        base(locationInPixel)
    {
        Size = sizeInPixel.FromPixelToDIP();
    }

    public Size Size { get; private set; }
    /// <summary>
    /// This is null unless a handler supplies a new size.
    /// </summary>
    public Size? NewSize { get; set; }
}
