/*
 * Reports QuickView click and scroll-mode events to the CipUtils singleton as waypoints that carry
 * a string attribute. Each report is sent only when that singleton says it is operational and the
 * caller's text is non-empty. The two methods have the same shape and differ only in the three
 * macro keys they look up.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Serialization;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.ToolPalette;
using Autodesk.AutoCAD.Windows.Data;
using AcCui = Autodesk.AutoCAD.Customization;
using AcWin = Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.QuickView;


using System.Drawing;
using WF = System.Windows.Forms;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.PlottingServices;

using Rectangle = System.Windows.Shapes.Rectangle;

namespace Autodesk.AutoCAD.Windows.QuickView
{
	/// <summary>
	/// Holds no state, and each call fetches CipUtils.Instance() again instead of keeping it.
	/// </summary>
	internal static class QuickViewUtil
	{
		public static void CIPClickedLog(string sAttributeValue)
		{
			// The && short-circuits, so a null sAttributeValue throws only while reporting is
			// operational, and an empty string is skipped.
			if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() && sAttributeValue.Length > 0)
			{
				// The waypoint, state and attribute names are resolved from macro keys on every
				// call and sent along with the caller's value.
				Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
					Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_QUICKVIEW_CLICKED"),
					Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_QUICKVIEW_CLICKED"),
					Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_QUICKVIEW_CLICKED"),
					sAttributeValue);
			}
		}
		public static void CIPScrollModeLog(string sAttributeValue)
		{
			// Same guard as the click method, so nothing is sent for an empty mode string.
			if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() && sAttributeValue.Length > 0)
			{
				Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
					Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_QUICKVIEW_SCROLL"),
					Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_QUICKVIEW_SCROLL"),
					Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_QUICKVIEW_SCROLL_MODE"),
					sAttributeValue);
			}
		}
	}
}
