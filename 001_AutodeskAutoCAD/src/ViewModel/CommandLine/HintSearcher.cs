using System.Collections.Specialized;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal enum HintMatchType
    {
        NotMatch,
        HundredPercentMatch,
        CommonMatch,
    }

    /// <summary>
    /// What is being searched for: the text typed and the command it is typed for, if any.
    /// </summary>
    internal class HintSearchContext
    {
        public string UserInput { get; set; }

        public string RelativeCommandName { get; set; }
    }

    /// <summary>
    /// One source of suggestions; DoSearch searches for its Context.
    /// </summary>
    internal abstract class HintSearcher
    {
        public HintSearchContext Context { get; set; } = new HintSearchContext();

        public abstract HintSearchResult DoSearch();
    }

    internal class HintSearchResult
    {
        public HintSearchResult(HintSearcher searcher, IEnumerable<HintItem> hints, HintItem hundredPercentMatch)
        {
            Searcher = searcher;
            Hints = new List<HintItem>(hints);
            HundredPercentMatch = hundredPercentMatch;
        }

        public HintSearcher Searcher { get; }

        public IList<HintItem> Hints { get; }

        /// <summary>
        /// The suggestion whose name is exactly the input, or null.
        /// </summary>
        public HintItem HundredPercentMatch { get; }

        public bool HasResult => Hints.Count > 0;
    }

    internal static class HintNameComparer
    {
        /// <summary>
        /// A name equal to the input, ignoring case, is a hundred-percent match; one that starts
        /// with it is a common match, and so, unless prefixOnly, is one that holds it elsewhere
        /// while the MidString option is on. Empty input matches nothing.
        /// </summary>
        public static HintMatchType Match(string name, string input, bool prefixOnly)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(input))
                return HintMatchType.NotMatch;
            if (string.Equals(name, input, StringComparison.OrdinalIgnoreCase))
                return HintMatchType.HundredPercentMatch;
            if (name.StartsWith(input, StringComparison.OrdinalIgnoreCase))
                return HintMatchType.CommonMatch;
            if (!prefixOnly && CommandLineSettings.Instance.MidString && name.IndexOf(input, StringComparison.OrdinalIgnoreCase) >= 0)
                return HintMatchType.CommonMatch;
            return HintMatchType.NotMatch;
        }
    }

    /// <summary>
    /// Commands and system variables that complete the input, from the host's auto-complete list;
    /// with the MidString option, ones that hold it anywhere too.
    /// </summary>
    internal class AutoCompleteSearcher : CommandLineItemSearcher
    {
        protected override IEnumerable<CommandLineItem> GetCommandLineItemCollection()
        {
            var completion = CommandLineSettings.Instance.MidString ? CommandCompletionType.MidString : CommandCompletionType.Prefix;
            using (AutoCompleteList autoComplete = new AutoCompleteList(Context.UserInput, completion))
            {
                for (int index = 0; index < autoComplete.Length; index++)
                {
                    yield return autoComplete[index];
                }
            }
        }
    }

    /// <summary>
    /// Named objects of the drawing (blocks, layers, text, visual and dimension styles). Typing
    /// the common match string also offers the command that manages them.
    /// </summary>
    internal class BOLSearcher : NamedContentSearcher
    {
        readonly string mCommonMatchString;
        readonly string mContentCommand;

        public BOLSearcher(HintItemType hintItemType, string commonMatchString, StringCollection relativeCmds, string contentCommand)
            : base(hintItemType, commonMatchString, relativeCmds)
        {
            mCommonMatchString = commonMatchString;
            mContentCommand = contentCommand;
        }

        protected override IEnumerable<NameValuePair> GetNameValueCollection()
        {
            DataItemCollections collections = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections;
            IEnumerable<INamedValue> items;
            switch (HintItemType)
            {
                case HintItemType.Block: items = collections.Blocks; break;
                case HintItemType.Layer: items = collections.Layers; break;
                case HintItemType.TextStyle: items = collections.TextStyles; break;
                case HintItemType.VisualStyle: items = collections.VisualStyles; break;
                case HintItemType.DimStyle: items = collections.DimensionStyles; break;
                default: yield break;
            }
            foreach (INamedValue item in items)
            {
                yield return new NameValuePair(item.Name, item);
            }
        }

        public override HintSearchResult DoSearch()
        {
            HintSearchResult result = base.DoSearch();
            if (string.Equals(Context.UserInput, mCommonMatchString, StringComparison.OrdinalIgnoreCase))
                result.Hints.Insert(0, new CommandSysvarHintItem(new CommandLineItem(mContentCommand)));
            return result;
        }
    }
}
