/*
 * Supplies dimension-style hints for the DIMSTYLE and -DIMSTYLE commands, passing on the base
 * name/value list minus every entry whose name Util reports as a child dimension style.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal class DimStyleSearcher : BOLSearcher
    {
        public DimStyleSearcher()
            : base(HintItemType.DimStyle, "DimStyle", Util.CreateStringCollection("DIMSTYLE", "-DIMSTYLE"), "DIMSTYLE")
        {
        }

        protected override IEnumerable<NameValuePair> GetNameValueCollection()
        {
            return base.GetNameValueCollection().Where(
                item => !Util.IsChildDimStyle(item.Name));
        }
    }
}
