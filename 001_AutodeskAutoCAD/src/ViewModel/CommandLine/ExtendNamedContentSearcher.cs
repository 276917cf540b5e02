/*
 * Wraps externally supplied ICmdLineSearcher objects as named-content searchers and keeps them in
 * one shared registry keyed by each searcher's key. The wrapper takes its names, values and hint
 * items from the supplied searcher and wraps each item as an extended hint. The registry hands
 * back a wrapper for a settings content item only when that item is enabled and its string key was
 * registered.
 */
using System.Collections.Generic;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    class ExtendNamedContentSearcher : NamedContentSearcher
    {
        private ICmdLineSearcher mExtendedSearcher { get; set; }
        public ExtendNamedContentSearcher(ICmdLineSearcher searcher) : 
            base(HintItemType.Extended, searcher.GetCommonMatchString(), null)
        {
            mExtendedSearcher = searcher;
        }

        protected override IEnumerable<NameValuePair> GetNameValueCollection()
        {
            return mExtendedSearcher.GetNameValueCollection();
        }

        protected override HintItem CreateHintItem(NameValuePair item)
        {
            return new ExtendedHintItem(mExtendedSearcher.CreateHintItem(item.Name, item.Value));
        }
    }

    internal class VerticalContentSearcherService
    {
        static VerticalContentSearcherService _instance;
        public static VerticalContentSearcherService Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new VerticalContentSearcherService();
                return _instance;
            }
        }

        protected Dictionary<string, HintSearcher> mSearchers = new Dictionary<string, HintSearcher>();


        public void AddVerticalSearcher(ICmdLineSearcher searcher)
        {
            // Dictionary.Add throws ArgumentException if a searcher with the same key is already
            // registered; Remove of an unknown key just returns false.
            mSearchers.Add(searcher.GetSearcherKey(), new ExtendNamedContentSearcher(searcher));
        }

        public void RemoveVerticalSearcher(ICmdLineSearcher searcher)
        {
            mSearchers.Remove(searcher.GetSearcherKey());
        }

        public HintSearcher ContextCheck(CommandLineSettings.ContentItem item)
        {
            HintSearcher searcher;
            if (mSearchers.Count > 0 && item.Enabled && mSearchers.TryGetValue(item.StringKey,out searcher))
                return searcher;
            return null;
        }
        
    }
}
