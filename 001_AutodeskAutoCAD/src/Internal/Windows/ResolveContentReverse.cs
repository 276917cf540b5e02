using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Internal;
using Autodesk.AutoCAD.Windows;
using System.Reflection;
using RibbonCommandButton = Autodesk.AutoCAD.Customization.RibbonCommandButton;

namespace Autodesk.AutoCAD.Internal.Windows
{
  internal static class ResolveContentReverse
  {
    internal class RibbonRow : Autodesk.Windows.RibbonItem
    {
      private Autodesk.Windows.RibbonItemCollection mItems;

      public RibbonRow()
      {
        mItems = new Autodesk.Windows.RibbonItemCollection();
      }

      internal string ElementID { get; set; }
      internal Autodesk.Windows.RibbonItemCollection Items { get { return mItems; } }
    }

    /// <summary>
    /// The loaded CustomizationSections, keyed by their menu group name
    /// </summary>
    internal static Dictionary<string, CustomizationSection> MergedCuiDictionary = new Dictionary<string, CustomizationSection>();

    /// <summary>
    /// Collection of ElementIDs of rows that hold placeholder padding, so the cleanup during reverse resolution
    /// keeps these rows even when they are empty.
    /// </summary>
    internal static HashSet<string> PaddedRowIds = new HashSet<string>();

    private static RibbonItem LookupElement(CustomizationBridgeData bridgeData)
    {
      RibbonItem element = null;
      if (bridgeData != null)
      {
        // The indexer throws when a menu group was not loaded into MergedCuiDictionary, so bridge
        // data must name a loaded group.
        CustomizationSection section = MergedCuiDictionary[bridgeData.MenuGroupName];
        if (section != null)
        {
          element = section.LookupElement(bridgeData.ElementID) as RibbonItem;
        }
      }
      return element;
    }

    private static bool IsolateElement(RibbonItem cuiItem)
    {
      if (cuiItem != null)
      {
        ElementBase parent = cuiItem.Parent;

        // The parent's children are found through reflection, because only some parent types
        // expose an Items collection.
        PropertyInfo propInfo = parent?.GetType().GetProperty("Items");
        if (propInfo != null)
        {
          RibbonItemCollection items = propInfo.GetValue(parent) as RibbonItemCollection;
          if (items != null)
          {
            items.Remove(cuiItem);
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// The main reverse resolving entry point
    /// </summary>
    internal static void ReassembleCustomizationSection()
    {
      List<MenuGroupData> menuGroups = RibbonData.GetMenuGroups();
      if (menuGroups == null)
      {
        return;
      }

      // For now we only support the primary (Application or Root) CUIx file
      MenuGroupData primaryMenuGroup = null;
      foreach (MenuGroupData menuGroup in menuGroups)
      {
        if (menuGroup.MenuGroupType == MenuGroupTypeEnum.Primary)
        {
          primaryMenuGroup = menuGroup;
          break;
        }
      }

      if (primaryMenuGroup == null)
      {
        return;
      }

      // The primary file is loaded first; if it or any partial file fails to load, the run stops
      // before any panel is changed or saved.
      MergedCuiDictionary[primaryMenuGroup.Name] = LoadCustomizationSection(primaryMenuGroup);
      if (MergedCuiDictionary[primaryMenuGroup.Name] == null)
      {
        return;
      }

      // Load the CustomizationSections of all partial CUIx files
      foreach (MenuGroupData menuGroup in primaryMenuGroup.PartialMenus)
      {
        MergedCuiDictionary[menuGroup.Name] = LoadCustomizationSection(menuGroup);
        if (MergedCuiDictionary[menuGroup.Name] == null)
        {
          return;
        }
      }

      if (RibbonServices.RibbonPaletteSet == null)
      {
        return;
      }

      Autodesk.Windows.RibbonControl rbnControl = Autodesk.Windows.ComponentManager.Ribbon;
      if (rbnControl == null)
      {
        return;
      }

      List<RibbonPanelSource> modifiedPanelSources = new List<RibbonPanelSource>();
      foreach (Autodesk.Windows.RibbonTab rbnTab in rbnControl.Tabs)
      {
        // A null tab ends the whole run, so nothing is post-processed or saved.
        if (rbnTab == null)
        {
          return;
        }

        foreach (Autodesk.Windows.RibbonPanel rbnPanel in rbnTab.Panels)
        {
          Autodesk.Windows.RibbonPanelSource rbnPanelSource = rbnPanel?.Source;
          if (rbnPanelSource != null)
          {
            string menuGroupName = CustomizationBridgeData.GetMenuGroupName(rbnPanelSource);
            if (!string.IsNullOrEmpty(menuGroupName))
            {
              CustomizationSection section;
              if (MergedCuiDictionary.TryGetValue(menuGroupName, out section) && section != null)
              {
                RibbonPanelSource cuiPanelSource = section.LookupElement(rbnPanelSource.Id) as RibbonPanelSource;
                if (cuiPanelSource != null)
                {
                  bool modified = ReassemblePanel(cuiPanelSource, rbnPanelSource);
                  if (modified)
                  {
                    // The panel is written back under the same Id, so the section holds the
                    // rebuilt version.
                    section.ReplaceElement(rbnPanelSource.Id, cuiPanelSource);
                    modifiedPanelSources.Add(cuiPanelSource);
                  }
                }
              }
            }
          }
        }
      }

      // Post-process all of the modified panels
      foreach (RibbonPanelSource panel in modifiedPanelSources)
      {
        PostProcessPanel(panel);
      }

      // Save all of the modified sections
      foreach (CustomizationSection value in MergedCuiDictionary.Values)
      {
        value.Save(true);
      }
    }

    /// <summary>
    /// Load the CustomizationSection from the file, or return null on failure
    /// </summary>
    /// <param name="menuGroupData"></param>
    private static CustomizationSection LoadCustomizationSection(MenuGroupData menuGroupData)
    {
      if (menuGroupData == null)
      {
        return null;
      }

      // These bootstrap file names are passed to the CustomizationSection constructor together
      // with the file path and group name.
      string[] bootStrapFileNames = new string[] { "Header.cui", "RibbonRoot.cui", "MenuGroup.cui" };
      CustomizationSection custSect = null;
      try
      {
        custSect = new CustomizationSection(menuGroupData.FileName, menuGroupData.Name, false, false, bootStrapFileNames);
      }
      catch (System.Exception)
      {
        return null;
      }

      return custSect;
    }

    /// <summary>
    /// Reassemble a CuiPanelSource from a RibbonPanelSource
    /// </summary>
    /// <param name="cuiPanel"></param>
    /// <param name="rbnPanel"></param>
    /// <returns>Return true if the panel items were modified</returns>
    internal static bool ReassemblePanel(RibbonPanelSource cuiPanel, Autodesk.Windows.RibbonPanelSource rbnPanel)
    {
      if (cuiPanel == null || rbnPanel == null)
      {
        return false;
      }

      // Preprocess the panel
      rbnPanel = PreProcessPanel(rbnPanel);

      // Rebuilding happens only when structure or ElementIDs differ, so unchanged panels are not
      // marked modified or replaced.
      if (!CompareItems(cuiPanel.Items, rbnPanel.Items))
      {
        // The audit revealed that some/all of the rows require reassigning
        ReassembleItems(cuiPanel.Items, rbnPanel.Items);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Copy a RbnPanelSource, wrapping all content between the row breaks into rows.  This makes rows easier to manage.
    /// </summary>
    /// <param name="sourcePanel"></param>
    internal static Autodesk.Windows.RibbonPanelSource PreProcessPanel(Autodesk.Windows.RibbonPanelSource sourcePanel)
    {
      if (sourcePanel == null)
      {
        return null;
      }

      Autodesk.Windows.RibbonPanelSource targetPanel = new Autodesk.Windows.RibbonPanelSource();
      targetPanel.CopyFrom(sourcePanel);
      targetPanel.SourceObject = sourcePanel.SourceObject;
      targetPanel.Items.Clear();

      // First wrap all content between row breaks to normalize/simplify lists of rows
      RibbonRow rbnRow = new RibbonRow();
      // A panel break is held back and emitted only after the current row is flushed, so it always
      // follows the row that came before it.
      bool foundPanelBreak = false;
      Autodesk.Windows.RibbonPanelBreak rbnPanelBreak = null;
      foreach (Autodesk.Windows.RibbonItem rbnItem in sourcePanel.Items)
      {
        if (rbnItem == null)
        {
          continue;
        }

        if (rbnItem is Autodesk.Windows.RibbonPanelBreak)
        {
          foundPanelBreak = true;
          rbnPanelBreak = rbnItem as Autodesk.Windows.RibbonPanelBreak;
          continue;
        }
        else if (rbnItem is Autodesk.Windows.RibbonRowBreak)
        {
          if (rbnRow.Items.Count > 0)
          {
            targetPanel.Items.Add(rbnRow);
          }

          rbnRow = new RibbonRow();
          if (foundPanelBreak)
          {
            targetPanel.Items.Add(rbnPanelBreak);
            foundPanelBreak = false;
          }
        }
        else if (rbnItem is Autodesk.Windows.RibbonRowPanel)
        {
          // Preprocess rowpanels to clean out nulls and empty rows
          Autodesk.Windows.RibbonRowPanel rbnRowPanel = PreProcessRowPanel(rbnItem as Autodesk.Windows.RibbonRowPanel);
          if (rbnRowPanel != null)
          {
            rbnRow.Items.Add(rbnRowPanel);
          }
        }
        else if (CustomizationBridgeData.HasData(rbnItem) || (rbnItem is Autodesk.Internal.Windows.RibbonPlaceholder))
        {
          rbnRow.Items.Add(rbnItem);

          // Ensure that the button style of the RbnButtons is saved to their cui elements
          if (rbnItem is Autodesk.Windows.RibbonButton)
          {
            PersistButtonStyle(rbnItem as Autodesk.Windows.RibbonButton);
          }
        }
        // else skip(do not even add/clone) any items that don't have explicit bridge data; doing so handles unknown/sawtooth control types nicely
      }

      // Flush the trailing row; an empty trailing row is never added.
      if (rbnRow.Items.Count > 0)
      {
        targetPanel.Items.Add(rbnRow);
      }

      // A panel break seen after the last row break is still placed at the end.
      if (foundPanelBreak)
      {
        targetPanel.Items.Add(rbnPanelBreak);
        foundPanelBreak = false;
      }

      return targetPanel;
    }

    /// <summary>
    /// Static method to preprocess a RibbonRowPanel, wrapping the content between its row breaks into rows.
    /// Return null if the rowpanel is empty or has no trigger items.
    /// </summary>
    /// <param name="sourceRowPanel"></param>
    private static Autodesk.Windows.RibbonRowPanel PreProcessRowPanel(Autodesk.Windows.RibbonRowPanel sourceRowPanel)
    {
      if (sourceRowPanel == null)
      {
        return null;
      }

      // An empty rowpanel yields null and is left out of the normalized panel entirely.
      if (sourceRowPanel.Items.Count == 0)
      {
        return null;
      }

      Autodesk.Windows.RibbonRowPanel rbnRowPanel = new Autodesk.Windows.RibbonRowPanel();
      rbnRowPanel.CopyFrom(sourceRowPanel);
      rbnRowPanel.SourceObject = sourceRowPanel.SourceObject;
      rbnRowPanel.Items.Clear();

      bool hasTrigger = false;
      RibbonRow rbnRow = new RibbonRow();
      foreach (Autodesk.Windows.RibbonItem rbnItem in sourceRowPanel.Items)
      {
        if (rbnItem == null)
        {
          continue;
        }

        if (rbnItem is Autodesk.Windows.RibbonRowBreak)
        {
          if (rbnRow.Items.Count > 0)
          {
            rbnRowPanel.Items.Add(rbnRow);
          }
          rbnRow = new RibbonRow();
        }
        else if (CustomizationBridgeData.HasData(rbnItem) || (rbnItem is Autodesk.Internal.Windows.RibbonPlaceholder))
        {
          rbnRow.Items.Add(rbnItem);

          // Any item other than a separator or placeholder counts as a row trigger
          if (!hasTrigger && !(rbnItem is Autodesk.Windows.RibbonSeparator) && !(rbnItem is Autodesk.Internal.Windows.RibbonPlaceholder))
          {
            hasTrigger = true;
          }

          // Ensure that the button style of the RbnButtons is saved to their cui elements
          if (rbnItem is Autodesk.Windows.RibbonButton)
          {
            PersistButtonStyle(rbnItem as Autodesk.Windows.RibbonButton);
          }
        }
        // else skip(do not even add/clone) any items that don't have explicit bridge data; doing so handles unknown/sawtooth control types nicely
      }

      // If there are no triggers, then ignore this rowpanel
      if (!hasTrigger)
      {
        return null;
      }

      if (rbnRow.Items.Count > 0)
      {
        rbnRowPanel.Items.Add(rbnRow);
      }

      return rbnRowPanel;
    }

    /// <summary>
    /// Try to save the RibbonButtonStyle to the cui element from the RbnButton
    /// </summary>
    /// <param name="rbnButton"></param>
    private static bool PersistButtonStyle(Autodesk.Windows.RibbonButton rbnButton)
    {
      if (rbnButton == null)
      {
        return false;
      }

      CustomizationBridgeData bridgeData = (rbnButton.SourceObject as CustomizationBridgeData);
      if (bridgeData == null)
      {
        return false;
      }

      RibbonItem cuiItem = LookupElement(bridgeData);
      if (cuiItem == null)
      {
        return false;
      }

      return SaveButtonStyle(cuiItem, GetNewButtonStyle(rbnButton));
    }

    private static bool SaveButtonStyle(RibbonItem cuiItem, RibbonButtonStyle newButtonStyle)
    {
      if (cuiItem == null)
      {
        return false;
      }

      // Check all of the types that support RibbonButtonStyle (buttons and lists)
      PropertyInfo buttonStyleProperty = cuiItem.GetType().GetProperty("ButtonStyle");
      if (buttonStyleProperty != null)
      {
        // Only a real change is written and flagged modified, so an unchanged style does not dirty
        // the file.
        RibbonButtonStyle currStyle = (RibbonButtonStyle)buttonStyleProperty.GetValue(cuiItem);
        if (currStyle != newButtonStyle)
        {
          buttonStyleProperty.SetValue(cuiItem, newButtonStyle);
          cuiItem.SetIsModified();
          return true;
        }
      }

      return false;
    }

    private static RibbonButtonStyle GetNewButtonStyle(Autodesk.Windows.RibbonButton rbnButton)
    {
      // A null button maps to SmallWithoutText, the same result as a small button shown without
      // text.
      if (rbnButton == null)
      {
        return RibbonButtonStyle.SmallWithoutText;
      }

      // With text shown, a large size gives a large style chosen by orientation; every other
      // text-shown case gives SmallWithText.
      if (rbnButton.ShowText)
      {
        if (rbnButton.Orientation == System.Windows.Controls.Orientation.Horizontal &&
          rbnButton.Size == Autodesk.Windows.RibbonItemSize.Large)
        {
          return RibbonButtonStyle.LargeWithHorizontalText;
        }
        else if (rbnButton.Orientation == System.Windows.Controls.Orientation.Vertical &&
          rbnButton.Size == Autodesk.Windows.RibbonItemSize.Large)
        {
          return RibbonButtonStyle.LargeWithText;
        }
        else if (rbnButton.Orientation == System.Windows.Controls.Orientation.Horizontal)
        {
          return RibbonButtonStyle.SmallWithText;
        }

        return RibbonButtonStyle.SmallWithText;
      }
      else if (rbnButton.Size == Autodesk.Windows.RibbonItemSize.Large)
      {
        return RibbonButtonStyle.LargeWithoutText;
      }
      else
      {
        return RibbonButtonStyle.SmallWithoutText;
      }
    }

    /// <summary>
    /// Recursively compare each RibbonItem pair by its type and elementID.
    /// </summary>
    /// <param name="cuiItems"></param>
    /// <param name="rbnItems"></param>
    /// <returns>Return true if the items match</returns>
    private static bool CompareItems(RibbonItemCollection cuiItems, Autodesk.Windows.RibbonItemCollection rbnItems)
    {
      // The result means the collections match, yet two nulls report a mismatch and exactly one
      // null reports a match; callers depend on this exact behavior.
      if (cuiItems == null && rbnItems == null)
      {
        return false;
      }
      else if (cuiItems == null || rbnItems == null)
      {
        return true;
      }

      // A different count is always a mismatch, so any row added or removed forces reassembly.
      if (cuiItems.Count != rbnItems.Count)
      {
        return false;
      }

      for (int i = 0; i < cuiItems.Count; i++)
      {
        if (!CompareItem(cuiItems[i], rbnItems[i]))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Compare the types and elementids of the cui and rbn items, recursively comparing children if the items are rows or rowpanels
    /// </summary>
    /// <param name="cuiItem"></param>
    /// <param name="rbnItem"></param>
    private static bool CompareItem(RibbonItem cuiItem, Autodesk.Windows.RibbonItem rbnItem)
    {
      if (cuiItem == null && rbnItem == null)
      {
        return false;
      }
      else if (cuiItem == null || rbnItem == null)
      {
        return true;
      }

      // Rows and rowpanels are compared by their children, not by ElementID; every other item is
      // compared by ElementID only.
      if (cuiItem is RibbonRowPanel && rbnItem is Autodesk.Windows.RibbonRowPanel)
      {
        RibbonRowPanel cuiRowPanel = cuiItem as RibbonRowPanel;
        Autodesk.Windows.RibbonRowPanel rbnRowPanel = rbnItem as Autodesk.Windows.RibbonRowPanel;
        return CompareItems(cuiRowPanel.Items, rbnRowPanel.Items);
      }
      else if (cuiItem is Autodesk.AutoCAD.Customization.RibbonRow && rbnItem is RibbonRow)
      {
        Autodesk.AutoCAD.Customization.RibbonRow cuiRow = cuiItem as Autodesk.AutoCAD.Customization.RibbonRow;
        RibbonRow rbnRow = rbnItem as RibbonRow;
        return CompareItems(cuiRow.Items, rbnRow.Items);
      }

      return cuiItem.ElementID == CustomizationBridgeData.GetElementID(rbnItem);
    }

    private static void ReassembleItems(RibbonItemCollection cuiItems, Autodesk.Windows.RibbonItemCollection rbnItems)
    {
      if (cuiItems == null || rbnItems == null)
      {
        return;
      }

      // Assemble the row
      int rbn = 0;
      int cui = 0;
      // The two indexes move together, so rbn always reads the next live item and cui points past
      // what this pass has already matched or placed.
      for (; rbn < rbnItems.Count; rbn++, cui++)
      {
        CustomizationBridgeData rbnBridgeData = rbnItems[rbn].SourceObject as CustomizationBridgeData;
        RibbonItem cuiItem = null;

        // Only a RibbonRow produced by PreProcessPanel or PreProcessRowPanel matches here; a row
        // that already matches is left as it stands, and one that differs is rebuilt in place.
        if (rbnItems[rbn] is RibbonRow)
        {
          RibbonRow rbnRow = rbnItems[rbn] as RibbonRow;
          if (cui < cuiItems.Count && cuiItems[cui] is Autodesk.AutoCAD.Customization.RibbonRow)
          {
            Autodesk.AutoCAD.Customization.RibbonRow cuiRow = cuiItems[cui] as Autodesk.AutoCAD.Customization.RibbonRow;
            if (CompareItems(cuiRow.Items, rbnRow.Items))
            {
              continue;
            }
            ReassembleItems(cuiRow.Items, rbnRow.Items);
            continue;
          }
          else
          {
            // No matching row exists at this position, so a new row with the same owner is built
            // from the live row's items and then inserted below.
            Autodesk.AutoCAD.Customization.RibbonRow cuiRow = new Autodesk.AutoCAD.Customization.RibbonRow(cuiItems.GetOwner());
            ReassembleItems(cuiRow.Items, rbnRow.Items);
            cuiItem = cuiRow;
          }
        }
        else if (rbnItems[rbn] is Autodesk.Windows.RibbonRowPanel)
        {
          Autodesk.Windows.RibbonRowPanel rbnRowPanel = rbnItems[rbn] as Autodesk.Windows.RibbonRowPanel;

          bool useNewElement = true;
          if (cui < cuiItems.Count && cuiItems[cui] is RibbonRowPanel)
          {
            RibbonRowPanel cuiRowPanel = cuiItems[cui] as RibbonRowPanel;
            if (CompareItems(cuiRowPanel.Items, rbnRowPanel.Items))
            {
              continue;
            }
            else if (cuiRowPanel.ElementID == rbnBridgeData?.ElementID)
            {
              ReassembleItems(cuiRowPanel.Items, rbnRowPanel.Items);
              continue;
            }
          }

          if (rbnBridgeData != null)
          {
            // Try to lookup in the CUI dictionary first
            RibbonRowPanel lookupCuiItem = LookupElement(rbnBridgeData) as RibbonRowPanel;
            if (lookupCuiItem != null)
            {
              // The found rowpanel is taken out of its old parent before being inserted here, so
              // one element never sits under two parents.
              IsolateElement(lookupCuiItem);
              if (!CompareItems(lookupCuiItem.Items, rbnRowPanel.Items))
              {
                ReassembleItems(lookupCuiItem.Items, rbnRowPanel.Items);
              }

              cuiItem = lookupCuiItem;
              useNewElement = false;
            }
          }

          if (useNewElement)
          {
            RibbonRowPanel cuiRowPanel = new RibbonRowPanel(cuiItems.GetOwner());
            ReassembleItems(cuiRowPanel.Items, rbnRowPanel.Items);

            cuiItem = cuiRowPanel;
          }
        }
        else if (rbnItems[rbn] is Autodesk.Internal.Windows.RibbonPlaceholder)
        {
          // Handle ribbon placeholders... persist the elementIds of their parent rows
          Autodesk.AutoCAD.Customization.RibbonRow parentRow = cuiItems.GetOwner() as Autodesk.AutoCAD.Customization.RibbonRow;
          if (parentRow != null && !string.IsNullOrEmpty(parentRow.ElementID))
          {
            PaddedRowIds.Add(parentRow.ElementID);
          }

          continue;
        }
        else if (cui < cuiItems.Count && cuiItems[cui].ElementID == rbnBridgeData?.ElementID)
        {
          // We already reference the originally referenced item, so move along
          continue;
        }
        else if (rbnBridgeData == null)
        {
          // It is okay to allow the bridge data to be missing for simple AutoCAD controls
          continue;
        }
        else if ((cuiItem = LookupElement(rbnBridgeData) as RibbonItem) == null)
        {
          // Skip for unknown element types
          continue;
        }
        else
        {
          // Extract the element from its prior parent
          IsolateElement(cuiItem);
        }

        if (cuiItem != null)
        {
          // cui is pointing at the item this one should precede, so the insert goes at that
          // position; at or past the end the item is appended instead.
          if (cui < cuiItems.Count)
          {
            cuiItems.Insert(cui, cuiItem);
          }
          else
          {
            cuiItems.Add(cuiItem);
          }

          // Add macro definitions
          if (rbnItems[rbn] is Autodesk.Windows.RibbonButton)
          {
            if (rbnBridgeData?.MenuGroupName != null)
            {
              // A button moved here from another menu group still refers to macros defined only in
              // that group's file, so those definitions are copied into the target section.
              if (cuiItem.CustomizationSection.MenuGroupName != rbnBridgeData.MenuGroupName)
              {
                CopyMacrosFromCustomizationSection(cuiItem, rbnBridgeData.MenuGroupName);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Depending on the cui button type, push any missing MenuMacros definitions to the cui
    /// </summary>
    /// <param name="cuiItem"></param>
    /// <param name="sourceMenuGroupName"></param>
    private static bool CopyMacrosFromCustomizationSection(RibbonItem cuiItem, string sourceMenuGroupName)
    {
      if (cuiItem == null || string.IsNullOrEmpty(sourceMenuGroupName))
      {
        return false;
      }

      CustomizationSection sourceCustSect = MergedCuiDictionary[sourceMenuGroupName];
      CustomizationSection targetCustSect = cuiItem.CustomizationSection;
      if (sourceCustSect == null || targetCustSect == null)
      {
        return false;
      }

      RibbonCommandButton cuiButton = cuiItem as RibbonCommandButton;
      if (cuiButton != null)
      {
        return CloneMenuMacro(cuiButton.MacroID, targetCustSect, sourceCustSect);
      }

      bool modified = false;
      RibbonSplitButton cuiSplit = cuiItem as RibbonSplitButton;
      if (cuiSplit != null)
      {
        foreach (RibbonItem item in cuiSplit.Items)
        {
          cuiButton = item as RibbonCommandButton;
          if (cuiButton != null)
          {
            modified |= CloneMenuMacro(cuiButton.MacroID, targetCustSect, sourceCustSect);
          }
        }
      }

      return modified;
    }

    /// <summary>
    /// Clone the menu macro back to the target cui section
    /// </summary>
    /// <param name="menuMacroId"></param>
    /// <param name="targetCustSect"></param>
    /// <param name="sourceCustSect"></param>
    private static bool CloneMenuMacro(string menuMacroId, CustomizationSection targetCustSect, CustomizationSection sourceCustSect)
    {
      if (string.IsNullOrEmpty(menuMacroId) || targetCustSect == null || sourceCustSect == null)
      {
        return false;
      }

      MenuMacro sourceMacro = sourceCustSect.getMenuMacro(menuMacroId);
      if (sourceMacro == null)
      {
        return false;
      }

      MenuMacro targetMacro = targetCustSect.CloneMenuMacro(sourceMacro, true);
      if (targetMacro == null)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Remove the rowpanels and rows of this panel that have no visible items.
    /// </summary>
    /// <param name="sourcePanel"></param>
    internal static void PostProcessPanel(RibbonPanelSource sourcePanel)
    {
      // hideItem is always true here, so each |= simply marks the row as having a visible item.
      bool hideItem = true;

      if (sourcePanel == null)
      {
        return;
      }

      List<Autodesk.AutoCAD.Customization.RibbonRow> rowsToRemove = new List<Autodesk.AutoCAD.Customization.RibbonRow>();
      foreach (RibbonItem panelItem in sourcePanel.Items)
      {
        if (panelItem == null)
        {
          continue;
        }

        Autodesk.AutoCAD.Customization.RibbonRow row = panelItem as Autodesk.AutoCAD.Customization.RibbonRow;
        if (row == null)
        {
          continue;
        }

        bool hasVisible = false;
        List<RibbonRowPanel> rowPanelsToRemove = new List<RibbonRowPanel>();
        foreach (RibbonItem cuiItem in row.Items)
        {
          RibbonRowPanel rowPanel = cuiItem as RibbonRowPanel;
          if (rowPanel != null)
          {
            // Remove rowpanels without visible items, unless their row is padded
            if (PurgeRowPanel(rowPanel) && !PaddedRowIds.Contains(row.ElementID))
            {
              rowPanelsToRemove.Add(rowPanel);
              continue;
            }
            else
            {
              hasVisible |= hideItem;
            }
          }
          else if (IsVisibleInRibbon(cuiItem))
          {
            hasVisible |= hideItem;
          }
        }

        // Removals are collected and applied after the loop, because changing a collection while
        // enumerating it throws.
        rowPanelsToRemove.ForEach(rowItem => row.Items.Remove(rowItem));

        if (!hasVisible)
        {
          rowsToRemove.Add(row);
        }
      }

      // Completely remove any row without visible items
      rowsToRemove.ForEach(item => sourcePanel.Items.Remove(item));
    }

    /// <summary>
    /// Remove empty child rows
    /// Also test to see if this rowpanel deserves to exist.
    /// </summary>
    /// <param name="rowPanel"></param>
    internal static bool PurgeRowPanel(RibbonRowPanel rowPanel)
    {
      // hideItem is always false, so each &= clears child once any visible content is found; child
      // stays true only when nothing is visible.
      bool hideItem = false;

      if (rowPanel == null)
      {
        return false;
      }

      if (rowPanel.Items.Count == 0)
      {
        return true;
      }

      bool child = true;
      List<RibbonItem> itemsToRemove = new List<RibbonItem>();
      foreach (RibbonItem item in rowPanel.Items)
      {
        if (item == null)
        {
          continue;
        }

        if (item is Autodesk.AutoCAD.Customization.RibbonRow)
        {
          Autodesk.AutoCAD.Customization.RibbonRow nestedRow = item as Autodesk.AutoCAD.Customization.RibbonRow;
          if (nestedRow.Items.Count == 0 && !PaddedRowIds.Contains(nestedRow.ElementID))
          {
            itemsToRemove.Add(nestedRow);
          }
          else if (HasVisibleItems(nestedRow))
          {
            child &= hideItem;
          }
        }
        else if (IsVisibleInRibbon(item))
        {
          child &= hideItem;
        }
      }

      // If there are no visible items in a row panel, then clear all of its items
      if (child)
      {
        // Items are removed one at a time through the collection rather than by replacing it.
        while (rowPanel.Items.Count > 0)
        {
          rowPanel.Items.RemoveAt(0);
        }
      }
      else
      {
        // Otherwise just remove the empty rows
        itemsToRemove.ForEach(item => rowPanel.Items.Remove(item));
      }

      return child;
    }

    private static bool IsVisibleInRibbon(RibbonItem item)
    {
      RibbonSeparator cuiSeparator = item as RibbonSeparator;
      if (cuiSeparator != null)
      {
        // Only a Spacer-style separator counts as visible; every other separator style is treated
        // as invisible.
        return cuiSeparator.SeparatorStyle == RibbonSeparatorStyle.Spacer;
      }
      else if (item.Id == "AcRibbonEmptyRowAligner")
      {
        return false;
      }

      return true;
    }

    internal static bool HasVisibleItems(Autodesk.AutoCAD.Customization.RibbonRow row)
    {
      if (row == null)
      {
        return false;
      }

      if (row.Items.Count == 0)
      {
        return false;
      }

      foreach (RibbonItem item in row.Items)
      {
        if (IsVisibleInRibbon(item))
        {
          return true;
        }
      }

      return false;
    }
  }
}
