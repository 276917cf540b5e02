/*
 * Sets up a block-library indexing job for a remote activity and forwards its results. The
 * constructor writes the library list to a temporary file, resolves the index root, the engine
 * folder and an optional log folder, and derives a conversation id from the libraries. Arguments
 * hands these paths and the option flags to the activity. Failure, pending, output-file and
 * success results are enqueued on the shared IndexWebSocketClient message queue, while completion,
 * JSON output and progress are ignored.
 */
using ACAP = Autodesk.AutoCAD.ApplicationServices.Application;
using QUADATOR = Autodesk.AutoCAD.ApplicationServices.Core;
using ACDB = Autodesk.AutoCAD.DatabaseServices;
using ATE = Autodesk.AutoCAD.Http.Extensions;
using ACG = Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;

using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.Concurrent;
using System.Text;
using System.Diagnostics;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    /// <summary>
    /// Holds the flags that are copied into the activity arguments.
    /// </summary>
    class IndexOptions
    {
        public IndexOptions(string featureVer, bool useLocalCache, bool bPartialLibraryList, bool skipCheck)
        {
            FeatureVersion = featureVer;
            UseLocalCache = useLocalCache;
            IsPartialLibraryList = bPartialLibraryList;
            SkipCheck = skipCheck;
        }

        public string FeatureVersion { get; set; }
        public bool UseLocalCache { get; set; }
        public bool IsPartialLibraryList { get; set; }
        public bool SkipCheck { get; set; }
    }

    class BlockIndexWorkItem : MetadataWorkItem
    {
        private string mIndexRoot;
        private string mEngineFolder;
        private string mReportFolder;
        private string mLibraryListFile;
        private IndexOptions mOptions;

        public BlockIndexWorkItem(List<string> libraries, IndexOptions options)
        {
            this.mOptions = options;
            this.mIndexRoot = BlockStreamUtils.blockIndexCachePath();
            this.mEngineFolder = GetEngineFolder();
            // A report folder is set only when the BLOCKSTREAMLOG system variable is 1 and the
            // local cache is used; otherwise ReportFolder is sent as an empty string.
            this.mReportFolder = BlockStreamLogIsEnabled && options.UseLocalCache ? Path.Combine(this.mIndexRoot, "logs") : "";

            var guid = System.Guid.NewGuid().ToString("n");
            // The hash ignores order, so ["a","b"] and ["b","a"] give the same ConversationId. A
            // duplicate entry is added twice, so it changes the sum.
            ConversationId = $"IndexBlock{GetOrderIndependentHashCode(libraries)}";
            this.mLibraryListFile = Path.Combine(Path.GetTempPath(), $"{guid}.txt");
 
            // Writes one library per line, joined with "\n", as UTF-8. An empty list writes an
            // empty file.
            File.WriteAllText(this.mLibraryListFile, string.Join("\n", libraries), System.Text.Encoding.UTF8);

            // Registers the temporary list file with the client's temp file collection.
            IndexWebSocketClient.Instance.AddIntoTempFileCollection(this.mLibraryListFile);
        }

        public override List<DasClientLibrary.ActivityArgument> Arguments()
        {
            // "value" entries carry literal strings, and the booleans become "True" or "False"
            // through ToString. "url" entries carry file or folder paths.
            return new List<DasClientLibrary.ActivityArgument>() {
                new DasClientLibrary.ActivityArgument("Version", "value", "read", this.mOptions.FeatureVersion),
                new DasClientLibrary.ActivityArgument("IndexRoot", "value", "read", this.mIndexRoot),
                new DasClientLibrary.ActivityArgument("ReportFolder", "value", "read", this.mReportFolder),
                new DasClientLibrary.ActivityArgument("Partial", "value", "read", this.mOptions.IsPartialLibraryList.ToString()),
                new DasClientLibrary.ActivityArgument("SkipCheck", "value", "read", this.mOptions.SkipCheck.ToString()),
                new DasClientLibrary.ActivityArgument("Local", "value", "read", this.mOptions.UseLocalCache.ToString()),
                new DasClientLibrary.ActivityArgument("EngineFolder", "url", "", this.mEngineFolder),
                new DasClientLibrary.ActivityArgument("ConfigFile", "url", "", IndexWebSocketClient.Instance.IndexPipelineConfigurationFilePath),
                new DasClientLibrary.ActivityArgument("LibraryList", "url", "", this.mLibraryListFile),
            };
        }

        /// <summary>
        /// Sums the element hashes, and because addition is commutative the order of the sequence
        /// does not matter. Null elements add 0. In an unchecked context the sum wraps on overflow,
        /// and different sets can still produce the same value.
        /// </summary>
        private int GetOrderIndependentHashCode<T>(IEnumerable<T> source)
        {
            int hash = 0;
            foreach (T element in source)
            {
                hash += EqualityComparer<T>.Default.GetHashCode(element);
            }
            return hash;
        }

        private string GetEngineFolder()
        {
            String exePath = Process.GetCurrentProcess().MainModule.FileName;
            DirectoryInfo parentDir = Directory.GetParent(exePath);
            // Returns the folder of the running executable with any trailing backslash removed.
            return parentDir.FullName.TrimEnd('\\');
        }
        
        private bool BlockStreamLogIsEnabled
        {
            get
            {
                object value = QUADATOR.Application.TryGetSystemVariable("BLOCKSTREAMLOG");
                // Logging is treated as enabled only when the variable exists and equals exactly
                // 1.
                return value != null && (short)value == 1;
            }
        }

        public override string ActivityId()
        {
            return "AutoCAD.IndexBlock+prod";
        }

        public override int Timeout()
        {
            // Evaluates to 10800.
            return 60 * 60 * 3;
        }

        public override void OnComplete()
        {
        }

        /// <summary>
        /// Failure, pending, output-file and success results are each passed unchanged to the same
        /// client queue.
        /// </summary>
        public override void OnFailure(string res)
        {
            IndexWebSocketClient.Instance.MessageQueue.Enqueue(res);
        }

        public override void OnOutputFileReady(string res)
        {
            IndexWebSocketClient.Instance.MessageQueue.Enqueue(res);
        }

        public override void OnOutputJsonReady(string res)
        {
        }

        public override void OnPending(string res)
        {
            IndexWebSocketClient.Instance.MessageQueue.Enqueue(res);
        }

        public override void OnProgress(string res)
        {
        }

        public override void OnSuccess(string res)
        {
            IndexWebSocketClient.Instance.MessageQueue.Enqueue(res);
        }
    }
}
