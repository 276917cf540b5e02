/*
 * Supplies the block list for a block-library path by driving a BlockLibraryMetadata object and
 * merging what its callbacks return into the inherited BlockList. dataWouldBeUpdated must run
 * before the other members use mLibrary, since it creates the library for the current
 * DataSourceUrl, sets a fresh conversation id and subscribes the four handlers. The list and
 * preview callbacks are dropped unless their conversation id matches, so results from an earlier
 * URL or view mode are ignored. After a view-mode change, mbUpdatePreviewOnly makes the next list
 * callback refresh previews rather than add items. The view mode is stored in the registry under
 * View_Mode_Key.
 */
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows.BlockStream.BlockLibraries;
using Autodesk.Windows.Themes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    internal class LibrariesBlockDataSource : BlockDataSource
    {
        private const string View_Mode_Key = "LibrariesViewMode";
        private string mMetadataRootDir;
        private string mConversationId;
        /// <summary>
        /// False after a data-source reset, so the next list fills BlockList; true after a
        /// view-mode change, so the next list only updates previews of existing items.
        /// </summary>
        private bool mbUpdatePreviewOnly = false;
        /// <summary>
        /// Disposed and replaced on each reset; updateViewMode and the extraction handler use it
        /// without a null check, so dataWouldBeUpdated must have run first.
        /// </summary>
        private BlockLibraryMetadata mLibrary;

        /// <summary>
        /// Cancelled and replaced each time dataWouldBeUpdated resets the source.
        /// </summary>
        private CancellationTokenSource mCts;
        public LibrariesBlockDataSource()
        {
            BlockComparer = new BlockDataLibraryComparer();
            // Routes kDataSourceUrlNotExisted, raised by preExamineWork, to errorOccurred, which
            // empties the list.
            this.errorNotifier += errorOccurred;
        }

        private void OnBlockLibraryBlockList(string conversationId, List<BlockDisplayItem> itemList)
        {
            if (string.IsNullOrEmpty(DataSourceUrl) || conversationId != mConversationId) return;
            // In fill mode a batch is taken only into an empty list, so a second batch for the
            // same conversation is ignored.
            if (BlockList.Count > 0 && !mbUpdatePreviewOnly) return;
            if (mbUpdatePreviewOnly)
            {
                foreach (var item in BlockList)
                {
                    // Items match on URL and Name; removing each matched entry lets duplicates
                    // pair off in order, e.g. two "A" items take the first and then the second "A"
                    // entry.
                    var index = itemList.FindIndex(i => (i.URL == item.URL) && (i.Name == item.Name));
                    if (index < 0) continue;
                    item.PreviewImage = itemList[index].PreviewImage;
                    itemList.RemoveAt(index);
                }
            }
            else
            {
                foreach (var item in itemList)
                {
                    // BlockList gets new BlockDisplayItem objects built from each received item's
                    // URL, name and times, then filled by copyFrom.
                    var newDisPlayItem = new Autodesk.AutoCAD.Internal.BlockDisplayItem(item.URL, item.Name, item.ModifyTime, item.InsertTime);
                    newDisPlayItem.copyFrom(item);
                    BlockList.Add(newDisPlayItem);
                }
            }
            
        }

        private void OnBlockLibraryBlockPreview(string conversationId, string filePath, string result)
        {
            // Unlike the list callback, only the conversation id is checked here.
            if (conversationId != mConversationId) return;
            UpdateBlockPreviewFromPartialResults(result);

        }

        private void errorOccurred(BlockDataSourceErrorEnum error, object obj, BlockDataSource src)
        {
            if (error == BlockDataSourceErrorEnum.kDataSourceUrlNotExisted)
            {
                this.BlockList.Clear();
                return;
            }
        }

        /// <summary>
        /// Path type is computed once per URL through getPathType and cached, including a kUnknown
        /// result.
        /// </summary>
        private DataSourceUrlTypeEnum blockLibraryPathType()
        {
            var drawingResult = DataSourceUrlTypeEnum.kUnknown;
            if (string.IsNullOrEmpty(DataSourceUrl)) return drawingResult;
            if (DataSourceUrlTypeCache.Instance.isDataSourceUrlCached(DataSourceUrl))
            {
                drawingResult = DataSourceUrlTypeCache.Instance.getDataSourceUrlType(DataSourceUrl);
            }
            else
            {
                drawingResult = BlockLibraryUtils.getPathType(DataSourceUrl);
                DataSourceUrlTypeCache.Instance.addDataSourceUrlType(DataSourceUrl, drawingResult);
            }
            return drawingResult;
        }
        //库文件有变化时，使用自己的路径抽取方区块
        private void LibraryMetadataExtractionResultEventHandler(object sender, MetadataExtractionResultEventArgs e)
        {
            // Case-insensitive match, so a path differing only in letter case still counts as this
            // source.
            if (!e.IsSucceeded||string.Compare(e.FilePath,DataSourceUrl,StringComparison.OrdinalIgnoreCase)!=0) return;
            if (BlockList.Count == 0)
            {
                // An empty list is replaced wholesale by the freshly extracted metadata.
                BlockList = mLibrary.GetFileLibraryBlockListFromMetadataDirectly();
                return;
            }
            var itemList = mLibrary.GetFileLibraryBlockListFromMetadataDirectly().ToList();
            if (itemList.Count <= 0) return;
            foreach (var item in BlockList)
            {
                // Items whose thumbnail is already generated keep their current preview.
                if (item.IsThumbnailGenerated) continue;
                var index = itemList.FindIndex(i => (i.URL == item.URL) && (i.Name == item.Name));
                if (index >= 0)
                {
                    item.PreviewImage = itemList[index].PreviewImage;
                    itemList.RemoveAt(index);
                }
            }
        }
        //校验元数据失败后，更新区块列表
        private void LibraryMetadataValidationResultEventHandler(object sender, MetadataValidationResultEventArgs e)
        {
            if (!e.FilePath.Equals(DataSourceUrl, StringComparison.OrdinalIgnoreCase)) return;
            var blockLibraryPath = DataSourceUrlTypeCache.Instance.getDataSourceUrlType(DataSourceUrl);
            if (blockLibraryPath == DataSourceUrlTypeEnum.kUnknown) return;
            // Only invalid metadata for a file-type path triggers a reload through LocalServer
            // into BlockList.
            if (!e.IsValid && blockLibraryPath == DataSourceUrlTypeEnum.kFile)
            {
                LocalServer.getBlockList(DataSourceUrl, BlockList, mViewMode);
            }
        }

        //更新每项item的预览图
        private void UpdateBlockPreviewFromPartialResults(string result)
        {
            BlockStreamUtils.UpdateDisplayItemFromPartialResults(result, BlockList);
        }
        public override BlockDataSourceType dataSourceType()
        {
            return BlockDataSourceType.kLibrary;
        }

        public override void updateViewMode(BlockViewMode viewMode)
        {
            // Captured before base.updateViewMode so the change test compares against the mode in
            // effect before this call.
            var oldValue = this.mViewMode;
            base.updateViewMode(viewMode);
            var HideEdge = (BlockStreamUtils.GetLocalServerUage() == 0);
            // When GetLocalServerUage returns 0, nothing past the base update runs.
            if (HideEdge) return;
            if (oldValue != viewMode)
            {
                foreach (var item in BlockList)
                {
                    item.PreviewImage = "WebSocket_Generating";
                }
                // A new conversation id makes late results for the old mode fall through the id
                // checks.
                mConversationId = BlockWebSocketUtils.GetConverstionId(DataSourceUrl, mViewMode, false);
                mbUpdatePreviewOnly = true;
                mLibrary.GetBlockList(viewMode, ThemeManager.Instance.CurrentPaletteTheme.IsDark);
            }
        }

        protected override bool preExamineWork(ObservableCollection<Autodesk.AutoCAD.Internal.BlockDisplayItem> src)
        {
            if (!base.preExamineWork(src)) return false;
            // An unknown path type reports kDataSourceUrlNotExisted, which errorOccurred turns
            // into an emptied BlockList.
            if (blockLibraryPathType() == DataSourceUrlTypeEnum.kUnknown)
            {
                HandleError(BlockDataSourceErrorEnum.kDataSourceUrlNotExisted, null, this);
                return false;
            }
            return true;
        }
        protected override void dataWouldBeUpdated()
        {            
            base.dataWouldBeUpdated();
            // With no URL, the previous library, token source and conversation id stay in place.
            if (string.IsNullOrEmpty(DataSourceUrl)) return;
            mbUpdatePreviewOnly = false;
            mConversationId = BlockWebSocketUtils.GetConverstionId(DataSourceUrl, mViewMode, false);
            if (mLibrary != null)
            {
                // The old library is disposed before a new one is built and given the handlers.
                mLibrary.Dispose();
            }
            if (mCts != null) mCts.Cancel();
            mCts = new CancellationTokenSource();
            mLibrary = new BlockLibraryMetadata(DataSourceUrl);
            mLibrary.OnBlockListHandler += OnBlockLibraryBlockList;
            mLibrary.OnBlockPreviewHandler += OnBlockLibraryBlockPreview;
            mLibrary.MetadataValidationResultEventHandler += LibraryMetadataValidationResultEventHandler;
            mLibrary.MetadataExtractionResultEventHandler += LibraryMetadataExtractionResultEventHandler;
            mMetadataRootDir = mLibrary.GetMetadataRoot();
        }

        protected override void dataWasUpdated()
        {
            base.dataWasUpdated();
        }
        protected override void syncBlockListDirectByParam(ObservableCollection<Autodesk.AutoCAD.Internal.BlockDisplayItem> src)
        {
            base.syncBlockListDirectByParam(src);
            // Only a different collection is reloaded through LocalServer and assigned.
            if (src != BlockList) BlockList = LocalServer.getBlockList(DataSourceUrl, src, mViewMode);
        }
        public override void syncBlockListDirect()
        {
            foreach (var item in BlockList)
            {
                // Items are marked invalid before removal, so holders of these objects can see
                // they are stale.
                item.IsValid = false;
            }
            BlockList.Clear();
            if (string.IsNullOrWhiteSpace(DataSourceUrl)) return;
            // The library's blocks are asked for once the list is cleared, so they stay in it.
            mLibrary?.GetBlockList(mViewMode, ThemeManager.Instance.CurrentPaletteTheme.IsDark);
            if (BlockStreamUtils.GetLocalServerUage() == 0)
            {
                // When GetLocalServerUage returns 0, only file-type paths are read directly from
                // the external file, replacing BlockList.
                if (DataSourceUrlTypeCache.Instance.getDataSourceUrlType(DataSourceUrl) != DataSourceUrlTypeEnum.kFile) return;
                BlockList = BlockStreamUtils.getBlocksFromExternalFile(DataSourceUrl, true, mViewMode);
            }
        }

        public override void OnColorThemeChanged()
        {
            // A full resync reloads blocks, and GetBlockList is passed the current theme's IsDark
            // flag.
            this.syncBlockList(null);
        }

        protected override BlockViewMode readViewMode()
        {
            // The stored integer is cast straight to BlockViewMode, with 1 as the second argument
            // to readRegistryInt.
            return (BlockViewMode)BlockStreamUtils.readRegistryInt(View_Mode_Key, 1);
        }

        public override void writeViewMode(BlockViewMode viewMode)
        {
            BlockStreamUtils.writeRegistryInt(View_Mode_Key, (int)viewMode);
        }
    }
}
