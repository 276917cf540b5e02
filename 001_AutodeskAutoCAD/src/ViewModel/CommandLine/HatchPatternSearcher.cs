/*
 * Supplies hatch-pattern hints for the HATCH and -HATCH commands, using each shared pattern's
 * string form as both name and value, so matching and the created hint use the same text.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    sealed internal class HatchPatternSearcher : NamedContentSearcher
    {
        public HatchPatternSearcher() : base(HintItemType.Hatch, "Hatch", Util.CreateStringCollection("HATCH", "-HATCH")) { }

        protected override IEnumerable<NameValuePair> GetNameValueCollection()
        {
            foreach(var hatchRibbonItem in HatchPatterns.Instance.AllPatterns)
            {
                yield return new NameValuePair(hatchRibbonItem.ToString(), hatchRibbonItem.ToString());
            }
        }
    }
}
