using System.IO;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;
using DasClientLibrary;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.Windows.BlockStream.DasService
{
    /// <summary>
    /// Sends metadata and indexing work to the local design automation service, within the
    /// configured limits (CONFIGDASLOCAL).
    /// </summary>
    internal static class DasServiceClient
    {
        public static DasLocalConfiguration Configuration { get; } = new DasLocalConfiguration();

        /// <summary>
        /// The client runs at most MaxParallelism work items at once.
        /// </summary>
        public static void Submit(DasLocalWorkItem item)
        {
            DasLocalClient.MaxParallelism = Configuration.MaxParallelism;
            DasLocalClient.Submit(item);
        }

        /// <summary>
        /// SENDWORKITEMMGD: extracts the block metadata of the active drawing.
        /// </summary>
        public static void SendWorkItemMgd()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            string dwg = doc?.Database.Filename;
            if (string.IsNullOrEmpty(dwg))
            {
                doc?.Editor.WriteMessage(ResxResource.GetString("BP_DrawingNotSaved"));
                return;
            }
            var item = new BlockStreamMetadataWorkItem(dwg, Path.GetDirectoryName(dwg), BlockViewMode.kSingle);
            // The answers to this work item are written to the command line, until its "Status"
            // answer ends it.
            Action<ActivityResponse> written = null;
            written = response =>
            {
                if (response.conversationId != item.ConversationId)
                    return;
                doc.Editor.WriteMessage("\n" + response.action + ": " + string.Join(", ", (response.data as Dictionary<string, object>)?.Select(pair => pair.Key + "=" + pair.Value) ?? Enumerable.Empty<string>()));
                if (string.Compare(response.action, "Status", StringComparison.OrdinalIgnoreCase) == 0)
                    BlockWebSocketClient.Instance.MessageReceived -= written;
            };
            BlockWebSocketClient.Instance.MessageReceived += written;
            Submit(item);
        }

        /// <summary>
        /// CONFIGDASLOCAL: asks for the number of work items run at once and the time one may
        /// take, keeping each answer that is a positive number.
        /// </summary>
        public static void ConfigDasLocal()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptResult parallel = ed.GetString(new PromptStringOptions(ResxResource.GetString("BP_DasMaxParallelismPrompt")) { DefaultValue = Configuration.MaxParallelism.ToString(), UseDefaultValue = true });
            if (parallel.Status != PromptStatus.OK)
                return;
            if (int.TryParse(parallel.StringResult, out int count) && count > 0)
                Configuration.MaxParallelism = count;
            PromptResult timeout = ed.GetString(new PromptStringOptions(ResxResource.GetString("BP_DasJobTimeoutPrompt")) { DefaultValue = ((int)Configuration.JobTimeout.TotalMinutes).ToString(), UseDefaultValue = true });
            if (timeout.Status == PromptStatus.OK && int.TryParse(timeout.StringResult, out int minutes) && minutes > 0)
                Configuration.JobTimeout = TimeSpan.FromMinutes(minutes);
        }
    }
}

namespace Autodesk.AutoCAD.Windows.BlockStream.Crawler
{
    /// <summary>
    /// The block library folders the crawler indexes, kept in the block palette's settings.
    /// </summary>
    internal static class CrawlerConfig
    {
        const string Folders_Key = "CrawlerFolders";

        public static List<string> Folders
        {
            get { return BlockStreamUtils.readRegistryString(Folders_Key, "").Split(';', StringSplitOptions.RemoveEmptyEntries).ToList(); }
        }

        /// <summary>
        /// CONFIGBLOCKINDEX Crawler: asks for the folders, separated by semicolons.
        /// </summary>
        public static void ConfigBlockCrawler()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptResult result = ed.GetString(new PromptStringOptions(ResxResource.GetString("BP_CrawlerFoldersPrompt")) { DefaultValue = string.Join(";", Folders), UseDefaultValue = true });
            if (result.Status == PromptStatus.OK)
                BlockStreamUtils.writeRegistryString(Folders_Key, result.StringResult ?? "");
        }
    }

    /// <summary>
    /// Indexes the blocks of the configured library folders.
    /// </summary>
    internal class BlockCrawler
    {
        public static BlockCrawler Instance { get; } = new BlockCrawler();

        /// <summary>
        /// REGENBLOCKINDEX: indexes every configured folder again, from scratch.
        /// </summary>
        public void ReindexCurrentBlockFiles()
        {
            List<string> folders = CrawlerConfig.Folders.Where(Directory.Exists).ToList();
            if (folders.Count == 0)
            {
                Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage(ResxResource.GetString("BP_CrawlerNoFolders"));
                return;
            }
            DasService.DasServiceClient.Submit(new BlockIndexWorkItem(folders, new IndexOptions("1", true, false, false)));
        }
    }
}
