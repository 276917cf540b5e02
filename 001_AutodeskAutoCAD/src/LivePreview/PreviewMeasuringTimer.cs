/*
 * Waits until a given span of ticks has passed since it was armed and live preview is not
 * recording, then raises OnTime once with the stored object. Arming subscribes to the application
 * Idle event, so the check runs only when the application is idle. Firing or clearing unsubscribes
 * and resets the state. ResetTimer always clears first, so rearming replaces the pending object
 * instead of adding a second Idle subscription.
 */
using System;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Autodesk.AutoCAD.LivePreview
{
    class PreviewMeasuringTimer<TMeasurable>
        where TMeasurable : class
    {
        TMeasurable mMeasurable;

        long mMouseEventTick;
        /// <summary>
        /// Measured in DateTime ticks of 100 nanoseconds, so a span of 5,000,000 waits half a
        /// second.
        /// </summary>
        long mTimeSpan;

        public PreviewMeasuringTimer()
        {
        }
        public PreviewMeasuringTimer(TMeasurable measurable, long timeSpan)
        {
            ResetTimer(measurable, timeSpan);
        }
        public event EventHandler<PreviewMeasuringEventArgs<TMeasurable>> OnTime;
        public void ResetTimer(TMeasurable measurable, long timeSpan)
        {
            ClearTimer();
            mMeasurable = measurable;

            // A null measurable leaves the timer cleared and unsubscribed, which is how a caller
            // disarms it.
            if (mMeasurable != null)
            {
                mTimeSpan = timeSpan;
                mMouseEventTick = DateTime.Now.Ticks;
                ApplicationServices.Core.Application.Idle += QuadatorApplication_Idle;
            }
        }

        private void QuadatorApplication_Idle(object sender, EventArgs e)
        {
            // While preview recording is active the handler stays subscribed and simply checks
            // again on the next Idle.
            if ((DateTime.Now.Ticks - mMouseEventTick > mTimeSpan && !Autodesk.AutoCAD.EditorInput.LivePreview.IsPreviewRecording()))
            {
                if (OnTime != null)
                {
                    OnTime(this, new PreviewMeasuringEventArgs<TMeasurable>(mMeasurable));
                }
                ClearTimer();
            }
        }
        public void ClearTimer()
        {
            if (mMeasurable != null)
            {
                ApplicationServices.Core.Application.Idle -= QuadatorApplication_Idle;
                mMeasurable = null;
                mMouseEventTick = 0;
                mTimeSpan = 0;
            }
        }
        public TMeasurable Measurable { get { return mMeasurable; } }
    }
}
