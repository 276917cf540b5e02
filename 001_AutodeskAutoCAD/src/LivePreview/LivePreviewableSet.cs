/*
 * Holds the target, the preview value, the rule and a delay for one live preview, all set once in
 * the constructor and only readable afterwards through ILivePreviewAble.
 */
using System;
using System.Windows;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.LivePreview
{
    class LivePreviewableSet : ILivePreviewAble
    {
        /// <summary>
        /// Arguments are stored without checks, so a null target, value or rule is passed on as it
        /// is.
        /// </summary>
        public LivePreviewableSet(object target, object value, ILivePreviewRule rule, Int16 delayTime)
        {
            PreviewTarget = target;
            PreviewValue = value;
            PreviewRule = rule;
            PreviewDelay = delayTime;
        }
        public object PreviewTarget
        {
            get;
            private set;
        }

        public object PreviewValue
        {
            get;
            private set;
        }

        public ILivePreviewRule PreviewRule
        {
            get;
            private set;
        }

        public short PreviewDelay
        {
            get;
            private set;
        }
    }
}
