/*
 * Holds one workspace ribbon root and keeps it in step with a live ribbon control. SaveWorkspace
 * builds a new root from the control's settings. It carries over each non-contextual tab that
 * already has a tab reference in the current root, and reorders that tab's panel references to
 * follow the control's panel order. The new root then replaces the current one. CopyFrom and
 * ResolveWorkspace copy or install a root, and the tool palette group accessors find a tab
 * reference in whichever root is current, matched by its combined tab id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Windows;
using Autodesk.AutoCAD.Customization;

namespace Autodesk.AutoCAD.Internal.Windows
{
	internal class RibbonWorkspace
	{

		//---------------------------------------------------------------------------
		#region Internal Methods
		//---------------------------------------------------------------------------
		internal void CopyFrom(RibbonWorkspace ribbonWorkspace)
		{
			// A null source leaves this instance unchanged.
			if (ribbonWorkspace == null)
				return;

			// Creates an empty root first, so there is a target to copy into.
			if (mWorkspaceRoot == null)
				mWorkspaceRoot = new WSRibbonRoot();

			mWorkspaceRoot.CopyFrom(ribbonWorkspace.mWorkspaceRoot);
		}
		//---------------------------------------------------------------------------
		#endregion

		//---------------------------------------------------------------------------
		#region Internal Properties
		//---------------------------------------------------------------------------
		internal WSRibbonRoot WorkspaceRibbonRoot
		{
			get { return this.mWorkspaceRoot; }
			set { this.mWorkspaceRoot = value; }
		}
		//---------------------------------------------------------------------------
		#endregion

		//###########################################################################
		// methods
		//###########################################################################
		//---------------------------------------------------------------------------

		//---------------------------------------------------------------------------
		#region Internal
		//---------------------------------------------------------------------------
		internal void ResolveWorkspace( Dictionary<string, RibbonContent> ribbonContents, WSRibbonRoot wsRibbonRoot )
		{
			// A null root keeps the current one rather than clearing it.
			if (wsRibbonRoot == null)
				return;

			this.mWorkspaceRoot = wsRibbonRoot;
		}
		//---------------------------------------------------------------------------
		internal void SaveWorkspace(RibbonControl ribbonControl)
		{
			if (ribbonControl == null)
				return;

			// With no current root there are no tab references to match against, so nothing is
			// saved and the root stays null.
			if (mWorkspaceRoot == null)
				return;

			WSRibbonRoot workspaceRoot = new WSRibbonRoot();

			workspaceRoot.ShowPanelTitleInHorizontalOrientation = ribbonControl.ShowPanelTitleInHorizontalRibbon;
			workspaceRoot.ShowPanelTitleInVerticalOrientation = ribbonControl.ShowPanelTitleInVerticalRibbon;
			workspaceRoot.AutoHideMode = Autodesk.AutoCAD.Ribbon.RibbonUtil.ConvertRibbonAutoHideMode( ribbonControl.AutoHideMode );
			workspaceRoot.LockMode = Autodesk.AutoCAD.Ribbon.RibbonUtil.ConvertRibbonLockModes( ribbonControl.LockMode );

			// Indexes the current tab references by their formatted id so each control tab can be
			// found by its Id. The default string comparer makes this match case-sensitive, and on
			// duplicate ids the first reference is kept.
			Dictionary<string, WSRibbonTabSourceReference> wsRibbonTabSourceReferenceMap = new Dictionary<string, WSRibbonTabSourceReference>();
			string strId = string.Empty;
			foreach (WSRibbonTabSourceReference wsRibbonTabReference in mWorkspaceRoot.WorkspaceTabs)
			{
				strId = Autodesk.AutoCAD.Ribbon.RibbonUtil.FormatId(wsRibbonTabReference.MenuGroup, wsRibbonTabReference.TabId);
				if (!wsRibbonTabSourceReferenceMap.ContainsKey(strId))
					wsRibbonTabSourceReferenceMap.Add(strId, wsRibbonTabReference);
			}

			Autodesk.AutoCAD.Ribbon.RibbonUtil.CopyRibbonControlProperties( ribbonControl, workspaceRoot );

			foreach (RibbonTab rTab in ribbonControl.Tabs)
			{
				if (rTab.IsContextualTab)
					continue;

				WSRibbonTabSourceReference wsRibbonTabReference = null;
				// Control tabs without a matching reference in the current root are not carried
				// into the new root.
				if (!wsRibbonTabSourceReferenceMap.TryGetValue(rTab.Id, out wsRibbonTabReference) || !mWorkspaceRoot.WorkspaceTabs.Contains( wsRibbonTabReference ))
					continue;

				wsRibbonTabReference.Show = rTab.IsVisible;
				wsRibbonTabReference.IsActive = rTab.IsActive;
				// The existing reference object is reused and moved under the new root, so the old
				// root's tab objects are changed in place.
				wsRibbonTabReference.Parent = workspaceRoot;

				// A tab with no panels keeps its existing panel references untouched.
				if (rTab.Panels.Count > 0)
				{
					System.Collections.ObjectModel.Collection<WSRibbonPanelSourceReference> tempList = new System.Collections.ObjectModel.Collection<WSRibbonPanelSourceReference>();

					foreach (RibbonPanel rPanel in rTab.Panels)
					{
						WSRibbonPanelSourceReference wsRibbonPanelReference = null;
						foreach (WSRibbonPanelSourceReference wsPanelReference in wsRibbonTabReference.Panels)
						{
							// Panels are matched by an exact ordinal comparison of the panel UID,
							// and the first matching reference wins.
							if (string.Compare(rPanel.UID, wsPanelReference.PanelId, StringComparison.Ordinal) == 0)
							{
								wsRibbonPanelReference = wsPanelReference;
								break;
							}
						}
						// A reference already used for an earlier panel is not reused. For
						// example, control panels [A, A] give the first A the existing reference
						// and the second A a new reference with PanelId A.
						if (wsRibbonPanelReference != null && !tempList.Contains( wsRibbonPanelReference ))
						{
							Autodesk.AutoCAD.Ribbon.RibbonUtil.CopyRibbonPanelProperties( rPanel, wsRibbonPanelReference );
						}
						else
						{
							wsRibbonPanelReference = new WSRibbonPanelSourceReference();
							Autodesk.AutoCAD.Ribbon.RibbonUtil.CopyRibbonPanelProperties( rPanel, wsRibbonPanelReference );
							wsRibbonPanelReference.PanelId = rPanel.UID;
							wsRibbonTabReference.Panels.Add( wsRibbonPanelReference );
						}
						tempList.Add( wsRibbonPanelReference );
					}
					// Rebuilds the list from tempList, which drops references for panels the
					// control no longer has and applies the control's order. For example,
					// references [P1, P2, P3] with control panels [P3, P1] become [P3, P1].
					wsRibbonTabReference.Panels.Clear();
					foreach (WSRibbonPanelSourceReference wsRibbonPanelRefence in tempList)
					{
						wsRibbonTabReference.Panels.Add( wsRibbonPanelRefence );
					}
				}

				// Tabs are appended in the control's tab order.
				workspaceRoot.WorkspaceTabs.Add(wsRibbonTabReference);

			}
			// The root is swapped only after the whole new root is built.
			mWorkspaceRoot = workspaceRoot;
		}
		//---------------------------------------------------------------------------
		internal string GetToolPaletteGroup(string tabId)
		{
			// Returns null when no tab reference matches the id.
			WSRibbonTabSourceReference wsRibbonTabSourceReference = GetWorkspaceReference(tabId);

			if (wsRibbonTabSourceReference == null)
				return null;

			return wsRibbonTabSourceReference.ToolPaletteGroupName;
		}
		//---------------------------------------------------------------------------
		internal void SetToolPalettGroup(string tabId, string toolpaletteGroup)
		{
			// An unmatched id is ignored, so nothing is stored.
			WSRibbonTabSourceReference wsRibbonTabSourceReference = GetWorkspaceReference(tabId);

			if (wsRibbonTabSourceReference == null)
				return;

			wsRibbonTabSourceReference.ToolPaletteGroupName = toolpaletteGroup;
		}
		//---------------------------------------------------------------------------
		#endregion
		
		//---------------------------------------------------------------------------
		#region Private
		//---------------------------------------------------------------------------
		private WSRibbonTabSourceReference GetWorkspaceReference(string tabId)
		{
			// Returns null when there is no root or the id is null or empty.
			if (mWorkspaceRoot == null || string.IsNullOrEmpty(tabId))
				return null;

			string menuGroup;
			string tId;

			Autodesk.AutoCAD.Ribbon.RibbonUtil.SplitId(tabId, out menuGroup, out tId);
						
			foreach (WSRibbonTabSourceReference wsRibbonTabReference in mWorkspaceRoot.WorkspaceTabs)
			{
				// Unlike the map in SaveWorkspace, this lookup ignores case on both the menu group
				// and the tab id.
				if (string.Compare(wsRibbonTabReference.MenuGroup, menuGroup, StringComparison.OrdinalIgnoreCase) == 0 &&
					string.Compare(wsRibbonTabReference.TabId, tId, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return wsRibbonTabReference;
				}
			}
			return null;
		}
		//---------------------------------------------------------------------------
		#endregion
		
		//###########################################################################
		// Private Members
		//###########################################################################
		#region Member Data
		// ribbon items
		private WSRibbonRoot mWorkspaceRoot;

		#endregion
	}
}
