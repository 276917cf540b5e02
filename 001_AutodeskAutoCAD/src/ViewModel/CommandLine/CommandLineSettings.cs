using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// The command line's search options (the INPUTSEARCHOPTIONS dialog edits them) and the
    /// kinds of content it searches, in search order. They are kept in the user's product key
    /// (InputSearchOptions): read at start, written by Save.
    /// </summary>
    internal class CommandLineSettings
    {
        public static CommandLineSettings Instance { get; } = new CommandLineSettings();

        CommandLineSettings()
        {
            foreach (PropertyInfo option in Options)
                option.SetValue(this, Convert.ChangeType(RibbonUtil.ReadProperty(Registry.CurrentUser, SubKey, option.Name, Convert.ToString(option.GetValue(this))), option.PropertyType));
            // The order is kept as "key=enabled" entries.
            mKeptOrder = ((string)RibbonUtil.ReadProperty(Registry.CurrentUser, SubKey, "ContentOrder", "")).Split(';', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Split('=')).ToList();
            List<ContentItem> items = ContentOrderList;
            ContentOrderList = new List<ContentItem>();
            items.ForEach(Place);
        }

        readonly List<string[]> mKeptOrder;

        int KeptIndex(ContentItem item) => mKeptOrder.FindIndex(entry => entry[0] == item.StringKey) is int index && index >= 0 ? index : int.MaxValue;

        /// <summary>
        /// Puts a kind of content at its kept place in the search order, searched as kept; a kind
        /// not kept joins the end, searched.
        /// </summary>
        void Place(ContentItem item)
        {
            item.Enabled = mKeptOrder.Find(entry => entry[0] == item.StringKey)?[1] != bool.FalseString;
            int at = ContentOrderList.FindIndex(other => KeptIndex(other) > KeptIndex(item));
            ContentOrderList.Insert(at < 0 ? ContentOrderList.Count : at, item);
        }

        static string SubKey => HostApplicationServices.Current.UserRegistryProductRootKey + "\\InputSearchOptions";

        IEnumerable<PropertyInfo> Options => GetType().GetProperties().Where(p => p.PropertyType == typeof(bool) || p.PropertyType == typeof(short));

        public void Save()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SubKey);
            foreach (PropertyInfo option in Options)
                key.SetValue(option.Name, Convert.ToString(option.GetValue(this)));
            key.SetValue("ContentOrder", string.Join(";", ContentOrderList.Select(item => item.StringKey + "=" + item.Enabled)));
        }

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

        public List<ContentItem> ContentOrderList { get; set; } = new[] { "Block", "Layer", "Hatch", "TextStyle", "DimStyle", "VisualStyle" }
            .Select(key => new ContentItem(key, Windows.ResxResource.GetString("CML_Content_" + key), true)).ToList();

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
            /// An add-in's kind of content takes its kept place and state in the search order, or
            /// joins the end, searched.
            /// </summary>
            public static void AddExtendedItem(string stringKey, string name)
            {
                Instance.Place(new ContentItem(stringKey, name, true));
            }

            public static void RemoveExtendedItem(string stringKey)
            {
                Instance.ContentOrderList.RemoveAll(i => i.StringKey == stringKey);
            }
        }
    }
}
