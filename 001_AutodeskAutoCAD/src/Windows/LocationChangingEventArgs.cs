/*
 * Event data holding a location converted by FromPixelToDIP, plus an optional replacement location
 * that a handler may set.
 */
using System;
using System.Windows;
using Point = System.Windows.Point;

namespace Autodesk.AutoCAD.Windows;

internal class LocationChangingEventArgs : EventArgs
{
    internal LocationChangingEventArgs(Point locationInPixel)
    {
        Location = locationInPixel.FromPixelToDIP();
    }

    public Point Location { get; private set; }
    /// <summary>
    /// This stays null unless a handler assigns it.
    /// </summary>
    public Point? NewLocation { get; set; }
}
