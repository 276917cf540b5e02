/*
 * Builds a WPF tooltip for a command: a stack of two wrapping text blocks, the bold title above
 * the basic content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// What a command's tooltip shows: a bold title over its basic content.
    /// </summary>
    public class CommandToolTipData
    {
        public string Title { get; set; }
        public string BasicContent { get; set; }
    }

    public static class ToolTipUtil
    {
        public static ToolTip CreateToolTip(CommandToolTipData data)
        {
            // The 300 width cap, with wrapping on both blocks, makes long text break onto more
            // lines instead of widening the tooltip.
            var content = new StackPanel { MaxWidth = 300 };
            content.Children.Add(new TextBlock { Text = data.Title, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap });
            // The top margin of 4 sets the content apart from the title.
            content.Children.Add(new TextBlock { Text = data.BasicContent, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });
            return new ToolTip { Content = content };
        }
    }
}
