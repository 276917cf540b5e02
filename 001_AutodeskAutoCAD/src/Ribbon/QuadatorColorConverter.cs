/*
 * Converts between an AutoCAD color and a WPF color for data binding. Convert resolves the AutoCAD
 * color to concrete RGB through GetWPFColorFromQuadatorColor, and ConvertBack builds an RGB
 * AutoCAD color from the WPF color's channels. The resolution handles true, index and by-layer
 * colors, maps none and by-block to white, and falls back to white for any other color method.
 */
using System;
using System.Windows.Media;

using AcColor = Autodesk.AutoCAD.Colors.Color;


using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.Windows;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Data;
using System.Globalization;
namespace Autodesk.AutoCAD.Ribbon
{
    [ValueConversion(typeof(AcColor), typeof(System.Windows.Media.Color))]
    class QuadatorColorConverter : IValueConverter
    {

        public object Convert(object value, Type typeTarget, object param, CultureInfo culture)
        {
            // The cast throws if the bound value is not an AutoCAD color.
            AcColor quadatorColor = (AcColor)value;
            return GetWPFColorFromQuadatorColor(quadatorColor);
        }

        public object ConvertBack(object value, Type typeTarget, object param, CultureInfo culture)
        {
            // Alpha is dropped: a WPF color with A=128, R=10, G=20, B=30 becomes an RGB color of
            // 10, 20, 30. The result is always by-color, even if the source was first produced
            // from a layer or index color.
            System.Windows.Media.Color temp = (System.Windows.Media.Color)value;
            return AcColor.FromRgb(temp.R, temp.G, temp.B);
        }

        private System.Windows.Media.Color GetWPFColorFromQuadatorColor(AcColor quadatorColor)
        {
            // White is the result for any color method not matched by the branches below.
            System.Windows.Media.Color returnColor = System.Windows.Media.Colors.White;
            if (quadatorColor.IsByColor)
            {
                returnColor = System.Windows.Media.Color.FromRgb(quadatorColor.Red, quadatorColor.Green, quadatorColor.Blue);
            }
            else if (quadatorColor.IsNone)
            {
                returnColor = System.Windows.Media.Color.FromRgb(255, 255, 255);
            }
            else if (quadatorColor.IsByBlock)
            {
                returnColor = System.Windows.Media.Color.FromRgb(255, 255, 255);
            }
            else if (quadatorColor.IsByLayer)
            {
                // By-layer is resolved against the current layer of the working database, not
                // against the layer of any particular object.
                Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                if (db != null)
                {
                    AcColor drawingColor = AcColor.FromRgb(255, 255, 255);
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        using (LayerTableRecord layer = (LayerTableRecord)trans.GetObject(db.Clayer, OpenMode.ForRead))
                        {
                            drawingColor = layer.Color;
                        }
                        // Committing ends the read-only transaction normally instead of leaving it
                        // to be aborted on dispose.
                        trans.Commit();
                    }
                    // The layer's own color is usually by-index or true color, so this recursive
                    // call resolves it through those branches.
                    returnColor = GetWPFColorFromQuadatorColor(drawingColor);
                }
                else
                {
                    returnColor = System.Windows.Media.Color.FromRgb(255, 255, 255);
                }
            }
            else if (quadatorColor.IsByAci)
            {
                // ColorValue gives the RGB that the color index maps to, so index colors come out
                // as concrete RGB values.
                System.Drawing.Color aciColor = quadatorColor.ColorValue;
                returnColor = System.Windows.Media.Color.FromRgb(aciColor.R, aciColor.G, aciColor.B);
            }
            return returnColor;
        }
    }
}
