using System.ComponentModel;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    public enum BlockUITypeEnum
    {
        kCurrent,
        kRecent,
        kFavorite,
        kLibrary,
        kOther,
    }

    /// <summary>
    /// What a block palette tab shows above and instead of its blocks: its title, and the prompt
    /// while it has none. It follows its source's updates.
    /// </summary>
    public class BlockUIData : INotifyPropertyChanged
    {
        /// <summary>
        /// Between a title's prefix and the file it names.
        /// </summary>
        const string TitleSeparator = ": ";

        string mTitle;
        string mEmptyPromptString;

        public BlockUIData(BlockDataSource src)
        {
            Source = src;
            src.DataUpdated += dataWasUpdatedHandle;
        }

        public BlockDataSource Source { get; }

        public BlockUITypeEnum BlockUIType { get; set; }

        public string Title
        {
            get { return mTitle; }
            set { mTitle = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title))); }
        }

        public string EmptyPromptString
        {
            get { return mEmptyPromptString; }
            set { mEmptyPromptString = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EmptyPromptString))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void dataWasUpdatedHandle(BlockDataSource src)
        {
        }

        /// <summary>
        /// "Prefix: file"; FileNameTrimmingConverter shortens the file part to fit.
        /// </summary>
        public static string buildUITitle(string prefix, string file)
        {
            return prefix + TitleSeparator + file;
        }

        /// <summary>
        /// The prefix and file of a title buildUITitle made; a title without a prefix gives a null
        /// prefix and the whole title as the file.
        /// </summary>
        public static (string, string) parseUITitle(string title)
        {
            int at = title.IndexOf(TitleSeparator, StringComparison.Ordinal);
            return at < 0 ? (null, title) : (title.Substring(0, at), title.Substring(at + TitleSeparator.Length));
        }
    }
}
