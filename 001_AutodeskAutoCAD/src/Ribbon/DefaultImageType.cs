/*
 * Lists three default image kinds: an X symbol, a model image and a layout image.
 */
using System.Windows;
using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.Ribbon
{
    enum DefaultImageType
    {
        eXSymbol,
        eModel,
        eLayout,
    }
}
