/*
 * Pairs a string name with an untyped value; both stay settable after construction.
 */
using System.CodeDom.Compiler;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
	public class NameValuePair
	{
		public string Name { get; set; }

		public object Value { get; set; }

		public NameValuePair(string name, object value)
		{
			this.Name = name;
			this.Value = value;
		}
	}
}
