/*
 * Holds workspace quick access toolbars by string key; merging lets incoming entries win, and
 * cleanup drops entries whose value is null.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.AutoCAD.Customization;

namespace Autodesk.AutoCAD.Internal.Windows
{
  class WorkspaceQuickAccessToolbarDictionary : Dictionary<string, WorkspaceQuickAccessToolbar>
  {
    public void MergeAndOverwrite(WorkspaceQuickAccessToolbarDictionary dict)
    {
      foreach (KeyValuePair<string, WorkspaceQuickAccessToolbar> keyValue in dict)
      {
        // The indexer adds or replaces, so an incoming null also overwrites an existing toolbar.
        this[keyValue.Key] = keyValue.Value;
      }
    }

    public void CleanUp()
    {
      // Keys are gathered first, because removing from a Dictionary while enumerating it throws.
      StringCollection removeItems = new StringCollection();
      foreach (KeyValuePair<string, WorkspaceQuickAccessToolbar> keyValue in this)
      {
        if (keyValue.Value == null)
        {
          removeItems.Add(keyValue.Key);
        }
      }

      foreach (string key in removeItems)
      {
        Remove(key);
      }
    }
  }
}
