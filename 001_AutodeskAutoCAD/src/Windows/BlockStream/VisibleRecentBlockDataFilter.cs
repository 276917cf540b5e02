/*
 * Decides whether a block display item stays visible. Folder items and blocks whose URL names
 * another drawing always pass. A block belonging to the current database passes only if an entry
 * with the same name appears in the supplied BlockList.
 */
using System;

using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    internal class VisibleRecentBlockDataFilter
    {
        CurrentBlockDataSource mVisibleBlocks;

        public VisibleRecentBlockDataFilter(CurrentBlockDataSource visibleBlocks)
        {
            mVisibleBlocks = visibleBlocks;
        }

        public bool isVisible(BlockDisplayItem block)
        {
            if (block.ItemType == ItemTypeEnum.FolderItem)
                return true;

            // With no open document, isInCurrentDb returns false, so every non-folder item that
            // has a URL is shown.
            if (isInCurrentDb(block) == false)
                return true;

            foreach(BlockDisplayItem visBlock in mVisibleBlocks.BlockList)
            {
                // Names use ordinal, case-sensitive string equality, and the first match ends the
                // scan.
                if (block.Name == visBlock.Name)
                {
                    return true;
                }
            }
            return false;
        }

        private bool isInCurrentDb(BlockDisplayItem block)
        {
            // An item with no URL counts as belonging to the current database, so it is filtered
            // by name.
            if (String.IsNullOrEmpty(block.URL))
                return true;

            if (Application.DocumentManager.CurrentDocument == null)
                return false;

            return Application.DocumentManager.CurrentDocument.Database.Filename == block.URL;
        }
    }
}
