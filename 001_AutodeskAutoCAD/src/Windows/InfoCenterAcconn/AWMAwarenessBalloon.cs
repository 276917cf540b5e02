using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.Windows.InfoCenterAcconn
{
    /// <summary>
    /// The awareness balloon the info center shows: its title (the info center shows it above
    /// the content) and its message from the resources.
    /// </summary>
    public class AWMAwarenessBalloon : StackPanel
    {
        public AWMAwarenessBalloon(string id, string appName, string title)
        {
            Id = id;
            AppName = appName;
            Children.Add(new TextBlock { Text = ResxResource.GetString("AwarenessInfoCenterBalloon_Message"), TextWrapping = TextWrapping.Wrap });
        }

        public string Id { get; }
        public string AppName { get; }
    }
}
