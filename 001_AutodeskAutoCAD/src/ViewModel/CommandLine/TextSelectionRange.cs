/*
 * Holds an immutable start and end position. Nothing checks that start is before end, and ToString
 * gives, for example, "3, 7".
 */
namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
	public struct TextSelectionRange
	{
		private int mStart;

		private int mEnd;

		public TextSelectionRange(int start, int end)
		{
			this.mStart = start;
			this.mEnd = end;
		}

		public int Start
		{
			get
			{
				return this.mStart;
			}
		}

		public int End
		{
			get
			{
				return this.mEnd;
			}
		}

		public override string ToString()
		{
			return this.Start.ToString() + ", " + this.End.ToString();
		}
	}
}
