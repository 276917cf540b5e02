/*
 * Lets one floating window at a time anchor to an edge or corner of the main canvas, through one
 * shared instance. During a drag, OnDragging checks whether the dragged bounds lie within 25 units
 * of canvas edges and returns an AnchorInfo with the snap point, plus the window's centre and size
 * as fractions of the canvas. Dock stores that info, moves the window and subscribes to its resize
 * and close events. After that, main-window changes and the window's own resizes recompute its
 * position through GetAnchorPosition, until Undock or closing frees the slot.
 */
using System.Windows;
using Autodesk.AutoCAD.Internal.Reactors;

namespace Autodesk.AutoCAD.Windows.Layout
{
    internal class AnchorArea : IDockSite
    {
        /// <summary>
        /// The only anchored window; while it is non-null, both OnDragging and Dock refuse to
        /// anchor another.
        /// </summary>
        private FloatingWindow mAnchoredWindow;
        /// <summary>
        /// Anchor edge and canvas fractions read by every repositioning path; Closed clears it but
        /// Undock leaves it, so CacheWidthProportion still sees the last anchor.
        /// </summary>
        private AnchorInfo mAnchorInfo;
        private static AnchorArea mInstance;

        /// <summary>
        /// One-shot width fraction set by CacheWidthProportion; NaN means none, and Dock(object,
        /// Direction) consumes and resets it.
        /// </summary>
        private double cachedWidthProportion = double.NaN;

        /// <summary>
        /// Every subscribed main-window event ends in UpdateAnchoringWindowPosition, which returns
        /// at once while nothing is anchored.
        /// </summary>
        private AnchorArea()
        {
            ApplicationEventManager.Instance().ApplicationMainWindowMoved += OnMainWindowEvent;
            ApplicationEventManager.Instance().ApplicationMainWindowSized += OnMainWindowEvent;
            ApplicationEventManager.Instance().ApplicationDockLayoutChanged += OnMainWindowEvent;
            ApplicationEventManager.Instance().ApplicationMainWindowVisibleChanged += OnMainWindowEvent;
            ApplicationEventManager.Instance().ApplicationDocumentFrameChanged += OnMainWindowEvent;
        }

        public static AnchorArea Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new AnchorArea();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// Returns null if a window is already anchored, there is no canvas, or the target is near
        /// no edge. Example: canvas (0,0,1000,800) and target at (10,300) sized 200x100 give a left
        /// gap of 10 ≤ 25, so edge Left and snap point (0,300).
        /// </summary>
        public DockInfo OnDragging(DragPosition position)
        {
            // If there is a window currently anchored, we cannot anchor another one.
            if (mAnchoredWindow != null)
            {
                return null;
            }

            Rect canvasRect = Util.GetCanvasRect();
            // If there is no main window, we cannot anchor
            if (canvasRect.IsEmpty)
            {
                return null;
            }

            Rect targetRect = position.TargetBounds;

            Direction anchorEdge = GetAnchorEdge(canvasRect, targetRect, 25);
            if (anchorEdge == Direction.None)
            {
                return null;
            }

            // Starting from the current top-left lets an axis with no anchor keep the dragged
            // coordinate.
            Point snapsTo = targetRect.TopLeft;

            if (anchorEdge.HasFlag(Direction.Top))
            {
                snapsTo.Y = canvasRect.Top;
            }
            if (anchorEdge.HasFlag(Direction.Bottom))
            {
                snapsTo.Y = canvasRect.Bottom - targetRect.Height;
            }
            if (anchorEdge.HasFlag(Direction.Left))
            {
                snapsTo.X = canvasRect.Left;
            }
            if (anchorEdge.HasFlag(Direction.Right))
            {
                snapsTo.X = canvasRect.Right - targetRect.Width;
            }

            // Fraction of the centre along the canvas width (example above: (10+100)/1000 = 0.11);
            // it fills AnchorInfo's horizontalPosition parameter, which GetAnchorPosition uses for
            // X.
            double verticalPosition = (targetRect.Left + targetRect.Width / 2 - canvasRect.Left) / canvasRect.Width;
            double horizontalPosition = (targetRect.Top + targetRect.Height / 2 - canvasRect.Top) / canvasRect.Height;
            double widthProportion = targetRect.Width / canvasRect.Width;
            double heighProportion = targetRect.Height / canvasRect.Height;

            return new AnchorInfo(snapsTo, anchorEdge, verticalPosition, horizontalPosition, widthProportion, heighProportion);
        }

        /// <summary>
        /// Anchors without a drag, centring (0.5) any axis not fixed by the anchor. Example: width
        /// 300 on a 1200-wide canvas gives 0.25, but a pending cached 0.4 wins and is then cleared.
        /// </summary>
        public bool Dock(object target, Direction anchor)
        {
            Util.VerifyNullArguments(target);

            Rect canvasRect = Util.GetCanvasRect();
            // If there is no main window, we cannot anchor
            if (canvasRect.IsEmpty)
            {
                return false;
            }

            // Throws if target is not a FrameworkElement; the overload called below also rejects
            // anything that is not a FloatingWindow.
            Size targetSize = ((System.Windows.FrameworkElement)target).GetSize();

            double proportion = targetSize.Width / canvasRect.Width;

            // We cache the width proportion so restore can be done correctly
            if (!double.IsNaN(cachedWidthProportion))
            {
                proportion = cachedWidthProportion;
                cachedWidthProportion = double.NaN;
            }

            AnchorInfo anchorInfo = new AnchorInfo(new Point(), anchor, 0.5, 0.5, proportion, targetSize.Height / canvasRect.Height);

            anchorInfo.SnapsTo = GetAnchorPosition(canvasRect, targetSize, anchorInfo);

            return Dock(target, anchorInfo);
        }

        /// <summary>
        /// Saves the current width fraction so a later Dock(object, Direction) restores the same
        /// relative width rather than deriving it from the window's size.
        /// </summary>
        public void CacheWidthProportion()
        {
            if (mAnchorInfo == null)
            {
                cachedWidthProportion = double.NaN;
                return;
            }

            cachedWidthProportion = mAnchorInfo.WidthProportion;
        }

        /// <summary>
        /// Returns false unless target is a FloatingWindow, dockInfo is an AnchorInfo and the slot
        /// is free; on success it places the window at SnapsTo and registers the matching dock
        /// position.
        /// </summary>
        public bool Dock(object target, DockInfo dockInfo)
        {
            Util.VerifyNullArguments(target, dockInfo);

            // If there is a window currently anchored, we cannot anchor another one.
            if (mAnchoredWindow != null)
            {
                return false;
            }

            FloatingWindow window = target as FloatingWindow;
            if (window == null)
            {
                return false;
            }

            AnchorInfo anchorInfo = dockInfo as AnchorInfo;
            if (anchorInfo == null)
            {
                return false;
            }

            mAnchoredWindow = window;
            // These keep the window pinned while it resizes and free the slot on close; Undock
            // removes them.
            mAnchoredWindow.SizeChanging += AnchoredWindow_SizeChanging;
            mAnchoredWindow.Closed += AnchoredWindow_Closed;
            mAnchorInfo = anchorInfo;
            window.Left = anchorInfo.SnapsTo.X;
            window.Top = anchorInfo.SnapsTo.Y;
            DockService.SetDock(mAnchoredWindow, Util.ParseDockPosition(anchorInfo.Anchor));

            return true;
        }

        private void AnchoredWindow_Closed(object sender, System.EventArgs e)
        {
            mAnchoredWindow = null;
            mAnchorInfo = null;
        }

        /// <summary>
        /// Stores the new fractions and redirects the window so the anchored edge stays put.
        /// Example: Right-anchored, canvas Right 1000, new width 300 gives X = 700.
        /// </summary>
        private void AnchoredWindow_SizeChanging(object sender, SizeChangingEventArgs e)
        {
            Rect canvasRect = Util.GetCanvasRect();
            if (canvasRect.IsEmpty)
            {
                return;
            }
            
            mAnchorInfo.WidthProportion = e.Size.Width / canvasRect.Width;
            mAnchorInfo.HeightProportion = e.Size.Height / canvasRect.Height;
            
            e.NewLocation = GetAnchorPosition(canvasRect, e.Size, mAnchorInfo);
        }

        /// <summary>
        /// Matches the anchored window or its content; returns false when nothing is anchored or
        /// target is something else.
        /// </summary>
        public bool Undock(object target)
        {
            Util.VerifyNullArguments(target);

            if (mAnchoredWindow != null)
            {
                if (mAnchoredWindow == target || mAnchoredWindow.Content == target)
                {
                    mAnchoredWindow.SizeChanging -= AnchoredWindow_SizeChanging;
                    mAnchoredWindow.Closed -= AnchoredWindow_Closed;
                    DockService.SetDock(mAnchoredWindow, DockPosition.None);
                    mAnchoredWindow = null;
                    return true;
                }
            }
            return false;
        }

        private void OnMainWindowEvent(object sender, System.EventArgs e)
        {
            UpdateAnchoringWindowPosition();
        }

        /// <summary>
        /// Only Top or Bottom anchors rescale the width, to canvas width times the stored fraction
        /// (1200 × 0.25 = 300); height, and width for side anchors, stay -1. newSize carries the
        /// computed width so positioning uses it.
        /// </summary>
        private void UpdateAnchoringWindowPosition()
        {
            if (mAnchoredWindow == null)
            {
                return;
            }

            Rect canvasRect = Util.GetCanvasRect();
            if (canvasRect.IsEmpty)
            {
                return;
            }

            Size currentSize = mAnchoredWindow.GetSize();
            Size newSize = currentSize;

            double newWidth = -1;
            double newHeight = -1;
            
            if (mAnchorInfo.Anchor.HasFlag(Direction.Top) || mAnchorInfo.Anchor.HasFlag(Direction.Bottom))
            {
                newSize.Width = newWidth = canvasRect.Width * mAnchorInfo.WidthProportion;
            }

            mAnchoredWindow.Resize(newWidth, newHeight);

            Point newPosition = GetAnchorPosition(canvasRect, newSize, mAnchorInfo);

            mAnchoredWindow.Left = newPosition.X;
            mAnchoredWindow.Top = newPosition.Y;
        }

        /// <summary>
        /// Top wins over Bottom and Left over Right; an axis with neither is centred on the stored
        /// fraction. Example: canvas Top 0, Height 800, fraction 0.5, height 100 gives Y = 350.
        /// </summary>
        private static Point GetAnchorPosition(Rect canvas, Size targetSize, AnchorInfo anchorInfo)
        {
            Point newPosition = new Point();

            // Vertical Positioning
            if (anchorInfo.Anchor.HasFlag(Direction.Top))
            {
                newPosition.Y = canvas.Top;
            }
            else if (anchorInfo.Anchor.HasFlag(Direction.Bottom))
            {
                newPosition.Y = canvas.Bottom - targetSize.Height;
            }
            else
            {
                newPosition.Y = canvas.Top + canvas.Height * anchorInfo.VerticalPosition - (targetSize.Height / 2);
            }

            // Horizontal Positioning
            if (anchorInfo.Anchor.HasFlag(Direction.Left))
            {
                newPosition.X = canvas.Left;
            }
            else if (anchorInfo.Anchor.HasFlag(Direction.Right))
            {
                newPosition.X = canvas.Right - targetSize.Width;
            }
            else
            {
                newPosition.X = canvas.Left + canvas.Width * anchorInfo.HorizontalPosition - (targetSize.Width / 2);
            }

            return newPosition;
        }

        /// <summary>
        /// A side qualifies when its inward gap lies between 0 and tolerance, so a target sticking
        /// out past an edge does not anchor there. Top is tested before Bottom and Left before
        /// Right, giving at most one edge per axis: a side or a corner.
        /// </summary>
        private static Direction GetAnchorEdge(Rect canvas, Rect target, double tolerance)
        {
            if (!canvas.IntersectsWith(target))
            {
                return Direction.None;
            }

            Thickness border = new Thickness(
                left: target.Left - canvas.Left,
                top: target.Top - canvas.Top,
                right: canvas.Right - target.Right,
                bottom: canvas.Bottom - target.Bottom);

            Direction edge = Direction.None;

            if (border.Top <= tolerance && border.Top >= 0)
            {
                edge |= Direction.Top;
            }
            else if (border.Bottom <= tolerance && border.Bottom >= 0)
            {
                edge |= Direction.Bottom;
            }

            if (border.Left <= tolerance && border.Left >= 0)
            {
                edge |= Direction.Left;
            }
            else if (border.Right <= tolerance && border.Right >= 0)
            {
                edge |= Direction.Right;
            }

            return edge;
        }

        /// <summary>
        /// Reports whether it really hid the window; callers pass that back to Restore, which shows
        /// it again only when true.
        /// </summary>
        public bool Hide()
        {
            if (mAnchoredWindow == null || !mAnchoredWindow.IsVisible)
            {
                return false;
            }

            mAnchoredWindow.Hide();
            return true;
        }

        public void Restore(bool state)
        {
            if (state && mAnchoredWindow != null)
            {
                mAnchoredWindow.Show();
            }
        }

        public void EndDrag() { }

        /// <summary>
        /// Snaps is always true so drags snap to SnapsTo; the fractions are relative to the canvas
        /// rect they were computed from.
        /// </summary>
        private class AnchorInfo : DockInfo
        {
            public AnchorInfo(Point snapsTo, Direction anchorEdge, double horizontalPosition, double verticalPosition, double widthProportion, double heightProportion)
            {
                Snaps = true;
                SnapsTo = snapsTo;
                UnwrapWhenDock = false;
                Anchor = anchorEdge;
                HorizontalPosition = horizontalPosition;
                VerticalPosition = verticalPosition;
                WidthProportion = widthProportion;
                HeightProportion = heightProportion;
            }

            public Direction Anchor { get; set; }
            public double HorizontalPosition { get; set; }
            public double VerticalPosition { get; set; }
            public double WidthProportion { get; set; }
            public double HeightProportion { get; set; }
        }
    }
}
