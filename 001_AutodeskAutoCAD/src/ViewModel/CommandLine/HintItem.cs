using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// What kind of suggestion an item is.
    /// </summary>
    internal enum HintCategoryType
    {
        Command,
        DwgContent,
    }

    /// <summary>
    /// Which searcher, and so which kind of content, a suggestion comes from.
    /// </summary>
    internal enum HintItemType
    {
        AutoComplete,
        AutoCorrect,
        InternalCommands,
        Block,
        Hatch,
        Layer,
        TextStyle,
        VisualStyle,
        DimStyle,
        Extended,
    }

    /// <summary>
    /// A suggestion of the command line's drop-down: the text shown (Name), what it stands for
    /// (Value), and what choosing it types at the command line.
    /// </summary>
    internal class HintItem
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public HintCategoryType Type { get; set; }

        public bool ShowsImage { get; set; }

        public bool ShowsToolTip { get; set; }

        public ICommand Command { get; set; }

        public virtual ImageSource Image { get; set; }

        public virtual object ToolTip { get; set; }

        /// <summary>
        /// The text sent to the command line when the suggestion is chosen: its value.
        /// </summary>
        public virtual string GetCommandExecutableString()
        {
            return Value;
        }
    }

    /// <summary>
    /// A suggestion an add-in's searcher makes.
    /// </summary>
    public interface IHintItem
    {
        string GetName();
        string GetValue();
        ImageSource CreateItemIcon();
        ImageSource GetObjectThumbnail();
        string GetCommandExecutableString();
    }

    /// <summary>
    /// An add-in's searcher of named content, registered with VerticalContentSearcherRegister.
    /// </summary>
    public interface ICmdLineSearcher
    {
        string GetCommonMatchString();
        IEnumerable<NameValuePair> GetNameValueCollection();
        IHintItem CreateHintItem(string name, object value);
        string GetSearcherKey();
        string GetSearcherName();
    }
}
