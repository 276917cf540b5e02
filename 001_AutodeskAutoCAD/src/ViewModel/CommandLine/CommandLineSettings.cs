namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// The command line's search options (the INPUTSEARCHOPTIONS dialog edits them) and the
    /// kinds of content it searches, in search order.
    /// </summary>
    internal class CommandLineSettings
    {
        public static CommandLineSettings Instance { get; } = new CommandLineSettings();

        public bool AutoComplete { get; set; } = true;
        public bool AutoCorrect { get; set; } = true;
        public bool SupportAutoCorrect { get; set; } = true;
        public short DelayTime { get; set; } = 300;
        public short MisTypeTimes { get; set; } = 3;
        public bool RememberMisType { get; set; } = true;
        public bool SearchContent { get; set; } = true;
        public bool MidString { get; set; } = true;
        public bool DisplaySysvar { get; set; } = true;
        public bool SeparateSysvar { get; set; } = true;
        public bool SortByUsage { get; set; } = true;
        public bool ShowTooltip { get; set; } = true;

        public List<ContentItem> ContentOrderList { get; set; } = new List<ContentItem>
        {
            new ContentItem("Block", "Blocks", true),
            new ContentItem("Layer", "Layers", true),
            new ContentItem("Hatch", "Hatch Patterns", true),
            new ContentItem("TextStyle", "Text Styles", true),
            new ContentItem("DimStyle", "Dimension Styles", true),
            new ContentItem("VisualStyle", "Visual Styles", true),
        };

        /// <summary>
        /// A kind of content the command line searches: its key, the name the options dialog
        /// shows, and whether it is searched.
        /// </summary>
        internal class ContentItem
        {
            public ContentItem(string stringKey, string name, bool enabled)
            {
                StringKey = stringKey;
                Name = name;
                Enabled = enabled;
            }

            public string StringKey { get; }

            public string Name { get; }

            public bool Enabled { get; set; }

            /// <summary>
            /// The content kind of that name as the dialog left it; null for a name no longer
            /// listed.
            /// </summary>
            public static ContentItem CreateWithName(string name, bool enabled)
            {
                ContentItem item = Instance.ContentOrderList.Find(i => i.Name == name);
                return item == null ? null : new ContentItem(item.StringKey, name, enabled);
            }

            /// <summary>
            /// An add-in's kind of content joins the end of the search order, searched.
            /// </summary>
            public static void AddExtendedItem(string stringKey, string name)
            {
                Instance.ContentOrderList.Add(new ContentItem(stringKey, name, true));
            }

            public static void RemoveExtendedItem(string stringKey)
            {
                Instance.ContentOrderList.RemoveAll(i => i.StringKey == stringKey);
            }
        }
    }

    /// <summary>
    /// The command line's shared state: LastDWGResized tells windows over the drawing that the
    /// last drawing window changed size.
    /// </summary>
    internal class CommandLineViewModel
    {
        public static CommandLineViewModel Instance { get; } = new CommandLineViewModel();

        public event EventHandler LastDWGResized;
    }
}
