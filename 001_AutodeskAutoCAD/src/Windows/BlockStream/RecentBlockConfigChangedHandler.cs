/*
 * Defines a delegate with the same sender and PropertyChangedEventArgs shape as
 * PropertyChangedEventHandler.
 */
using System.ComponentModel;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    internal delegate void RecentBlockConfigChangedHandler(object sender, PropertyChangedEventArgs e);
}
