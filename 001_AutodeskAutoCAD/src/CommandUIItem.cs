namespace Autodesk.AutoCAD
{
    /// <summary>
    /// An entry of a menu the assembly builds: what it stands for, its text and whether it can be
    /// chosen.
    /// </summary>
    public class CommandUIItem
    {
        public CommandUIItem(Enum id, string text, bool isEnabled)
        {
            Id = id;
            Text = text;
            IsEnabled = isEnabled;
        }

        public Enum Id { get; }

        public string Text { get; }

        public bool IsEnabled { get; }
    }
}
