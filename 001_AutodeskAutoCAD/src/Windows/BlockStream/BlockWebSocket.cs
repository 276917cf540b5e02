using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    /// <summary>
    /// Names that tie a drawing's metadata work to its answers.
    /// </summary>
    internal static class BlockWebSocketUtils
    {
        /// <summary>
        /// The folder beside a drawing that holds its extracted block metadata.
        /// </summary>
        public const string MetaDataFolderName = ".blockmetadata";

        /// <summary>
        /// One id for a drawing, view mode and purpose, the same on every call.
        /// </summary>
        public static string GetConverstionId(string dwg, BlockViewMode viewMode, bool forFileSnapShot)
        {
            string key = (dwg ?? "").ToUpperInvariant() + "|" + (int)viewMode + "|" + forFileSnapShot;
            return Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(key)));
        }

        public static string PreviewParameterAsJsonString(BlockViewMode viewMode, bool forFileSnapShot)
        {
            return JsonSerializer.Serialize(new { viewMode = (int)viewMode, snapshot = forFileSnapShot });
        }
    }

    /// <summary>
    /// The answers of metadata work, queued as they come and handed out on the next idle as
    /// ActivityResponses.
    /// </summary>
    internal class BlockWebSocketClient
    {
        public static BlockWebSocketClient Instance { get; } = new BlockWebSocketClient();

        BlockWebSocketClient()
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += (sender, e) => Dispatch();
        }

        public ConcurrentQueue<string> MessageQueue { get; } = new ConcurrentQueue<string>();

        public event Action<ActivityResponse> MessageReceived;

        protected void Dispatch()
        {
            while (MessageQueue.TryDequeue(out string message))
            {
                ActivityResponse response;
                try
                {
                    response = JsonSerializer.Deserialize<ActivityResponse>(message);
                    if (response?.data is JsonElement data && data.ValueKind == JsonValueKind.Object)
                        response.data = data.EnumerateObject().ToDictionary(p => p.Name, p => (object)(p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.ToString()));
                }
                catch (JsonException)
                {
                    continue;
                }
                if (response != null)
                    MessageReceived?.Invoke(response);
            }
        }
    }

    /// <summary>
    /// The answers of block indexing, written to the command line on the next idle, and the
    /// temporary files the indexing work leaves, deleted when the host quits.
    /// </summary>
    internal class IndexWebSocketClient
    {
        public static IndexWebSocketClient Instance { get; } = new IndexWebSocketClient();

        readonly ConcurrentBag<string> mTempFiles = new ConcurrentBag<string>();

        IndexWebSocketClient()
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += (sender, e) =>
            {
                while (MessageQueue.TryDequeue(out string message))
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("\n" + message);
            };
            Autodesk.AutoCAD.ApplicationServices.Core.Application.BeginQuit += (sender, e) =>
            {
                foreach (string file in mTempFiles)
                    File.Delete(file);
            };
        }

        public ConcurrentQueue<string> MessageQueue { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// The index pipeline's settings, beside the index cache.
        /// </summary>
        public string IndexPipelineConfigurationFilePath => Path.Combine(BlockStreamUtils.blockIndexCachePath(), "pipeline.json");

        public void AddIntoTempFileCollection(string file)
        {
            mTempFiles.Add(file);
        }
    }

    internal enum MetadataFailFlag
    {
        kBlockStream,
        kBlockIndex,
    }

    /// <summary>
    /// The drawings whose metadata work failed, so they are not sent again this session.
    /// </summary>
    internal class FailedWorkItemDrawingCache
    {
        public static FailedWorkItemDrawingCache Instance { get; } = new FailedWorkItemDrawingCache();

        readonly ConcurrentDictionary<string, MetadataFailFlag> mFailed = new ConcurrentDictionary<string, MetadataFailFlag>(StringComparer.OrdinalIgnoreCase);

        public void CacheFailedDrawing(string dwg, MetadataFailFlag flag)
        {
            mFailed[dwg] = flag;
        }

        public bool HasFailed(string dwg, MetadataFailFlag flag)
        {
            return mFailed.TryGetValue(dwg, out MetadataFailFlag failed) && failed == flag;
        }
    }

    internal static class BlockStreamCIPLog
    {
        /// <summary>
        /// Records in the usage log how many blocks the other-drawing tab shows.
        /// </summary>
        public static void logNumberOfBlocksInExternalTab(int count)
        {
            CipUtils cip = CipUtils.Instance();
            if (cip.IsOperational())
                cip.WaypointReachedWithStringAtt(cip.getMacroString("ACCIP_WAYPOINT_BLOCKSPALETTE"), cip.getMacroString("ACCIP_STATE_BLOCKSPALETTE_EXTERNAL"),
                    cip.getMacroString("ACCIP_ATTRIBUTE_BLOCKSPALETTE_COUNT"), count.ToString());
        }
    }
}
