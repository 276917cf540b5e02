/*
 * Supplies the block list read from an external drawing file. OtherBlockDataSource clears its list
 * first. When DataSourceUrl names an existing file, it loads that file's blocks inside an
 * AutoSetLastFileSysvarAndRegistry scope. That scope sets the block navigate-file setting to "."
 * for the load. On disposal it records the URL as the last other drawing file and restores any
 * value it replaced. Sorting uses BlockDataOtherComparer, and the view mode is kept in the
 * registry.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    internal class AutoSetLastFileSysvarAndRegistry : IDisposable
    {
        private bool mbReadLastFileFromRegistry = false;
        private string mOld_navigateFileSysvarValue = null;
        private OtherBlockDataSource mSource;

        private AutoSetLastFileSysvarAndRegistry() { }

        public AutoSetLastFileSysvarAndRegistry(OtherBlockDataSource source)
        {
            mSource = source;
            mOld_navigateFileSysvarValue = BlockStreamUtils.getBlockNavigateFile();
            // When the setting is already ".", the last-file entry is cleared instead, and Dispose
            // then leaves the setting as it is.
            mbReadLastFileFromRegistry = mOld_navigateFileSysvarValue.Equals(".");

            if (mbReadLastFileFromRegistry)
            {
                BlockStreamUtils.setLastOtherDrawingFile("");
            }
            else
            {
                BlockStreamUtils.setBlockNavigateFile(".");
            }
        }

        public void Dispose()
        {
            // This runs even if the load throws, because the using block in syncBlockListDirect
            // disposes on exceptions. The URL is written only when FindFile locates it.
            mSource.saveDataSourceUrl();

            if (!mbReadLastFileFromRegistry)
            {
                BlockStreamUtils.setBlockNavigateFile(mOld_navigateFileSysvarValue);
            }
        }
    }

    public class OtherBlockDataSource : BlockDataSource
    {
        const string View_Mode_Key = "OtherViewMode";

        public OtherBlockDataSource()
            : base()
        {
            this.BlockComparer = new BlockDataOtherComparer();
        }

        public override BlockDataSourceType dataSourceType()
        {
            return BlockDataSourceType.kOther;
        }

        protected override void dataWasUpdated()
        {
            base.dataWasUpdated();
            BlockStreamCIPLog.logNumberOfBlocksInExternalTab(BlockList.Count);
        }

        public override void syncBlockListDirect()
        {
            // Old items are marked invalid before the list is cleared, so any references still
            // held elsewhere see IsValid as false.
            foreach(var i in BlockList)
            {
                i.IsValid = false;
            }
            BlockList.Clear();


            // An empty, whitespace or nonexistent path leaves the list empty and skips the scope,
            // so neither setting is changed.
            if (string.IsNullOrWhiteSpace(DataSourceUrl) 
                || !File.Exists(DataSourceUrl))
            {
                return;
            }

            using (AutoSetLastFileSysvarAndRegistry svar = new AutoSetLastFileSysvarAndRegistry(this))
            {
                // The result replaces BlockList wholesale rather than refilling the list that was
                // just cleared.
                BlockList = BlockStreamUtils.getBlocksFromExternalFile(DataSourceUrl, true, mViewMode);
            }
        }

        public override void OnDataSourceUpdated(bool zeroDoc)
        {

        }

        public override void OnColorThemeChanged()
        {
            this.syncBlockList(null);
        }

        public void saveDataSourceUrl()
        {
            if (string.IsNullOrWhiteSpace(DataSourceUrl))
            {
                return;
            }

            if (BlockStreamUtils.FindFile(DataSourceUrl))
            {
                BlockStreamUtils.setLastOtherDrawingFile(DataSourceUrl);
            }
        }

        protected override BlockViewMode readViewMode()
        {
            // 1 is passed as the fallback, and the stored integer is cast straight to
            // BlockViewMode.
            return (BlockViewMode)BlockStreamUtils.readRegistryInt(View_Mode_Key, 1);
        }

        public override void writeViewMode(BlockViewMode viewMode)
        {
            BlockStreamUtils.writeRegistryInt(View_Mode_Key, (int)viewMode);
        }
    }
}
