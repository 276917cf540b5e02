using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// This class is a factory used to create a hint item.
    /// </summary>
    class HintItemFactory
    {
        /// <summary>
        /// Create a new hint item.
        /// </summary>
        /// <param name="itemType">Type of hint to create</param>
        /// <param name="itemData">Data needed for creating the hint item based on itemType</param>
        /// <returns>A new HintItem</returns>
        public static HintItem CreateHintItem(HintItemType itemType, object itemData)
        {
            // Stays null for any type not listed below, so callers must handle a null result.
            HintItem newHintItem = null;

            switch (itemType)
            {
                // Create a SysVar Hint Item  
                case HintItemType.AutoComplete:
                // The three command kinds share one entry type, and all of them expect a
                // CommandLineItem.
                case HintItemType.AutoCorrect:
                case HintItemType.InternalCommands:
                    // The "as" cast yields null rather than throwing when the data has the wrong
                    // type, so a mismatched payload is passed on as null.
                    newHintItem = new CommandSysvarHintItem(itemData as CommandLineItem);
                    break;
                // Create a Block Content Hint Item
                case HintItemType.Block:
                    newHintItem = new BlockContentHintItem(itemData as INamedValue);
                    break;
                // Create a Hatch Content Hint Item
                case HintItemType.Hatch:
                    // Hatch entries take a pattern name string, unlike the other content kinds,
                    // which take an INamedValue.
                    newHintItem = new HatchContentHintItem(itemData as string);
                    break;
                // Create a Layer Content Hint Item
                case HintItemType.Layer:
                    newHintItem = new LayerContentHintItem(itemData as INamedValue);
                    break;
                // Create a Text Style Content Hint Item
                case HintItemType.TextStyle:
                    newHintItem = new TextStyleContentHintItem(itemData as INamedValue);
                    break;
                // Create a Visual Style Content Hint Item
                case HintItemType.VisualStyle:
                    newHintItem = new VisualStyleContentHintItem(itemData as INamedValue);
                    break;
                // Create a Dimension Style Content Hint Item
                case HintItemType.DimStyle:
                    newHintItem = new DimStyleContentHintItem(itemData as INamedValue);
                    break;
                default:
                    break;
            }
            return newHintItem;
        }
    }
}
