using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.Windows.InfoCenterAcconn
{
    /// <summary>
    /// The awareness balloon the info center shows: its title as the text.
    /// </summary>
    public class AWMAwarenessBalloon : StackPanel
    {
        public AWMAwarenessBalloon(string id, string appName, string title)
        {
            Id = id;
            AppName = appName;
            Children.Add(new TextBlock { Text = title, TextWrapping = TextWrapping.Wrap });
        }

        public string Id { get; }
        public string AppName { get; }
    }
}
