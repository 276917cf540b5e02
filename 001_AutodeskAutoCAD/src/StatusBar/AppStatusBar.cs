/*
 * Adds two pane lists, fixed and additional, to the base status bar, each a collection that makes
 * the bar the owner of inserted items. The divider pass covers the additional list after the base
 * lists, and re-reading pane settings from the registry ends with that pass.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.StatusBar
{
    /// <summary>
    /// AppStatusBar
    /// </summary>
    class AppStatusBar : StatusBar
    {


		#region Constructors
		internal AppStatusBar()
		{
            FixedItems = new PaneCollection(this);
            AdditionalItems = new PaneCollection(this);
        }
		#endregion

		#region Properties
        public IList<Pane> FixedItems
        {
            get;
        }

        public IList<Pane> AdditionalItems
        {
            get;
        }
		#endregion

        internal override void UpdateDividers()
        {
            base.UpdateDividers();
            UpdateDividers(AdditionalItems);
        }

		/// <summary>
		/// FixedItems are not re-read here; only Panes and AdditionalItems are.
		/// </summary>
		internal void UpdatePanesVisibility()
		{
			foreach (Pane item in Panes)
			{
				item.ReadFromRegistry();
			}
            foreach (Pane item in AdditionalItems)
            {
               item.ReadFromRegistry();
            }
            UpdateDividers();
		}
    }
}
