namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// Whether a name box shows its name (Read) or lets it be edited (ReadWrite).
    /// </summary>
    internal enum EditState
    {
        Read,
        ReadWrite,
    }

    internal delegate void EditStateChangedEventHandler(object sender, EditStateChangedEventArgs e);

    internal delegate void RenamedEventHandler(object sender, RenamedEventArgs e);
}
