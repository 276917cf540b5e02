using System;

namespace Autodesk.AutoCAD.StatusBar
{

/// <summary>
/// Defines the information that is provided when a user closes the bubble window.
/// </summary>
/// <className version="1.0" group="StatusBar"/>
public class BubbleWindowClosedEventArgs : EventArgs
{
    /// <summary>
    /// Returns the reason the bubble window is closed
    /// </summary>
    /// <value>
    /// Enum specifying the reason the bubble window was closed
    /// </value>
    public BubbleWindowClosedReason ClosedReason { get; set; }

    /// <summary>
    /// Simple constructor
    /// </summary>
    /// <param name="reason">
    /// Enum specifying the reason the bubble window was closed 
    /// </param>	
    internal BubbleWindowClosedEventArgs(BubbleWindowClosedReason reason)
    {
        // The setter is public, so a handler can overwrite the reason that later subscribers to
        // the same event will see.
        ClosedReason = reason;
    }
}

/// <className version="1.0" group="StatusBar"/>
public class BubbleWindow
{
    #region Public Properties

    /// <summary>
    /// Property that specifies the bubble window title
    /// </summary>
    /// <value>
    /// The title string
    /// </value>
    public string Title { get; set; } = null;

    /// <summary>
    /// Property that specifies the bubble window description text
    /// </summary>
    /// <value>
    /// The description string
    /// </value>
    public string Description { get; set; } = null;

    /// <summary>
    /// Property that specifies the bubble window icon type (Message, Warning, Error or None)
    /// </summary>
    /// <value>
    /// The enum specifying the icon type 
    /// (BubbleWindowIconType.Unknown, BubbleWindowIconType.None, BubbleWindowIconType.Message
    /// BubbleWindowIconType.Warning or BubbleWindowIconType.Error )
    /// </value>
    public BubbleWindowIconType IconType { get; set; }

    /// <summary>
    /// Property that specifies the bubble window Hyperlink URL
    /// </summary>
    /// <value>
    /// The URL string
    /// </value>
    public string Hyperlink { get; set; } = null;

    /// <summary>
    /// Property that specifies the text to display at the hyperlink of the bubble
    /// </summary>
    /// <value>
    /// The text string
    /// </value>
    public string Hypertext { get; set; } = null;

    /// <summary>
    /// Property that specifies the text to display in the bubble
    /// </summary>
    /// <value>
    /// The text string
    /// </value>
    public string Text { get; set; } = null;

    #endregion Public Properties

    #region Events

    /// <summary>
    /// Event that is raised when the BubbleWindow is closed
    /// </summary>
    public event EventHandler<BubbleWindowClosedEventArgs> Closed;

    #endregion Events

    /// <summary>
    /// Internal method that is raised when the BubbleWindow is closed
    /// </summary>
    /// <param name="closedReason">
    /// BubbleWindowClosedReason enum specifying the reason for closing 
    /// the bubble window.
    /// </param>	
    internal void BubbleWindowBubbleWindowClosed(
        BubbleWindowClosedReason closedReason)
    {
        // The null-conditional call reads the delegate once, so nothing happens when there are no
        // subscribers. A new args object is built for each close and carries only the reason, and
        // all handlers of that close share it.
        Closed?.Invoke(this, new BubbleWindowClosedEventArgs(closedReason));
    }
}
}
