namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// A ribbon button that carries a value of its own (UserData), such as the style a list of
    /// buttons stands for.
    /// </summary>
    public class RibbonCommandButton : Autodesk.Windows.RibbonButton
    {
        public RibbonCommandButton()
        {
        }

        public RibbonCommandButton(short userData)
        {
            UserData = userData;
        }

        public object UserData { get; set; }
    }
}
