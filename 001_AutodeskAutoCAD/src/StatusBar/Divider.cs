using System.Windows;

namespace Autodesk.AutoCAD.StatusBar
{

/// <summary>
/// Class defining a divider between the pane in the status bar
/// </summary>
/// <className version="1.0" group="Pane"/>
public class Divider : Pane
{
    ///<summary>
    ///Constructor
    ///</summary>
    public Divider()
    {
    }

    /// <summary>
    /// Gets or sets a flag to specify if this is a child divider or not . If this is true, 
    /// the divider will be rendered according to the current child divider type setting for 
    /// the current Document.
    /// </summary>
    /// <value>true if the divider is a child divider, otherwise false</value>
    public bool IsSubDivider { get; set; } = false;

}
}
