namespace Autodesk.AutoCAD.StatusBar
{
    /// <summary>
    /// Why a bubble window closed.
    /// </summary>
    public enum BubbleWindowClosedReason
    {
        ClosedByUser,
        HyperlinkClicked,
        TimedOut,
    }

    public enum BubbleWindowIconType
    {
        Unknown,
        None,
        Message,
        Warning,
        Error,
    }
}
