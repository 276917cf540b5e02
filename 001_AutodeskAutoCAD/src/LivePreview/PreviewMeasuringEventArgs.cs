/*
 * Carries the object whose wait has elapsed to OnTime handlers of the measuring timer.
 */
using System;

namespace Autodesk.AutoCAD.LivePreview
{
    class PreviewMeasuringEventArgs<TMeasurable> : EventArgs
        where TMeasurable : class
    {
        TMeasurable mMeasurable;
        public PreviewMeasuringEventArgs(TMeasurable measurable)
        {
            mMeasurable = measurable;
        }
        public TMeasurable Measurable { get { return mMeasurable; } }
    }
}
