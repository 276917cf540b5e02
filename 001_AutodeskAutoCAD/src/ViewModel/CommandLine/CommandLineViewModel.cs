using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// The command line's view model. The host's command-line window gives it what is typed
    /// (Search) and shows the hints it returns; a chosen hint runs through AcHintItem's commands.
    /// LastDWGResized tells windows over the drawing that the last drawing window changed size.
    /// </summary>
    public class CommandLineViewModel
    {
        public static CommandLineViewModel Instance { get; } = new CommandLineViewModel();

        public event EventHandler LastDWGResized;

        CommandLineViewModel()
        {
            AcHintItem.CmdExecuteHintItem = new HintCommand(hint => Util.SendStringToExecute(null, hint.GetCommandExecutableString(), true, false, true, false));
            AcHintItem.CmdSearchHintItemHelp = new HintCommand(hint => Application.InvokeHelp(null, hint.Value));
            AcHintItem.CmdSearchHintItemOnInternet = new HintCommand(hint => Application.PostSearchQuery(hint.Value));
        }

        /// <summary>
        /// How long, in milliseconds, the window waits after a key before it searches.
        /// </summary>
        public int DelayTime => CommandLineSettings.Instance.DelayTime;

        /// <summary>
        /// Whether the window orders the commands it shows by how often they are used.
        /// </summary>
        public bool SortByUsage => CommandLineSettings.Instance.SortByUsage;

        /// <summary>
        /// The host calls this when the last drawing window changes size.
        /// </summary>
        public void OnLastDWGResized()
        {
            LastDWGResized?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The hints for the text typed and the command it is typed for (or null): the commands
        /// that complete it (with auto-complete off, only the one it names exactly), system
        /// variables among them, after them with SeparateSysvar, or none without DisplaySysvar;
        /// then, with content search on, the drawing's content of each enabled kind in the
        /// search order, an add-in's kinds through their registered searchers.
        /// </summary>
        public System.Collections.IList Search(string input, string commandName)
        {
            CommandLineSettings settings = CommandLineSettings.Instance;
            var context = new HintSearchContext { UserInput = input, RelativeCommandName = commandName };
            HintSearcher commandSearcher = settings.AutoComplete ? new AutoCompleteSearcher() : new HundredPercentMatchAutoCompleteSearcher();
            commandSearcher.Context = context;
            var commands = commandSearcher.DoSearch().Hints.Where(hint => settings.DisplaySysvar || !IsSysvar(hint)).ToList();
            var hints = settings.SeparateSysvar ? commands.Where(hint => !IsSysvar(hint)).Concat(commands.Where(IsSysvar)).ToList() : commands;
            if (!settings.SearchContent)
                return hints;
            foreach (CommandLineSettings.ContentItem item in settings.ContentOrderList.Where(item => item.Enabled))
            {
                HintSearcher searcher = CreateSearcher(item.StringKey) ?? VerticalContentSearcherService.Instance.ContextCheck(item);
                if (searcher == null)
                    continue;
                searcher.Context = context;
                hints.AddRange(searcher.DoSearch().Hints);
            }
            return hints;
        }

        static bool IsSysvar(HintItem hint)
        {
            return Autodesk.AutoCAD.ApplicationServices.Core.Application.TryGetSystemVariable(hint.Value) != null;
        }

        static HintSearcher CreateSearcher(string contentKey)
        {
            switch (contentKey)
            {
                case "Block": return new BOLSearcher(HintItemType.Block, "Block", Util.CreateStringCollection("INSERT", "-INSERT"), "INSERT");
                case "Layer": return new BOLSearcher(HintItemType.Layer, "Layer", Util.CreateStringCollection("LAYER", "-LAYER"), "LAYER");
                case "Hatch": return new HatchPatternSearcher();
                case "TextStyle": return new BOLSearcher(HintItemType.TextStyle, "Style", Util.CreateStringCollection("STYLE", "-STYLE"), "DDSTYLE");
                case "DimStyle": return new DimStyleSearcher();
                case "VisualStyle": return new BOLSearcher(HintItemType.VisualStyle, "VisualStyles", Util.CreateStringCollection("VISUALSTYLES", "-VISUALSTYLES"), "VISUALSTYLES");
                default: return null;
            }
        }

        /// <summary>
        /// Runs an action on the hint given as the command's parameter.
        /// </summary>
        sealed class HintCommand : ICommand
        {
            readonly Action<HintItem> mExecute;
            public HintCommand(Action<HintItem> execute) { mExecute = execute; }
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) => parameter is HintItem;
            public void Execute(object parameter) { if (parameter is HintItem hint) mExecute(hint); }
        }
    }
}
