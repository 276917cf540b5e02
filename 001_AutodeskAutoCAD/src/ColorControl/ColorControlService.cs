namespace ColorControl
{
    /// <summary>
    /// The host services the colour control calls.
    /// </summary>
    internal static class ColorControlService
    {
        public static void SetFocusToDwgView()
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
        }
    }
}
