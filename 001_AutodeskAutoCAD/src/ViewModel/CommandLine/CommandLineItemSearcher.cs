/*
 * Builds command-line hint results from a sequence of command-line items: each item becomes a
 * hint, and only the first is tested for an exact match with the user input. A derived searcher
 * fills that sequence lazily from an autocomplete list built on the user input, then runs the base
 * search and cuts its hints down to at most the exact match.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// AutoComplete application commands
    /// </summary>
    abstract internal class CommandLineItemSearcher : HintSearcher
    {
        protected abstract IEnumerable<CommandLineItem> GetCommandLineItemCollection();

        public override HintSearchResult DoSearch()
        {
            // Stays null when the sequence is empty or its first item is not an exact match, so
            // the result then reports no exact match.
            HintItem hundredPercentMatch = null;
            var hints = new List<HintItem>();
            int index = 0;
            foreach (var item in GetCommandLineItemCollection())
            {
                var hintItem = new CommandSysvarHintItem(item);
                hints.Add(hintItem);
                // Only the first item, the best completion, is tested for an exact match.
                if (index == 0 &&
                    HintNameComparer.Match(item.Value, Context.UserInput,
                        true) == HintMatchType.HundredPercentMatch)
                    hundredPercentMatch = hintItem;
                index++;
            }

            return new HintSearchResult(this, hints, hundredPercentMatch);
        }
    }

    internal class HundredPercentMatchAutoCompleteSearcher : AutoCompleteSearcher
    {
        public override HintSearchResult DoSearch()
        {
            HintSearchResult result = base.DoSearch();
            if (result.HasResult)
            {
                // Clearing first and then adding back only the exact match means a result that had
                // hints but no exact match ends up with an empty hint list.
                result.Hints.Clear();
                if (result.HundredPercentMatch != null)
                {
                    result.Hints.Add(result.HundredPercentMatch);
                }
            }
            return result;
        }

        protected override IEnumerable<CommandLineItem> GetCommandLineItemCollection()
        {
            // Because the method yields, the using block disposes the list when the enumerator is
            // disposed, whether enumeration finishes or the caller stops early.
            using (AutoCompleteList autoComplete = new AutoCompleteList(Context.UserInput, CommandCompletionType.WordSkip))
            {
                for (int index = 0; index < autoComplete.Length; index++)
                {
                    yield return autoComplete[index];
                }
            }
        }
    }
}
