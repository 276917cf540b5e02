/*
 * Records whether nothing changed, a layout changed, or the layout dictionary changed.
 */
using System.Windows;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Ribbon
{
    enum QuickViewLayoutUpdateState
    {
        eNotModified,
        eLayoutModified,
        eLayoutDictionaryModified
    }
}
