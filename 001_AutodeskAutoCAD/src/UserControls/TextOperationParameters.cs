/*
 * Holds the inputs for an operation on a piece of text: the text itself, a maximum width and a
 * font weight.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace Autodesk.AutoCAD.UserControls
{
	internal class TextOperationParameters
	{
		public string OriginalText { get; set; }

		public double MaxWidth { get; set; }

		public FontWeight FontWeightValue { get; set; }

		/// <summary>
		/// FontWeightValue is left at its default here, so only the three-argument overload carries
		/// a weight.
		/// </summary>
		public TextOperationParameters(string text, double maxWdith)
		{
			this.OriginalText = text;
			this.MaxWidth = maxWdith;
		}

		public TextOperationParameters(string text, double maxWdith, FontWeight weight)
		{
			this.OriginalText = text;
			this.MaxWidth = maxWdith;
			this.FontWeightValue = weight;
		}
	}
}
