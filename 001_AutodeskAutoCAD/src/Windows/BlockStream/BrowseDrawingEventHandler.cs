namespace Autodesk.AutoCAD.Windows.BlockStream
{
    /// <summary>
    /// the delegate is store the fileName when a drawing in other drawing block has been browsered in AutoCAD session
    /// </summary>
    /// <param name="filename">the name of the drawing data has been updated</param>
    public delegate void BrowseDrawingEventHandler(string filename);
}
