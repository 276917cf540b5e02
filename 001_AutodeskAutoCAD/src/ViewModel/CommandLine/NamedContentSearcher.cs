using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{

    /// <summary>
    /// Suggests named content whose name matches the input, sorted by name, and records the first
    /// exact match.
    /// </summary>
    abstract internal class NamedContentSearcher : HintSearcher
    {
        public HintItemType HintItemType { get; set; }
        
        /// <summary>
        /// When user input the common match string and select such hint item, user input the command script,whitout any relative command.
        /// for example:when user select the "Style..." hint item,after this event,it will execute command script:"DDSTYLE".(if is textstyle content)
        /// </summary>
        private string CommonMatchString { get; set; }

        /// <summary>
        /// When user input the common match string and select such hint item, user input the command script with this relative command.
        /// It is useful for supporting this Scenario: execute PLOT command . after this command exdcuted, PlotSetup dialog box is opened.
        /// select the pagesetup content item,and this widnow is opened.select the Print Style content item; the dialog print style can be
        /// opened.
        /// PS: the word Hint here comes from System.Next Auto complete theory,So Even the hint text May not exact match user input also,
        /// But this item Only Match user Input 100%.
        /// </summary>
        protected StringCollection RelativeCommands { get; set; }

        public NamedContentSearcher(HintItemType hintItemType, string commonMatchString, StringCollection relativeCmds)
        {
            HintItemType = hintItemType;
            CommonMatchString = commonMatchString;
            RelativeCommands = relativeCmds;
        }

        protected abstract IEnumerable<NameValuePair> GetNameValueCollection();

        public override HintSearchResult DoSearch()
        {
            // Keyed by name, so hints come out sorted by name and a duplicate name keeps only the
            // last item.
            SortedList<string, HintItem> hints = new SortedList<string, HintItem>();
            HintItem hundredPercentMatch = null;
            foreach (var nameValuePair in GetNameValueCollection())
            {
                var hintMatchType = Match(nameValuePair.Name, Context.UserInput);
                if (hintMatchType != HintMatchType.NotMatch)
                {
                    var hintItem = CreateHintItem(nameValuePair);
                    if (hintItem != null)
                    {
                        hints[nameValuePair.Name] = hintItem;
                    }
                    // Keeps the first exact match in enumeration order; if its hint item was null,
                    // a later exact match can still fill the slot.
                    if (hintMatchType == HintMatchType.HundredPercentMatch && hundredPercentMatch == null)
                        hundredPercentMatch = hintItem;
                }
            }
            return new HintSearchResult(this, hints.Values, hundredPercentMatch);
        }

        /// <summary>
        /// A common match is only tried when the name itself fails. Either fallback admits every
        /// item, so typing the common string in any case lists all content.
        /// </summary>
        HintMatchType Match(string contentName, string sUserInput)
        {
            var match = HintNameComparer.Match(contentName, sUserInput, false);
            if(match == HintMatchType.NotMatch)
            {
                if (String.Compare(sUserInput, CommonMatchString, StringComparison.OrdinalIgnoreCase) == 0)
                    return HintMatchType.CommonMatch;
 
                // Also lists everything while the context's relative command is one of
                // RelativeCommands; a null collection turns this off.
                if (RelativeCommands != null && !String.IsNullOrEmpty(Context.RelativeCommandName) && RelativeCommands.Contains(Context.RelativeCommandName))
                    return HintMatchType.CommonMatch;
            }
            return match;
        }

        /// <summary>
        /// Override this to build custom items; returning null leaves the item out of the list.
        /// </summary>
        protected virtual HintItem CreateHintItem(NameValuePair item)
        {
            return HintItemFactory.CreateHintItem(HintItemType, item.Value);
        }
    }
}
