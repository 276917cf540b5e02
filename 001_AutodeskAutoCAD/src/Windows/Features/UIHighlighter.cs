// This is for highlighting Windows Presentation Foundation controls in autocad
// It has two kinds of highlight:
//   1. To draw circles around the corners of controls
//   2. To draw a badge over the control
//

using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Reflection;

using Ctrl = System.Windows.Controls;

using Autodesk.Internal.Windows;
using Rect = System.Windows.Rect;
using static Autodesk.AutoCAD.Util;

namespace Autodesk.AutoCAD.Windows.Features
{
    public static class UIHighlighter
    {

        // This class allows us to create a badge over WPF windows.
        // The badge is a Autodesk.Internal.Windows.Badge class, but 
        // it is sort of protected. We need to use reflection to pull out
        // the shape of the badge and create a badge class.
        internal class ReflectedBadge
        {
            static FieldInfo mShapeInfo;

            public static FrameworkElement GetBadgeInstance()
            {
                // The field lookup is cached once per process, and each call builds a fresh Badge
                // only to take its shape, so every adorner gets its own element.
                if (mShapeInfo == null)
                    mShapeInfo = typeof(Autodesk.Internal.Windows.Badge).GetField("mShape", BindingFlags.NonPublic | BindingFlags.Instance);
                Autodesk.Internal.Windows.Badge badge = new Autodesk.Internal.Windows.Badge();
                // This yields null when the field holds something that is not a FrameworkElement.
                return (mShapeInfo.GetValue(badge) as FrameworkElement);
            }
        }

        internal class BadgeAdorner : FrameworkElementAdorner
        {
            public BadgeAdorner(UIElement adornedElement) : base(adornedElement)
            {
                // The badge shape becomes the adorner's child and is placed at the top right
                // unless Highlight passes another position.
                this.Child = ReflectedBadge.GetBadgeInstance();
                this.ChildPosition = AdornerPosition.CenterTopRight;
            }
        }

        internal enum AdornerType
        {
            Default,
            HighlightBadge,
            Custom,
        }

        internal class DefaultAdorner : Adorner
        {
            public DefaultAdorner(UIElement adornedElement) : base(adornedElement) { }
            protected override void OnRender(DrawingContext drawingContext)
            {
                // RenderSize is in the element's own coordinates, so the circles sit on its
                // corners and half of each lies outside its bounds.
                var adornedElementRect = new Rect(this.AdornedElement.RenderSize);

                var renderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);
                renderBrush.Opacity = 0.2;
                var renderPen = new Pen(new SolidColorBrush(System.Windows.Media.Colors.Navy), 1.5);
                var rectRadius = 5.0;

                // Draw a circle at each corner.
                drawingContext.DrawEllipse(renderBrush, renderPen, adornedElementRect.TopLeft, rectRadius, rectRadius);
                drawingContext.DrawEllipse(renderBrush, renderPen, adornedElementRect.TopRight, rectRadius, rectRadius);
                drawingContext.DrawEllipse(renderBrush, renderPen, adornedElementRect.BottomLeft, rectRadius, rectRadius);
                drawingContext.DrawEllipse(renderBrush, renderPen, adornedElementRect.BottomRight, rectRadius, rectRadius);
            }
        }


        // Lookup table that is used to keep track of the state of the highlights.
        static private Dictionary<FrameworkElement, Adorner> highlightedControls = new Dictionary<FrameworkElement, Adorner>();

        // This must be called on the UI thread
        internal static void Highlight(this FrameworkElement elem, bool doHighlight, AdornerType aType, AdornerPosition pos = AdornerPosition.CenterTopRight, Adorner adornerOverride = null)
        {
            // A hidden element is not highlighted, and a call with doHighlight true on a hidden
            // element that is already highlighted falls through to the removal branch.
            if (doHighlight && elem.Visibility == Visibility.Visible)
            {
                // If we have already highlighted this control, then do nothing.
                if (highlightedControls.ContainsKey(elem))
                    return;

                var adornerLayer = elem.CreateAdornerLayer();
                if (adornerLayer != null)
                {
                    Adorner adorner = null;
                    switch (aType)
                    {
                        case AdornerType.Default:
                            adorner = new DefaultAdorner(elem);
                            break;
                        case AdornerType.HighlightBadge:
                            adorner = new BadgeAdorner(elem) { ChildPosition = pos };
                            break;
                        case AdornerType.Custom:
                            // A Custom request without an override still gets the corner circles.
                            adorner = adornerOverride != null ? adornerOverride : new DefaultAdorner(elem);
                            break;
                    }
                    adornerLayer.Add(adorner);
                    // Recording the adorner here is what lets a later call with doHighlight false
                    // find and remove it; an element whose adorner layer was null is never
                    // recorded.
                    highlightedControls.Add(elem, adorner);
                }
            }
            else if (highlightedControls.ContainsKey(elem))
            {
                // The layer is looked up again at removal time rather than stored with the
                // adorner.
                var removalLayer = AdornerLayer.GetAdornerLayer(elem);
                if (removalLayer != null)
                    removalLayer.Remove(highlightedControls[elem]);
                highlightedControls.Remove(elem);
            }
        }

    }
}
