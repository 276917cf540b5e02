/*
 * Looks up layers for hatch editing in the working drawing: the layer of the single selected
 * hatch, and the layer named by the HPLAYER system variable, with the current layer as fallback.
 * Both lookups read the drawing through an open-close transaction opened for reading only. Both
 * return ObjectId.Null when there is no working database, and the hatch lookup also returns Null
 * unless exactly one hatch is selected.
 */
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Resources;
using System.Windows.Markup;
using Microsoft.Win32;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.Windows;
using Autodesk.AutoCAD.Internal;
using AcRe = Autodesk.AutoCAD.Runtime;
using AcEd = Autodesk.AutoCAD.EditorInput;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcAp = Autodesk.AutoCAD.Internal.Interfaces.IQuadatorApplication;
using AcCui = Autodesk.AutoCAD.Customization;
using APP2 = Autodesk.AutoCAD.ApplicationServices.PreferencesIO;
using Autodesk.AutoCAD.Colors;
using Autodesk.Internal.Windows;
using winAap = System.Windows.Application;
using QuadatorApp = Autodesk.AutoCAD.Internal.Interfaces.IQuadatorApplication;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Runtime.CompilerServices;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using Autodesk.AutoCAD.Internal.PropertyInspector;
using Autodesk.AutoCAD.Internal.Reactors;
using Autodesk.AutoCAD.Windows.ToolPalette;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class HatchUtil
    {
        // Get current used hatch object
        public static AcDb.ObjectId GetCurHatchObject()
        {
            AcDb.ObjectId retHatch = AcDb.ObjectId.Null;
            // Both tests are needed: ContainsOnly rules out mixed selections and the count rules
            // out several hatches, so a selection of two hatches returns Null.
            if(Application.UIBindings.Collections.Selection.ContainsOnly(new string[] { "Hatch" })
                && Application.UIBindings.Collections.Selection.Count == 1)
            {
                IDataItem item = Application.UIBindings.Collections.Selection[0] as IDataItem;
                if (item != null)
                {
                    // A selected item whose ObjectId is invalid falls through to the Null result,
                    // the same as a non-hatch selection.
                    if (item.ObjectId.IsValid)
                    {
                        return item.ObjectId;
                    }
                }
            }
            return retHatch;
        }

        public static AcDb.ObjectId GetHatchLayer()
        {
            // With no working database there is no drawing to read, so Null is returned before any
            // selection lookup.
            AcDb.Database db = AcDb.HostApplicationServices.WorkingDatabase;
            if (db == null)
                return AcDb.ObjectId.Null;

            AcDb.ObjectId retLayerId = AcDb.ObjectId.Null;
            AcDb.ObjectId hatchId = GetCurHatchObject();
            // With no single hatch selected, the result stays Null and no transaction is started.
            if (hatchId.IsValid)
            {
                using (AcDb.Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    // The cast is expected to hold because GetCurHatchObject only returns an id
                    // when the selection holds only hatches.
                    using (AcDb.Hatch hatch = (AcDb.Hatch)tr.GetObject(hatchId, AcDb.OpenMode.ForRead))
                    {
                        retLayerId = hatch.LayerId;
                    }
                    tr.Commit();
                }
            }
            return retLayerId;
        }
        // Get the hatch layer that has been set to the HPLAYER system variable
        // if no hatch layer exists then return the current layer
        public static AcDb.ObjectId GetHPLayer()
        {
            AcDb.Database db = AcDb.HostApplicationServices.WorkingDatabase;
            if (db == null)
                return AcDb.ObjectId.Null;

            AcDb.ObjectId retLayerId = AcDb.ObjectId.Null;
            string hpLayer = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("HPLAYER").ToString();

            using (AcDb.Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                using (AcDb.LayerTable layerT = (AcDb.LayerTable)tr.GetObject(db.LayerTableId, AcDb.OpenMode.ForRead))
                {
                    // When HPLAYER names a layer in this drawing's layer table, that layer's id is
                    // returned; any other value falls back to the current layer (Clayer).
                    if (layerT.Has(hpLayer))
                    {
                        retLayerId = layerT[hpLayer];
                    }
                    else
                    {
                        retLayerId = db.Clayer;
                    }
                }
                tr.Commit();
            }
            return retLayerId;
        }

    }
}
