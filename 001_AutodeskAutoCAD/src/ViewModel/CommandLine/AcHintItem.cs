/*
 * Hint item that always shows an image, takes tooltip visibility from the command line settings,
 * and runs the shared static execute command.
 */
namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
	internal class AcHintItem : HintItem
	{
		public static System.Windows.Input.ICommand CmdExecuteHintItem
		{
			get;
			set;
		}

		public static System.Windows.Input.ICommand CmdSearchHintItemHelp
		{
			get;
			set;
		}

		public static System.Windows.Input.ICommand CmdSearchHintItemOnInternet
		{
			get;
			set;
		}

		public AcHintItem()
		{
			ShowsImage = true;

			ShowsToolTip = CommandLineSettings.Instance.ShowTooltip;
			// The command is copied here, so CmdExecuteHintItem must be set before items are
			// created; setting it later does not reach existing items.
			Command = CmdExecuteHintItem;
		}
	}
}
