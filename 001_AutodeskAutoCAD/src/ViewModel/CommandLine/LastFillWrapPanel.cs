using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
	public class LastFillWrapPanel : WrapPanel
	{
		private bool mMultiline;
		protected override Size MeasureOverride(Size constraint)
		{
			// Cleared on every measure pass so the new-line decision from an earlier, wider or
			// narrower constraint does not carry over.
			mMultiline = false;
			var lastTextBlock = GetLastVisibleTextBlock();
			if (lastTextBlock != null)
			{
				// Measured unconstrained to get its single-line width; if that exceeds the panel
				// width, the last child goes on its own line.
				lastTextBlock.Measure(new Size(double.MaxValue, double.MaxValue));
				mMultiline = lastTextBlock.DesiredSize.Width > constraint.Width;
			}

			var size = base.MeasureOverride(constraint);

			if (mMultiline)
			{
				// Children is non-empty here because a visible text block was found.
				var lastChild = Children[Children.Count - 1];
				// Reserves room for the extra line the last child will take.
				size = new Size(size.Width, size.Height + lastChild.DesiredSize.Height);
			}

			return size;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			var size = base.ArrangeOverride(finalSize);

			if (Children.Count != 0)
			{
				// Re-arranges the last child after the base layout so it stretches to the panel's
				// right and bottom edges.
				var lastChildFill = GetSpaceForLastChild(finalSize, mMultiline);
				Children[Children.Count - 1].Arrange(lastChildFill);
			}

			return size;
		}

		private Rect GetSpaceForLastChild(Size panelSize, bool newLine)
		{
			if (Children.Count < 1)
			{
				return Rect.Empty;
			}

			// What is the Location the last child should begin at?
			Point childLocation;

			// if the last child have to be placed at new line
			var textBlock = GetLastVisibleTextBlock();
			if (newLine && Children.Count >= 2 && textBlock != null)
			{
				// place the last child on a new line below the last visible text block
				childLocation = PointFromScreen(textBlock.PointToScreen(new Point(0, 0)));
				// Starts at the left edge, just below the text block.
				childLocation.X = 0;
				childLocation.Y += textBlock.ActualHeight;
			}
			else
			{
				// find the last child
				var textBox = Children[Children.Count - 1];
				childLocation = PointFromScreen(textBox.PointToScreen(new Point(0, 0)));
			}

			// Look for the bottom and right edges of the panel
			var maxSize = new Size(
				System.Math.Max(0, panelSize.Width - childLocation.X),
				System.Math.Max(0, panelSize.Height - childLocation.Y));

			// Return the rectangle from the location the child should be placed to a right and bottom edges of panel
			return new Rect(childLocation, maxSize);
		}

		private TextBlock GetLastVisibleTextBlock()
		{
			for (int i = Children.Count - 1; i >= 0; i--)
			{
				var b = Children[i] as TextBlock;
				if (b != null && !string.IsNullOrEmpty(b.Text) && b.IsVisible)
				{
					return Children[i] as TextBlock;
				}
			}
			return null;
		}
	}
}
