/*
 * Invoking the find command runs nothing, because OnFindCommand is overridden with an empty body
 * and never calls the base viewer.
 */
using System.Windows.Controls;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
	public class CustomFlowDocumentScrollViewer : FlowDocumentScrollViewer
	{
		protected override void OnFindCommand()
		{
		}
	}
}
