/*
 * Hides its child entirely when the child cannot fit at its natural width, rather than clipping
 * it. Measuring reports a zero width in that case, and arranging reads that zero back as the
 * signal to collapse.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.Ribbon
{
    class AutoHideBorder : Border
    {
        protected override Size MeasureOverride(Size constraint)
        {
            Size infiniteSize = new Size(double.PositiveInfinity, constraint.Height);
            Child.Measure(infiniteSize);
            Size desiredSize = Child.DesiredSize;
            if (desiredSize.Width > constraint.Width)
            {
                // E.g. a child 300 wide with a constraint of 200 makes the width 0.
                desiredSize.Width = 0;
            }
            return desiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (DesiredSize.Width > 0)
            {
                return base.ArrangeOverride(finalSize);
            }
            else
            {
                // Hide window completely.
                Child.Arrange(new Rect(0, 0, 0, 0));
                return new Size(0, 0);
            }
        }
    }
           
}
