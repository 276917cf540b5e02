using System.Collections;
using System.ComponentModel;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    /// <summary>
    /// What the blocks of a tab are sorted by.
    /// </summary>
    public enum BlockDataPropertyType
    {
        Name,
        ModifiedTime,
        InsertTime,
    }

    /// <summary>
    /// Sorts a tab's blocks by a field in a direction, both kept in the tab's settings.
    /// </summary>
    public abstract class BlockDataComparer : IComparer
    {
        ListSortDirection mDirection;
        BlockDataPropertyType mSortField;

        protected BlockDataComparer()
        {
            mDirection = readSortDirection();
            mSortField = readSortField();
        }

        public ListSortDirection Direction
        {
            get { return mDirection; }
            set { mDirection = value; writeSortDirection(); }
        }

        public BlockDataPropertyType SortField
        {
            get { return mSortField; }
            set { mSortField = value; writeSortField(); }
        }

        public abstract int Compare(object a, object b);

        /// <summary>
        /// Compares by the sort field alone, in the sort direction.
        /// </summary>
        protected int CompareDirectly(object a, object b)
        {
            var x = (BlockDisplayItem)a;
            var y = (BlockDisplayItem)b;
            int result;
            switch (SortField)
            {
                case BlockDataPropertyType.ModifiedTime: result = x.ModifyTime.CompareTo(y.ModifyTime); break;
                case BlockDataPropertyType.InsertTime: result = x.InsertTime.CompareTo(y.InsertTime); break;
                default: result = string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase); break;
            }
            return Direction == ListSortDirection.Ascending ? result : -result;
        }

        protected abstract ListSortDirection readSortDirection();
        protected abstract void writeSortDirection();
        protected abstract BlockDataPropertyType readSortField();
        protected abstract void writeSortField();

        /// <summary>
        /// An unknown name sorts by Name.
        /// </summary>
        public static BlockDataPropertyType StringToBlockDataPropertyType(string name)
        {
            return Enum.TryParse(name, out BlockDataPropertyType type) ? type : BlockDataPropertyType.Name;
        }

        public static string BlockDataPropertyTypeToString(BlockDataPropertyType type)
        {
            return type.ToString();
        }
    }

    /// <summary>
    /// The libraries tab's order: by the sort field, kept in its own settings.
    /// </summary>
    public class BlockDataLibraryComparer : BlockDataComparer
    {
        const string Sort_Direction_Key = "LibrarySortDirection";
        const string Sort_Field_Key = "LibrarySortField";

        public override int Compare(object a, object b)
        {
            return a == b ? 0 : CompareDirectly(a, b);
        }

        protected override ListSortDirection readSortDirection()
        {
            return BlockStreamUtils.readRegistryInt(Sort_Direction_Key, (int)ListSortDirection.Ascending) == (int)ListSortDirection.Ascending
                ? ListSortDirection.Ascending : ListSortDirection.Descending;
        }

        protected override void writeSortDirection()
        {
            BlockStreamUtils.writeRegistryInt(Sort_Direction_Key, (int)Direction);
        }

        protected override BlockDataPropertyType readSortField()
        {
            return StringToBlockDataPropertyType(BlockStreamUtils.readRegistryString(Sort_Field_Key, "Name"));
        }

        protected override void writeSortField()
        {
            BlockStreamUtils.writeRegistryString(Sort_Field_Key, BlockDataPropertyTypeToString(SortField));
        }
    }
}
