/*
 * A border that can round its measured width up to a multiple of Step and, when ResizeDelay is
 * positive, keeps its previous size until a one-shot timer forces a fresh measure. The timer
 * callback posts to the UI dispatcher at idle priority, where it sets the force flag, invalidates
 * measure and clears the timer so the next measure can start another. The unconstrained width from
 * that measure decides in ArrangeOverride whether the tooltip, filled from a TextBlock child, is
 * enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Threading;

namespace Autodesk.AutoCAD.StatusBar
{
    class GentleBorder : Border
    {
        public static readonly DependencyProperty StepProperty = DependencyProperty.Register(
            "Step", typeof(Double), typeof(GentleBorder),
            new PropertyMetadata(0.0)
            );

        public static readonly DependencyProperty ResizeDelayProperty = DependencyProperty.Register(
            "ResizeDelay", typeof(int), typeof(GentleBorder),
            new PropertyMetadata(0)
            );

        /// <summary>
        /// Sets the multiplication factor for the final width of the border.
        /// </summary>
        public Double Step
        {
            get { return (Double)GetValue(StepProperty);}
            set { SetValue(StepProperty, value); }
        }

        public int ResizeDelay
        {
            get { return (int)GetValue(ResizeDelayProperty); }
            set { SetValue(ResizeDelayProperty, value); }
        }

        Double mDesiredWidth;
        Timer mForceResizeTimer;
        bool mForceResize;

        public GentleBorder()
        {
            // ToolTipOpening is only raised when ToolTip is non-null, so an empty one is set now
            // and its text is filled in when it opens.
            ToolTip = "";
            ToolTipOpening += new ToolTipEventHandler(GentleBorder_ToolTipOpening);
        }

        void DelayedResize(object stateInfo)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)(() => {
                mForceResize = true;
                InvalidateMeasure();
                mForceResizeTimer = null;
            }));
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (mForceResizeTimer == null && ResizeDelay > 0 && Step > 0)
            {
                mForceResizeTimer = new Timer(DelayedResize, null, ResizeDelay, Timeout.Infinite);
            }

            if (mForceResize || ResizeDelay <= 0)
            {
                mForceResize = false;
                // Measuring with unlimited space gives the child's natural width, which arrange
                // compares with the final width to detect clipped content.
                var desired = base.MeasureOverride(new Size(double.PositiveInfinity, double.PositiveInfinity));
                mDesiredWidth = desired.Width;

                desired = base.MeasureOverride(constraint);

                if (Step > 0)
                {
                    // Example: width 37 with Step 10 gives ceiling(3.7) * 10 = 40.
                    desired.Width = Math.Ceiling(desired.Width / this.Step) * this.Step;                    
                }
                return desired;
            }

            // While the timer is pending, the child is measured against the old DesiredSize and
            // that size is returned unchanged.
            base.MeasureOverride(DesiredSize);
            return DesiredSize;
        }
        
        protected override Size ArrangeOverride(Size finalSize)
        {
            ToolTipService.SetIsEnabled(this, mDesiredWidth > finalSize.Width);
            return base.ArrangeOverride(finalSize);
        }

        void GentleBorder_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            TextBlock textBlock = Child as TextBlock;
            ToolTip = (textBlock == null ? "" : textBlock.Text) ?? "";
        }
    }
}
