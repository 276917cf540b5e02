using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.AutoCAD.Internal;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    /// <summary>
    /// The block palette (BLOCKSPALETTE): a palette set with a tab for each source of blocks, in
    /// order the current drawing, recent blocks, favourites, libraries and another drawing. Each
    /// tab shows its title, its blocks, and its prompt while it has none; the recent tab's prompt
    /// is its onboarding page. The tabs are read again each time the palette opens, the library
    /// tab from the crawler's first folder as CONFIGBLOCKINDEX last set it, and the current
    /// drawing's tab whenever another drawing becomes active. Each tab shows its blocks sorted by
    /// its source's BlockComparer.
    /// </summary>
    internal class BlockStreamPaletteTabsHost
    {
        public static BlockStreamPaletteTabsHost Instance { get; } = new BlockStreamPaletteTabsHost();

        PaletteSet mPaletteSet;
        TabControl mTabs;
        readonly List<BlockDataSource> mSources = new List<BlockDataSource>();
        RecentBlockOnBoardingSwitcher mRecentOnBoarding;

        /// <summary>
        /// Opens the palette at the tab of the source type given (a BlockDataSourceType).
        /// </summary>
        public void openPalettes(int dataSourceType)
        {
            if (mPaletteSet == null)
                Create();
            BlockDataSourceManager.Instance.GetDataSource(BlockDataSourceType.kLibrary).DataSourceUrl = Crawler.CrawlerConfig.Folders.FirstOrDefault() ?? "";
            foreach (BlockDataSource source in mSources)
                source.syncBlockList(null);
            mTabs.SelectedIndex = Math.Max(0, mSources.FindIndex(source => (int)source.dataSourceType() == dataSourceType));
            mPaletteSet.Visible = true;
            mRecentOnBoarding.onRecentTabDisplayed(true);
        }

        public void closePalettes()
        {
            if (mPaletteSet == null)
                return;
            mPaletteSet.Visible = false;
            mRecentOnBoarding.onRecentTabDisplayed(false);
        }

        void Create()
        {
            BlockDataSourceManager manager = BlockDataSourceManager.Instance;
            BlockDataSource current = manager.GetDataSource(BlockDataSourceType.kCurrent);
            BlockDataSource recent = manager.GetDataSource(BlockDataSourceType.kRecent);
            BlockDataSource favorite = manager.GetDataSource(BlockDataSourceType.kFavorite);
            BlockDataSource library = manager.GetDataSource(BlockDataSourceType.kLibrary);
            BlockDataSource other = manager.GetDataSource(BlockDataSourceType.kOther);
            other.DataSourceUrl = BlockStreamUtils.getBlockNavigateFile();
            mSources.AddRange(new[] { current, recent, favorite, library, other });

            var recentUI = new BlockUIData(recent) { BlockUIType = BlockUITypeEnum.kRecent, Title = ResxResource.GetString("BP_RecentTitle"), EmptyPromptString = ResxResource.GetString("BP_RecentPromptString") };
            mTabs = new TabControl();
            mTabs.Items.Add(CreateTab(new BlockUIData(current) { BlockUIType = BlockUITypeEnum.kCurrent, Title = ResxResource.GetString("BP_CurrentTitle") }));
            mTabs.Items.Add(CreateTab(recentUI));
            mTabs.Items.Add(CreateTab(new BlockUIData(favorite) { BlockUIType = BlockUITypeEnum.kFavorite, Title = ResxResource.GetString("BP_FavoritesTitle") }));
            mTabs.Items.Add(CreateTab(new BlockUIData(library) { BlockUIType = BlockUITypeEnum.kLibrary, Title = ResxResource.GetString("BP_LibrariesTitle") }));
            mTabs.Items.Add(CreateTab(new OtherBlockUIData(other)));

            var recentContent = (DockPanel)((TabItem)mTabs.Items[1]).Content;
            var prompt = (TextBlock)recentContent.Children[1];
            mRecentOnBoarding = new RecentBlockOnBoardingSwitcher((show, text) =>
            {
                prompt.Text = text;
                prompt.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }, recent, recentUI);

            mPaletteSet = new PaletteSet(ResxResource.GetString("BP_PaletteTitle"), new Guid("5F7A9C6B-4E0E-4C28-9C66-3B1A7E0D2A41"))
            {
                DockEnabled = DockSides.Left | DockSides.Right,
            };
            mPaletteSet.AddVisual("Blocks", mTabs, true);
            Application.DocumentManager.DocumentActivated += (sender, e) => current.OnDataSourceUpdated(e.Document == null);
        }

        /// <summary>
        /// A tab: the title, shortened to fit, the prompt, shown while the tab has no blocks
        /// (the recent tab's is its onboarding page), and the blocks by name.
        /// </summary>
        static TabItem CreateTab(BlockUIData data)
        {
            var title = new TextBlock { TextTrimming = TextTrimming.None };
            var titleBinding = new MultiBinding { Converter = new FileNameTrimmingConverter() };
            titleBinding.Bindings.Add(new Binding { RelativeSource = RelativeSource.Self });
            titleBinding.Bindings.Add(new Binding(nameof(BlockUIData.Title)));
            title.SetBinding(TextBlock.TextProperty, titleBinding);

            var prompt = new TextBlock { TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
            prompt.SetBinding(TextBlock.TextProperty, new Binding(nameof(BlockUIData.EmptyPromptString)));
            if (data.BlockUIType != BlockUITypeEnum.kRecent)
            {
                // Checked when the blocks are read again and as blocks arrive later (the library's).
                System.Collections.Specialized.NotifyCollectionChangedEventHandler changed = (sender, e) =>
                    prompt.Visibility = data.Source.BlockList.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                data.Source.DataUpdated += source =>
                {
                    source.BlockList.CollectionChanged -= changed;
                    source.BlockList.CollectionChanged += changed;
                    changed(source, null);
                };
            }

            var blocks = new ListBox { DisplayMemberPath = nameof(BlockDisplayItem.Name) };
            blocks.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(BlockUIData.Source) + "." + nameof(BlockDataSource.BlockList)) { Converter = new SortedBlockListConverter(data.Source) });

            var panel = new DockPanel { DataContext = data };
            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(prompt, Dock.Top);
            panel.Children.Add(title);
            panel.Children.Add(prompt);
            panel.Children.Add(blocks);
            return new TabItem { Header = data.Title, Content = panel };
        }

        /// <summary>
        /// A source's block list as its tab shows it: a view sorted by the source's BlockComparer,
        /// which also places the blocks that arrive later. Every list the source gets passes it.
        /// </summary>
        sealed class SortedBlockListConverter : IValueConverter
        {
            readonly BlockDataSource mSource;

            public SortedBlockListConverter(BlockDataSource source)
            {
                mSource = source;
            }

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value is System.Collections.IList list ? new ListCollectionView(list) { CustomSort = mSource.BlockComparer } : value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
        }
    }
}
