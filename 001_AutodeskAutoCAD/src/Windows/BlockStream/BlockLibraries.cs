using System.Collections.ObjectModel;
using System.IO;
using System.Text.Json;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows.BlockStream.BlockLibraries
{
    /// <summary>
    /// What a library path is.
    /// </summary>
    internal enum DataSourceUrlTypeEnum
    {
        kUnknown,
        kFile,
        kFolder,
    }

    /// <summary>
    /// The kind of each library path seen, so the disk is asked once a path.
    /// </summary>
    internal class DataSourceUrlTypeCache
    {
        public static DataSourceUrlTypeCache Instance { get; } = new DataSourceUrlTypeCache();

        readonly Dictionary<string, DataSourceUrlTypeEnum> mTypes = new Dictionary<string, DataSourceUrlTypeEnum>(StringComparer.OrdinalIgnoreCase);

        public bool isDataSourceUrlCached(string url) => mTypes.ContainsKey(url);

        public DataSourceUrlTypeEnum getDataSourceUrlType(string url) => mTypes.TryGetValue(url, out DataSourceUrlTypeEnum type) ? type : DataSourceUrlTypeEnum.kUnknown;

        public void addDataSourceUrlType(string url, DataSourceUrlTypeEnum type) => mTypes[url] = type;
    }

    internal static class BlockLibraryUtils
    {
        public static DataSourceUrlTypeEnum getPathType(string url)
        {
            if (File.Exists(url))
                return DataSourceUrlTypeEnum.kFile;
            return Directory.Exists(url) ? DataSourceUrlTypeEnum.kFolder : DataSourceUrlTypeEnum.kUnknown;
        }
    }

    /// <summary>
    /// Reads a library's blocks in the host: a drawing's blocks, or a folder's drawings, each a
    /// block of its own.
    /// </summary>
    internal static class LocalServer
    {
        public static ObservableCollection<BlockDisplayItem> getBlockList(string url, ObservableCollection<BlockDisplayItem> list, BlockViewMode viewMode)
        {
            list.Clear();
            if (File.Exists(url))
            {
                foreach (BlockDisplayItem item in BlockStreamUtils.getBlocksFromExternalFile(url, true, viewMode))
                    list.Add(item);
            }
            else if (Directory.Exists(url))
            {
                foreach (string dwg in Directory.EnumerateFiles(url, "*.dwg"))
                    list.Add(new BlockDisplayItem(dwg, Path.GetFileNameWithoutExtension(dwg), File.GetLastWriteTimeUtc(dwg).Ticks, 0) { IsDrawingAsBlock = true });
            }
            return list;
        }
    }

    internal class MetadataExtractionResultEventArgs : EventArgs
    {
        public MetadataExtractionResultEventArgs(string filePath, bool isSucceeded)
        {
            FilePath = filePath;
            IsSucceeded = isSucceeded;
        }

        public string FilePath { get; }
        public bool IsSucceeded { get; }
    }

    internal class MetadataValidationResultEventArgs : EventArgs
    {
        public MetadataValidationResultEventArgs(string filePath, bool isValid)
        {
            FilePath = filePath;
            IsValid = isValid;
        }

        public string FilePath { get; }
        public bool IsValid { get; }
    }

    /// <summary>
    /// A library drawing's block metadata, extracted beside it (BlockWebSocketUtils'
    /// MetaDataFolderName) by metadata work: blocks.json lists the blocks with their preview
    /// images. GetBlockList reports metadata already there, or sends the work and reports when
    /// its answer comes; a drawing whose work failed is read in the host instead. A folder
    /// library needs no metadata: GetBlockList reports its drawings, each a block.
    /// </summary>
    internal class BlockLibraryMetadata : IDisposable
    {
        readonly string mPath;
        string mConversationId;

        public BlockLibraryMetadata(string path)
        {
            mPath = path;
            BlockWebSocketClient.Instance.MessageReceived += OnMessage;
        }

        public event Action<string, List<BlockDisplayItem>> OnBlockListHandler;
        public event Action<string, string, string> OnBlockPreviewHandler;
        public event EventHandler<MetadataValidationResultEventArgs> MetadataValidationResultEventHandler;
        public event EventHandler<MetadataExtractionResultEventArgs> MetadataExtractionResultEventHandler;

        public string GetMetadataRoot()
        {
            return Path.Combine(Path.GetDirectoryName(mPath) ?? "", BlockWebSocketUtils.MetaDataFolderName);
        }

        string BlocksFile => Path.Combine(GetMetadataRoot(), Path.GetFileNameWithoutExtension(mPath) + ".blocks.json");

        public void GetBlockList(BlockViewMode viewMode, bool isDark)
        {
            mConversationId = BlockWebSocketUtils.GetConverstionId(mPath, viewMode, false);
            if (Directory.Exists(mPath))
            {
                OnBlockListHandler?.Invoke(mConversationId, LocalServer.getBlockList(mPath, new ObservableCollection<BlockDisplayItem>(), viewMode).ToList());
                return;
            }
            bool valid = File.Exists(BlocksFile) && File.GetLastWriteTimeUtc(BlocksFile) >= File.GetLastWriteTimeUtc(mPath);
            MetadataValidationResultEventHandler?.Invoke(this, new MetadataValidationResultEventArgs(mPath, valid && !FailedWorkItemDrawingCache.Instance.HasFailed(mPath, MetadataFailFlag.kBlockStream)));
            if (valid)
                OnBlockListHandler?.Invoke(mConversationId, GetFileLibraryBlockListFromMetadataDirectly().ToList());
            else if (!FailedWorkItemDrawingCache.Instance.HasFailed(mPath, MetadataFailFlag.kBlockStream))
                DasService.DasServiceClient.Submit(new BlockStreamMetadataWorkItem(mPath, GetMetadataRoot(), viewMode));
        }

        /// <summary>
        /// The blocks the extracted metadata lists; none when there is none.
        /// </summary>
        public ObservableCollection<BlockDisplayItem> GetFileLibraryBlockListFromMetadataDirectly()
        {
            var items = new ObservableCollection<BlockDisplayItem>();
            if (!File.Exists(BlocksFile))
                return items;
            foreach (JsonElement block in JsonDocument.Parse(File.ReadAllText(BlocksFile)).RootElement.EnumerateArray())
            {
                items.Add(new BlockDisplayItem(mPath, block.GetProperty("Name").GetString(), File.GetLastWriteTimeUtc(mPath).Ticks, 0)
                {
                    PreviewImage = block.TryGetProperty("Preview", out JsonElement preview) ? Path.Combine(GetMetadataRoot(), preview.GetString()) : null,
                });
            }
            return items;
        }

        /// <summary>
        /// A "Preview" answer carries one block's preview; a "Status" answer ends the work.
        /// </summary>
        void OnMessage(ActivityResponse response)
        {
            if (response.conversationId != mConversationId)
                return;
            if (string.Compare(response.action, "Preview", StringComparison.OrdinalIgnoreCase) == 0 && response.data is Dictionary<string, object> data)
                OnBlockPreviewHandler?.Invoke(mConversationId, data.TryGetValue("filePath", out object file) ? file as string : mPath, data.TryGetValue("result", out object result) ? result as string : null);
            else if (string.Compare(response.action, "Status", StringComparison.OrdinalIgnoreCase) == 0)
                MetadataExtractionResultEventHandler?.Invoke(this, new MetadataExtractionResultEventArgs(mPath, response.IsCompleteResponse));
        }

        public void Dispose()
        {
            BlockWebSocketClient.Instance.MessageReceived -= OnMessage;
        }
    }
}
