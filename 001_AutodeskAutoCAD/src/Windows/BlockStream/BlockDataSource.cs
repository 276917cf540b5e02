using System.Collections.ObjectModel;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    /// <summary>
    /// The tabs of the block palette, each showing one source of blocks.
    /// </summary>
    public enum BlockDataSourceType
    {
        kOther,
        kLibrary,
        kFavorite,
        kRecent,
        kCurrent,
    }

    public enum BlockDataSourceErrorEnum
    {
        kNoError,
        kDataSourceUrlNotExisted,
    }

    public delegate void BlockDataSourceErrorHandler(BlockDataSourceErrorEnum error, object obj, BlockDataSource src);

    /// <summary>
    /// The blocks one tab of the block palette shows (BlockList), read from DataSourceUrl in the
    /// tab's view mode, which each source keeps in its settings. syncBlockList reads them again
    /// and tells the tab (DataUpdated), which shows them sorted by the source's BlockComparer; a
    /// source that cannot read reports it (errorNotifier). A new BlockList is told to the tab's
    /// bindings.
    /// </summary>
    public abstract class BlockDataSource : System.ComponentModel.INotifyPropertyChanged
    {
        protected BlockViewMode mViewMode;
        ObservableCollection<BlockDisplayItem> mBlockList = new ObservableCollection<BlockDisplayItem>();

        protected BlockDataSource()
        {
            mViewMode = readViewMode();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<BlockDisplayItem> BlockList
        {
            get { return mBlockList; }
            set { mBlockList = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(BlockList))); }
        }

        public string DataSourceUrl { get; set; }

        public BlockDataComparer BlockComparer { get; set; }

        public event BlockDataSourceErrorHandler errorNotifier;

        /// <summary>
        /// Raised after the blocks were read again.
        /// </summary>
        public event Action<BlockDataSource> DataUpdated;

        public abstract BlockDataSourceType dataSourceType();

        protected virtual void dataWouldBeUpdated()
        {
        }

        protected virtual void dataWasUpdated()
        {
            DataUpdated?.Invoke(this);
        }

        public virtual void syncBlockListDirect()
        {
        }

        protected virtual void syncBlockListDirectByParam(ObservableCollection<BlockDisplayItem> src)
        {
        }

        /// <summary>
        /// False stops the reading; the base lets it go on.
        /// </summary>
        protected virtual bool preExamineWork(ObservableCollection<BlockDisplayItem> src)
        {
            return true;
        }

        public virtual void updateViewMode(BlockViewMode viewMode)
        {
            if (mViewMode == viewMode)
                return;
            mViewMode = viewMode;
            writeViewMode(viewMode);
        }

        protected virtual BlockViewMode readViewMode()
        {
            return BlockViewMode.kSingle;
        }

        public virtual void writeViewMode(BlockViewMode viewMode)
        {
        }

        /// <summary>
        /// The drawings changed; zeroDoc when none is open.
        /// </summary>
        public virtual void OnDataSourceUpdated(bool zeroDoc)
        {
        }

        public virtual void OnColorThemeChanged()
        {
        }

        /// <summary>
        /// Reads the blocks again: from the list given, or, without one, from the URL.
        /// </summary>
        public void syncBlockList(object param)
        {
            var src = param as ObservableCollection<BlockDisplayItem>;
            if (!preExamineWork(src))
                return;
            dataWouldBeUpdated();
            if (src != null)
                syncBlockListDirectByParam(src);
            else
                syncBlockListDirect();
            dataWasUpdated();
        }

        protected void HandleError(BlockDataSourceErrorEnum error, object obj, BlockDataSource src)
        {
            errorNotifier?.Invoke(error, obj, src);
        }
    }

    /// <summary>
    /// The blocks of the active drawing.
    /// </summary>
    internal class CurrentBlockDataSource : BlockDataSource
    {
        public override BlockDataSourceType dataSourceType() => BlockDataSourceType.kCurrent;

        public override void syncBlockListDirect()
        {
            BlockList.Clear();
            foreach (Autodesk.AutoCAD.Windows.Data.INamedValue block in Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Blocks)
                BlockList.Add(new BlockDisplayItem("", block.Name, 0, 0));
        }

        public override void OnDataSourceUpdated(bool zeroDoc)
        {
            syncBlockList(null);
        }
    }

    /// <summary>
    /// The blocks inserted lately, or those marked as favourites: kept across sessions in a
    /// snapshot (SnapshotConfig) and read back from it. A block inserted in a drawing (the insert
    /// command ending; INSNAME names it) comes first in the recent list.
    /// </summary>
    internal class RecentBlockDataSource : BlockDataSource
    {
        readonly BlockDataSourceType mType;
        readonly RecentBlockSerializerSnapshot mSnapshot;

        public RecentBlockDataSource(BlockDataSourceType type)
        {
            mType = type;
            SnapshotConfig = type == BlockDataSourceType.kRecent ? ConfigSnapshotRecentBlock.Instance : new ConfigSnapshotRecentBlock("Favorites");
            mSnapshot = new RecentBlockSerializerSnapshot(this);
            mSnapshot.Load();
            if (type != BlockDataSourceType.kRecent)
                return;
            foreach (Autodesk.AutoCAD.ApplicationServices.Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
                doc.CommandEnded += onCommandEnded;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated += (sender, e) => e.Document.CommandEnded += onCommandEnded;
        }

        void onCommandEnded(object sender, Autodesk.AutoCAD.ApplicationServices.CommandEventArgs e)
        {
            if (e.GlobalCommandName.IndexOf("INSERT", StringComparison.OrdinalIgnoreCase) < 0 || !(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("INSNAME") is string name) || name.Length == 0)
                return;
            var list = new ObservableCollection<BlockDisplayItem>(BlockList.Where(item => !string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase)));
            list.Insert(0, new BlockDisplayItem(((Autodesk.AutoCAD.ApplicationServices.Document)sender).Database.Filename, name, 0, DateTime.UtcNow.Ticks));
            syncBlockList(list);
        }

        protected override void syncBlockListDirectByParam(ObservableCollection<BlockDisplayItem> src)
        {
            BlockList = src;
        }

        public ConfigSnapshotRecentBlock SnapshotConfig { get; }

        public override BlockDataSourceType dataSourceType() => mType;

        /// <summary>
        /// The snapshot keeps the list; what is read again is written to it.
        /// </summary>
        protected override void dataWasUpdated()
        {
            mSnapshot.Save();
            base.dataWasUpdated();
        }
    }

    /// <summary>
    /// One source of each kind, made when first asked for.
    /// </summary>
    internal class BlockDataSourceManager
    {
        public static BlockDataSourceManager Instance { get; } = new BlockDataSourceManager();

        readonly Dictionary<BlockDataSourceType, BlockDataSource> mSources = new Dictionary<BlockDataSourceType, BlockDataSource>();

        public BlockDataSource GetDataSource(BlockDataSourceType type)
        {
            if (!mSources.TryGetValue(type, out BlockDataSource source))
            {
                switch (type)
                {
                    case BlockDataSourceType.kOther: source = new OtherBlockDataSource(); break;
                    case BlockDataSourceType.kLibrary: source = new LibrariesBlockDataSource(); break;
                    case BlockDataSourceType.kCurrent: source = new CurrentBlockDataSource(); break;
                    default: source = new RecentBlockDataSource(type); break;
                }
                mSources[type] = source;
            }
            return source;
        }
    }
}
