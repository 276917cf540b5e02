using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Runtime.Serialization;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    /// <summary>
    /// The serializer class for the recent block list
    /// </summary>
    internal class RecentBlockSerializerSnapshot : BlockSerializerSnapshot
    {
        private class RecentBlockMetaData : SnapshotMetaData
        {

            /// <summary>
            /// This name is both the JSON property written and the key read back, so changing it
            /// breaks reading existing files.
            /// </summary>
            internal const String PROP_NAME_LAST_ACCESS_TIME = "LastAccessTime";

            [DataMember(Name = PROP_NAME_LAST_ACCESS_TIME)]
            public long LastAccessTime { get; set; }
        }

        private class RecentSnapshotMetadataConverter : ISnapshotMetaDataConverter
        {
            public BlockDisplayItem convertFromMetaData(string blockName, IDictionary<string, JsonElement> metaData)
            {
                String hostPath = metaData["HostPath"].GetString();
                long modifiedTime = metaData["ModifiedTime"].GetInt64();
                // Each of these keys must be present in the metadata, or the indexer throws; there
                // is no default for an older file without LastAccessTime.
                long lastAccessTime = metaData[RecentBlockMetaData.PROP_NAME_LAST_ACCESS_TIME].GetInt64();

                return new BlockDisplayItem(hostPath, blockName, modifiedTime, lastAccessTime);
            }

            public SnapshotMetaData convertToMetaData(BlockDisplayItem blockDispItem)
            {
                return new RecentBlockMetaData()
                {
                    HostPath = blockDispItem.TranslatedURL,
                    ModifiedTime = blockDispItem.ModifyTime,
                    LastAccessTime = blockDispItem.InsertTime,
                };
            }
        }

        internal RecentBlockSerializerSnapshot(RecentBlockDataSource hostData)
            : base(hostData, new BlockDisplayItemListConverter(hostData.SnapshotConfig, new RecentSnapshotMetadataConverter()))
        {
        }

        protected override bool removeBlock(BlockDisplayItem blkToRemove)
        {
            // The return value stays false unless this entry's snapshot is now owned by nothing
            // else; PlanningToBeDeleted leaves it false because the snapshot is kept.
            bool soleOwner = false;
            switch (blkToRemove.SerializeState)
            {
                // The entry is planned to be deleted.
                case BlockSnapshotSerializeState.PlanningToBeDeleted:
                    // Only remove it from the recent list but keep the underlying snapshot
                    BlockStreamUtils.removeFromRecentBlocks(blkToRemove);
                    break;

                // The entry is already planned not to be stored to the snapshot file
                case BlockSnapshotSerializeState.PlannedNotToSerialize:

                    // Only remove it from the recent list but keep the underlying snapshot
                    BlockStreamUtils.removeFromRecentBlocks(blkToRemove);

                    // Mark the state to be permanently deleted later
                    blkToRemove.SerializeState = BlockSnapshotSerializeState.PlannedRemoval;
                    // The state moves to PlannedRemoval, so a later removeBlock call on this entry
                    // takes the branch that deletes the snapshot files.
                    soleOwner = true;
                    break;

                // Mark this block for deletion. The underlying snapshot is also removed.
                case BlockSnapshotSerializeState.PlannedRemoval:
                    {
                        BlockStreamUtils.cleanupSnapshotFromRecentBlockList(blkToRemove.SnapshotInfo);
                        // Snapshot files are deleted only from this state, after the entry has
                        // left the recent list.
                        BlockSerializerSnapshot.cleanupSnapshotFiles(blkToRemove, SnapshotMetaDataPath.LocalPath, null);
                        soleOwner = true;
                        break;
                    }
            }

            return soleOwner;
        }

        /// <summary>
        /// On equal InsertTime this returns false, so the incoming item wins; the existing item is
        /// kept only when it is strictly newer, e.g. 200 vs 150.
        /// </summary>
        protected override bool subKeepTheExistingItem(BlockDisplayItem existingItem, BlockDisplayItem blockDispItem)
        {
            // Drawings don't have a popularity count, so always use the more recently
            // used block definition if there are multiple definitions for the block.
            if (existingItem.InsertTime > blockDispItem.InsertTime)
            {
                return true;
            }

            return false;
        }
    }
}
