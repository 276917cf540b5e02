/*
 * Runs block-metadata extraction jobs for a drawing as local work items from DasClientLibrary and
 * reports their outcomes. The base item forwards the result text of the pending, failure,
 * output-file-ready and success callbacks into the message queue of the BlockWebSocketClient
 * singleton, and ignores progress, JSON output and completion. Setting Status to Failed calls
 * CacheFailedItems. The derived item supplies the activity id, arguments and timeout, and on
 * failure records the drawing in the failed-drawing cache.
 */
using System.Collections.Generic;
using DasClientLibrary;


namespace Autodesk.AutoCAD.Windows.BlockStream
{
    /// <summary>
    /// CacheFailedItems does nothing at this level, so a failed status only has an effect in
    /// subclasses that override it.
    /// </summary>
    internal class MetadataWorkItem : DasLocalWorkItem
    {
        public MetadataWorkItem()
        {
        }

        public override WorkItemStatus Status
        {
            get => base.Status;
            set 
            {
                // The base setter runs first, so the check below reads the stored value; each
                // assignment of Failed, even a repeated one, calls CacheFailedItems again.
                base.Status = value;
                if (Status == WorkItemStatus.Failed)
                {
                    CacheFailedItems();
                }
            }
        }

        public virtual void CacheFailedItems()
        {
        }

        public override void OnComplete()
        {
        }

        public override void OnFailure(string res)
        {
            // Failure text shares the queue with success and pending text, with no separate
            // outcome marker added here.
            BlockWebSocketClient.Instance.MessageQueue.Enqueue(res);
        }

        public override void OnOutputFileReady(string res)
        {
            BlockWebSocketClient.Instance.MessageQueue.Enqueue(res);
        }

        public override void OnOutputJsonReady(string res)
        {
        }

        public override void OnPending(string res)
        {
            BlockWebSocketClient.Instance.MessageQueue.Enqueue(res);
        }

        public override void OnProgress(string res)
        {
        }

        public override void OnSuccess(string res)
        {
            BlockWebSocketClient.Instance.MessageQueue.Enqueue(res);
        }
    }

    internal class BlockStreamMetadataWorkItem : MetadataWorkItem
    {
        private string mDwg;
        private string mOutputFolder;
        private Autodesk.AutoCAD.Internal.BlockViewMode mViewMode = Autodesk.AutoCAD.Internal.BlockViewMode.kSingle;
        bool mbForFileSnapShot = false;

        public BlockStreamMetadataWorkItem(string dwg, string outputFolder, Autodesk.AutoCAD.Internal.BlockViewMode viewMode, bool bForFileSnapShot = false)
        {
            mDwg = dwg;
            mOutputFolder = outputFolder;
            mViewMode = viewMode;
            mbForFileSnapShot = bForFileSnapShot;
            // This must follow the field assignments above, because it reads mDwg, mViewMode and
            // mbForFileSnapShot.
            ConversationId = BlockWebSocketUtils.GetConverstionId(mDwg, mViewMode, mbForFileSnapShot);

            Priority = WorkItemPriority.Standard;
            // The results folder sits beside the drawing: for a drawing in folder D it is D
            // combined with MetaDataFolderName.
            mOutputFolder = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(dwg), BlockWebSocketUtils.MetaDataFolderName);
        }

        public override List<ActivityArgument> Arguments()
        {
            // The view mode and snapshot flag reach the activity only as this JSON text in the
            // MetadataParam argument.
            var paramValue = BlockWebSocketUtils.PreviewParameterAsJsonString(mViewMode, mbForFileSnapShot);
            return new List<ActivityArgument>
            {
               new ActivityArgument("MetadataParam", "value", "read", paramValue),
               new ActivityArgument("HostDwg", "url", string.Empty, mDwg),
               new ActivityArgument("Results", "url", "put", mOutputFolder)
            };
        }

        public override string ActivityId()
        {
            return "AutoCAD.ExtractBlockFileMetadata+prod";
        }

        // The time one work item may take, as CONFIGDASLOCAL set it.
        public override int Timeout()
        {
            // The cast drops fractional seconds, so a 90.7-second timeout gives 90.
            return (int)DasService.DasServiceClient.Configuration.JobTimeout.TotalSeconds;
        }

        public override void CacheFailedItems()
        {
            // The drawing is cached under the kBlockStream flag.
            FailedWorkItemDrawingCache.Instance.CacheFailedDrawing(mDwg, MetadataFailFlag.kBlockStream);
        }
    }
}
