/*
 * Event data for a command line drag, holding the docked state and the old and new host windows,
 * all set only through the constructor.
 */
using System.Windows;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
	public class CommandLineDragEventArgs : System.EventArgs
	{
		public CommandLineDragEventArgs(bool isDocked, Window oldHost, Window newHost)
		{
			IsDocked = isDocked;
			OldHost = oldHost;
			NewHost = newHost;
		}

		public bool IsDocked { get; private set; }
		public Window OldHost { get; private set; }
		public Window NewHost { get; private set; }
	}
}
