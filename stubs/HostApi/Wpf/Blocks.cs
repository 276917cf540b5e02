// Stand-in for the CAD host's block palette core (Autodesk.AutoCAD.Internal): the displayed block
// items, the view modes, and BlockStreamUtils, the wrapper of the host's block services. Plain:
// no drawing is read (an external file gives an empty list), settings are kept in the host's
// registry stand-in under the block palette's key.
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace Autodesk.AutoCAD.Internal
{
    /// <summary>
    /// BlockDisplayItem carries a block's path, name and times, and copyFrom takes over only its
    /// preview, drawing flag and item type; BlockStreamUtils opens the settings key anew on each
    /// read or write, where a missing value or one of another type gives the default, and keeps the
    /// navigate file in the BLOCKNAVIGATE system variable.
    /// </summary>
    public enum BlockViewMode { kSingle = 0, kSmall = 1, kLarge = 2, kList = 3 }

    public enum ItemTypeEnum { BlockItem, FolderItem }

    public enum BlockSnapshotSerializeState { Serialized, PlanningToBeDeleted, PlannedNotToSerialize, PlannedRemoval }

    public enum OnBoardingStateContextEnum { kRecentTab }

    public class BlockDisplayItem
    {
        public BlockDisplayItem(string url, string name, long modifyTime, long insertTime)
        {
            URL = url;
            Name = name;
            ModifyTime = modifyTime;
            InsertTime = insertTime;
        }

        public string URL { get; set; }
        public string TranslatedURL => URL;
        public string Name { get; set; }
        public long ModifyTime { get; set; }
        public long InsertTime { get; set; }
        public string PreviewImage { get; set; }
        public bool IsThumbnailGenerated => !string.IsNullOrEmpty(PreviewImage);
        public bool IsValid { get; set; } = true;
        public bool IsDrawingAsBlock { get; set; }
        public ItemTypeEnum ItemType { get; set; }
        public BlockSnapshotSerializeState SerializeState { get; set; }
        public object SnapshotInfo { get; set; }

        public void copyFrom(BlockDisplayItem other)
        {
            PreviewImage = other.PreviewImage;
            IsDrawingAsBlock = other.IsDrawingAsBlock;
            ItemType = other.ItemType;
        }
    }

    public static class BlockStreamUtils
    {
        private const string Key = "BlockPalette";
        private static string lastOtherDrawingFile = "";

        private static Runtime.RegistryKey Settings =>
            Runtime.Registry.CurrentUser.CreateSubKey(DatabaseServices.HostApplicationServices.Current.UserRegistryProductRootKey + "\\" + Key);

        public static int readRegistryInt(string name, int defaultValue) => Settings.GetValue(name) is int value ? value : defaultValue;
        public static void writeRegistryInt(string name, int value) => Settings.SetValue(name, value);
        public static string readRegistryString(string name, string defaultValue) => Settings.GetValue(name) as string ?? defaultValue;
        public static void writeRegistryString(string name, string value) => Settings.SetValue(name, value);

        public static string getBlockNavigateFile() => ApplicationServices.Core.Application.GetSystemVariable("BLOCKNAVIGATE") as string ?? "";
        public static void setBlockNavigateFile(string file) => ApplicationServices.Core.Application.SetSystemVariable("BLOCKNAVIGATE", file);
        public static void setLastOtherDrawingFile(string file) { lastOtherDrawingFile = file; }
        public static bool FindFile(string file) => File.Exists(file);
        public static int GetLocalServerUage() => 0;
        public static string blockIndexCachePath() => Path.Combine(Path.GetTempPath(), "BlockIndex");

        public static ObservableCollection<BlockDisplayItem> getBlocksFromExternalFile(string file, bool includeDrawing, BlockViewMode viewMode)
            => new ObservableCollection<BlockDisplayItem>();

        public static void UpdateDisplayItemFromPartialResults(string result, ObservableCollection<BlockDisplayItem> items) { }
        public static void removeFromRecentBlocks(BlockDisplayItem item) { }
        public static void cleanupSnapshotFromRecentBlockList(object snapshotInfo) { }
    }

    // Tells the host's "sync your blocks" helper which onboarding context a tab has.
    public static class SyncYourBlockHelper
    {
        public static void setStateContext(OnBoardingStateContextEnum tab, object context) { }
    }
}
