/*
 * Event data with two independent flags recording whether a window position change moved the
 * window, resized it, or both.
 */
using System;

namespace Autodesk.AutoCAD.Windows;

internal class WindowPositionChangedEventArgs : EventArgs
{
    public WindowPositionChangedEventArgs(bool moved, bool sized)
    {
        Moved = moved;
        Sized = sized;
    }

    public bool Moved { get; private set; }
    public bool Sized { get; private set; }
}
