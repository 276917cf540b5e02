/*
 * VerifyChecker exposes VerifySource from VerifyBase as a string indexer, so XAML can pass a key
 * through index syntax.
 */
namespace Autodesk.AutoCAD.Ribbon
{
    internal class VerifyChecker : VerifyBase
    {
        public VerifyChecker(IValue iv, bool bVerifyNot) : base(iv, bVerifyNot)
        { }
        public object? this[string str]
        {
            get { return VerifySource(str); }
        }
    }
}
