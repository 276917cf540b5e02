/*
 * Orders BlockDisplayItem entries in the other-drawing list. Items with empty names are ranked by
 * the sort direction, and items flagged IsDrawingAsBlock are ranked ahead of the rest. Everything
 * else goes to the base CompareDirectly. Sort direction and sort field are stored in the registry
 * under the "Other" keys.
 */
using System;
using System.ComponentModel;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    public class BlockDataOtherComparer : BlockDataComparer
    {
        const string Sort_Direction_Key = "OtherSortDirection";
        const string Sort_Field_Key = "OtherSortField";

        public override int Compare(object a, object b)
        {
            // The same reference, including both being null, returns 0 before the casts are made.
            if (a == b)
            {
                return 0;
            }

            BlockDisplayItem bda = a as BlockDisplayItem;
            BlockDisplayItem bdb = b as BlockDisplayItem;

            // Null or empty names sort before named items when ascending and after them when
            // descending. Two unnamed items compare equal.
            if (String.IsNullOrEmpty(bda.Name))
            {
                if (String.IsNullOrEmpty(bdb.Name))
                {
                    return 0;
                }
                else
                {
                    return (this.Direction == ListSortDirection.Ascending) ? -1 : 1;
                }
            }
            else if (String.IsNullOrEmpty(bdb.Name))
            {
                return (this.Direction == ListSortDirection.Ascending) ? 1 : -1;
            }

            // Always send the banners to the top of the list
            if (bda.IsDrawingAsBlock && bdb.IsDrawingAsBlock)
            {
                return 0;
            }
            else if (bda.IsDrawingAsBlock)
            {
                // Unlike the name checks, this ranking ignores Direction, so flagged items lead in
                // both ascending and descending order.
                return -1;
            }
            else if (bdb.IsDrawingAsBlock)
            {
                return 1;
            }

            // Only named items that are both unflagged reach the base comparison.
            return CompareDirectly(a, b);
        }

        protected override ListSortDirection readSortDirection()
        {
            // Any stored integer other than the ascending value reads as descending, so only two
            // directions can result.
            int direction = BlockStreamUtils.readRegistryInt(Sort_Direction_Key, (int)ListSortDirection.Ascending);
            if (direction != (int)ListSortDirection.Ascending)
            {
                return ListSortDirection.Descending;
            }
            return ListSortDirection.Ascending;
        }

        protected override void writeSortDirection()
        {
            BlockStreamUtils.writeRegistryInt(Sort_Direction_Key, this.Direction == ListSortDirection.Ascending ? (int)ListSortDirection.Ascending : (int)ListSortDirection.Descending);
        }

        protected override BlockDataPropertyType readSortField()
        {
            String propTypeString = BlockStreamUtils.readRegistryString(Sort_Field_Key, "Name");
            return BlockDataComparer.StringToBlockDataPropertyType(propTypeString);
        }

        protected override void writeSortField()
        {
            BlockStreamUtils.writeRegistryString(Sort_Field_Key, BlockDataComparer.BlockDataPropertyTypeToString(this.SortField));
        }


    }
}
