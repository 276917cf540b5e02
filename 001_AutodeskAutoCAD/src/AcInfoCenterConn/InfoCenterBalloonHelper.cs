/*
 * Shows the awareness balloon in InfoCenter: it builds an AWMAwarenessBalloon with a localized
 * title and shows it through the InfoCenter palette manager.
 */
using Autodesk.AutoCAD.Windows;
using Autodesk.Internal.InfoCenter;
using Autodesk.AutoCAD.Windows.InfoCenterAcconn;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public class InfoCenterBalloonHelper
    {
        public static void DisplayAwarenessInfoCenterBalloon()
        {
            string sTitle = ResxResource.GetString("AwarenessInfoCenterBalloon_Title");
            
            // The InfoCenter info center balloon.
            AWMAwarenessBalloon InfoCenterBalloon = new AWMAwarenessBalloon("AWMAwarenessBalloon", "AWMAwarenessBalloon", sTitle);

            Autodesk.Windows.ComponentManager.InfoCenterPaletteManager.ShowBalloon(
                "AWMAwarenessBalloon", 
                "AWMAwarenessBalloon", 
                sTitle, 
                InfoCenterBalloon
            );
        }
    }
}
