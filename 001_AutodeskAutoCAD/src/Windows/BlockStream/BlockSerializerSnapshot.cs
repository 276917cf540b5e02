using System.IO;
using System.Runtime.Serialization;
using System.Text.Json;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    /// <summary>
    /// What a snapshot keeps of a block besides its name: the drawing it comes from and when that
    /// was modified.
    /// </summary>
    [DataContract]
    internal class SnapshotMetaData
    {
        [DataMember(Name = "HostPath")]
        public string HostPath { get; set; }

        [DataMember(Name = "ModifiedTime")]
        public long ModifiedTime { get; set; }
    }

    /// <summary>
    /// Turns a block into its snapshot entry and back.
    /// </summary>
    internal interface ISnapshotMetaDataConverter
    {
        BlockDisplayItem convertFromMetaData(string blockName, IDictionary<string, JsonElement> metaData);
        SnapshotMetaData convertToMetaData(BlockDisplayItem blockDispItem);
    }

    /// <summary>
    /// A list of blocks as the JSON of a snapshot, a list of {"Name", "MetaData"} entries, and
    /// back; at most the configured number of blocks is written.
    /// </summary>
    internal class BlockDisplayItemListConverter
    {
        public BlockDisplayItemListConverter(ConfigSnapshotRecentBlock config, ISnapshotMetaDataConverter converter)
        {
            Config = config;
            Converter = converter;
        }

        public ConfigSnapshotRecentBlock Config { get; }

        public ISnapshotMetaDataConverter Converter { get; }

        public string ToJson(IEnumerable<BlockDisplayItem> items)
        {
            var entries = items.Take(Config.MaxCount).Select(item =>
            {
                SnapshotMetaData meta = Converter.convertToMetaData(item);
                return new Dictionary<string, object> { ["Name"] = item.Name, ["MetaData"] = JsonSerializer.SerializeToElement(meta, meta.GetType()) };
            });
            return JsonSerializer.Serialize(entries);
        }

        public List<BlockDisplayItem> FromJson(string json)
        {
            var items = new List<BlockDisplayItem>();
            foreach (JsonElement entry in JsonDocument.Parse(json).RootElement.EnumerateArray())
            {
                var meta = entry.GetProperty("MetaData").EnumerateObject().ToDictionary(p => p.Name, p => p.Value);
                items.Add(Converter.convertFromMetaData(entry.GetProperty("Name").GetString(), meta));
            }
            return items;
        }
    }

    /// <summary>
    /// Keeps a block source's list in a snapshot file, metadata.json in the configured folder:
    /// Save writes the blocks the subclass keeps, Load merges the file into the list.
    /// </summary>
    internal abstract class BlockSerializerSnapshot
    {
        readonly BlockDataSource mHostData;
        readonly BlockDisplayItemListConverter mConverter;

        protected BlockSerializerSnapshot(BlockDataSource hostData, BlockDisplayItemListConverter converter)
        {
            mHostData = hostData;
            mConverter = converter;
        }

        public Uri SnapshotMetaDataPath => new Uri(Path.Combine(mConverter.Config.SnapshotFolder, "metadata.json"));

        /// <summary>
        /// Writes the blocks, leaving out those removeBlock takes away.
        /// </summary>
        public void Save()
        {
            if (!mConverter.Config.IsValid)
                return;
            List<BlockDisplayItem> kept = mHostData.BlockList.Where(item => !removeBlock(item)).ToList();
            File.WriteAllText(SnapshotMetaDataPath.LocalPath, mConverter.ToJson(kept));
        }

        /// <summary>
        /// Adds the file's blocks to the list; for a block already there, subKeepTheExistingItem
        /// decides which one stays.
        /// </summary>
        public void Load()
        {
            if (!mConverter.Config.IsValid || !File.Exists(SnapshotMetaDataPath.LocalPath))
                return;
            foreach (BlockDisplayItem item in mConverter.FromJson(File.ReadAllText(SnapshotMetaDataPath.LocalPath)))
            {
                int at = mHostData.BlockList.ToList().FindIndex(i => i.Name == item.Name && i.URL == item.URL);
                if (at < 0)
                    mHostData.BlockList.Add(item);
                else if (!subKeepTheExistingItem(mHostData.BlockList[at], item))
                    mHostData.BlockList[at] = item;
            }
        }

        /// <summary>
        /// True when the block leaves the snapshot, its files going with it.
        /// </summary>
        protected abstract bool removeBlock(BlockDisplayItem blkToRemove);

        protected virtual bool subKeepTheExistingItem(BlockDisplayItem existingItem, BlockDisplayItem blockDispItem)
        {
            return false;
        }

        /// <summary>
        /// Deletes the block's preview image when the snapshot folder holds it.
        /// </summary>
        public static void cleanupSnapshotFiles(BlockDisplayItem item, string metaDataPath, object reserved)
        {
            string folder = Path.GetDirectoryName(metaDataPath);
            if (!string.IsNullOrEmpty(item.PreviewImage) && File.Exists(item.PreviewImage)
                && string.Equals(Path.GetDirectoryName(Path.GetFullPath(item.PreviewImage)), folder, StringComparison.OrdinalIgnoreCase))
                File.Delete(item.PreviewImage);
        }
    }

    /// <summary>
    /// Where a block snapshot is kept and how many blocks it holds: a folder under the roaming
    /// folder (BlockSnapshots\&lt;name&gt;), made when missing. A folder that cannot be made is
    /// reported on the command line once the host is idle, and the snapshot is then not kept.
    /// </summary>
    internal class ConfigSnapshotRecentBlock
    {
        static ConfigSnapshotRecentBlock mInstance;
        readonly BlockSnapshotConfigureErrorReporter mReporter = new BlockSnapshotConfigureErrorReporter();

        public static ConfigSnapshotRecentBlock Instance => mInstance ??= new ConfigSnapshotRecentBlock("Recent");

        public ConfigSnapshotRecentBlock(string name)
        {
            SnapshotFolder = Path.Combine(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.RoamableRootFolder, "BlockSnapshots", name);
            MaxCount = BlockStreamUtils.readRegistryInt(name + "SnapshotMaxCount", 100);
            try
            {
                Directory.CreateDirectory(SnapshotFolder);
                IsValid = true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                mReporter.ErrorMessage = string.Format(ResxResource.GetString("BP_SnapshotFolderError"), SnapshotFolder);
            }
        }

        public string SnapshotFolder { get; }

        public int MaxCount { get; }

        public bool IsValid { get; }
    }
}
