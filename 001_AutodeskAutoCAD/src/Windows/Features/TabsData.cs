namespace Autodesk.AutoCAD.Windows.Features
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;

    #region TabsData
    /// <summary>
    /// Definition for Tab Data
    /// </summary>
    abstract class TabsData : DependencyObject
    {
        #region Variables
        /// <summary>
        /// Temp collection of tabs
        /// </summary>
        protected ObservableCollection<TabItemData> mNewTabCollection;
        /// <summary>
        /// Collection of DropDown options
        /// </summary>
        protected ObservableCollection<TabItemData> mDropDownCollection;

        /// <summary>
        /// Current width required by tab items
        /// </summary>
        public double mCurrentTabItemsWidth;
        /// <summary>
        /// Width available for tab items  
        /// </summary>
        protected double mTabItemsTotalAvailableWidth;
        /// <summary>
        /// Last registered width; 
        /// </summary>
        protected double mLastTotalAvailableWidth;

        /// <summary>
        /// Add more Tab Items on Resize
        /// </summary>
        protected bool mCanAddMoreTabs = true;

        #endregion
        #region Actions
        /// <summary>
        /// Enum of Actions performed on the Tab collection
        /// </summary>
        protected enum TabAction
        {
            Add,
            AddShowNew,
            AddNoShow,
            Delete,
            Activate,
            Resize,
            Rename,
            ShiftRightOnly,
            AssignColor
        }

        /// <summary>
        /// Enum of Tab positions 
        /// </summary>
        protected enum TabLocation
        {
            First,
            Last
        };
        #endregion

        #region Constructor
        /// <summary>
        /// Creation of the Tab set
        /// </summary>
        public TabsData()
        {
            mTabItemsTotalAvailableWidth = GetTabItemsTotalAvailableWidth();
        }
        #endregion

        #region Tab Manipulation
        /// <summary>
        /// The main method to manipulate the tabs based on an action
        /// </summary>
        /// <param name="actionPerformed"></param>
        /// <param name="tabItemData"></param>
        /// <param name="add"></param>
        protected void UpdateTabs(TabAction actionPerformed, TabItemData tabItemData, bool add = true)
        {
            switch (actionPerformed)
            {
                case TabAction.Add:
                    {
                        AddToDropDown(tabItemData);

                        if (this.mCanAddMoreTabs)
                        {
                            double WidthRequiredByItem = tabItemData.GetTabItemWidth();
                            //ignore widths more than the current total available width
                            double maxWidth = Math.Min(this.mTabItemsTotalAvailableWidth, this.mLastTotalAvailableWidth);
                            // Strict less-than: a tab that would fill the width exactly is left
                            // out.
                            if (this.mCurrentTabItemsWidth + WidthRequiredByItem < maxWidth)

                            {
                                this.mCurrentTabItemsWidth += WidthRequiredByItem;

                                AddToTab(tabItemData);
                            }
                            else
                            {
                                //create a drop down  entry only 
                                this.mCanAddMoreTabs = false;
                            }
                        }
                    }
                    break;
                case TabAction.AddNoShow:
                    AddToDropDown(tabItemData);
                    break;
                case TabAction.AddShowNew:
                    AddToDropDown(tabItemData);
                    // Copies are rebuilt and shifted, then assigned once, so the shown tabs change
                    // in a single step.
                    CreateNewTabCollection();
                    CreateNewDropDownCollection();
                    // Shifts left until the new item is shown, pushing tabs off the start when
                    // needed.
                    ShiftLeft(tabItemData);
                    AssignUpdatedTabCollection();
                    break;
                case TabAction.Delete:
                    if (IsInDropDown(tabItemData))
                    {
                        RemoveFromDropDown(tabItemData);
                    }

                    if (IsInTab(tabItemData))
                    {

                        this.RemoveFromTab(tabItemData);

                        // Width is given back before shifting so the shifts can fill the gap from
                        // both sides.
                        this.UpdateTabWidth(tabItemData, true);

                        CreateNewTabCollection();
                        CreateNewDropDownCollection();
                        ShiftLeft(null);


                        ShiftRight(null);

                        AssignUpdatedTabCollection();

                    }
                    break;
                case TabAction.Resize:
                    UpdateVisibleTabs(add);
                    break;
                case TabAction.Rename:
                    UpdateVisibleTabs(add);
                    break;
                case TabAction.Activate:
                    // Only a hidden tab needs a shift; the direction depends on whether it comes
                    // after or before the last visible unpinned tab in drop-down order.
                    if (this.IsInTab(tabItemData) == false)
                    {
                        CreateNewTabCollection();
                        CreateNewDropDownCollection();

                        int lastTabDrawingDropDownIdx = this.GetTabDrawingDropdownIdx(TabLocation.Last, mNewTabCollection, mDropDownCollection, true);
                        int tabItemDropdownIndex = this.mDropDownCollection.IndexOf(tabItemData);

                        if (tabItemDropdownIndex > lastTabDrawingDropDownIdx)
                        {
                            this.ShiftLeft(tabItemData);
                        }
                        else
                        {
                            this.ShiftRight(tabItemData);
                        }
                        AssignUpdatedTabCollection();
                    }
                    break;
                case TabAction.ShiftRightOnly:
                    CreateNewTabCollection();
                    CreateNewDropDownCollection();
                    ShiftRight(null);
                    AssignUpdatedTabCollection();
                    break;
            }
        }

        /// <summary>
        /// Manipulate the tabs to display the tabs correctly
        /// </summary>
        /// <param name="add"></param>
        protected void UpdateVisibleTabs(bool add)
        {

            CreateNewTabCollection();
            CreateNewDropDownCollection();

            // Growing or renaming shifts in more tabs; otherwise tabs are dropped from both ends
            // until the total fits, keeping the current tab.
            if (add)
            {
                ShiftLeft(null);
                ShiftRight(null);
            }
            else
            {
                AdjustsTabWidth(TabLocation.First, true, 0);
                AdjustsTabWidth(TabLocation.Last, true, 0);
            }
            AssignUpdatedTabCollection();
        }

        /// <summary>
        /// Shifts the displayed drawings to the left
        /// </summary>
        /// <param name="tabItemData"></param>
        protected void ShiftLeft(TabItemData tabItemData)
        {

            // With no visible tabs, filling starts from the first drop-down entry.
            int idx0ForShiftingLeft = 0;
            if (this.mNewTabCollection.Count > 0)
            {

                int idxToRemoveAfter = GetTabDrawingDropdownIdx(TabLocation.Last, mNewTabCollection, mDropDownCollection, true);
                // A negative index means the last visible tab is not in the drop-down, so nothing
                // is shifted.
                if (idxToRemoveAfter < 0)
                {
                    return;
                }
                idx0ForShiftingLeft = idxToRemoveAfter + 1;
            }



            if (tabItemData != null)
            {
                if (this.mDropDownCollection.Contains(tabItemData) == false)
                    return;
                if (this.mNewTabCollection.Count >= 0)
                {
                    // The target is already at or before the visible range, so shifting left
                    // cannot bring it in.
                    if (this.mDropDownCollection.IndexOf(tabItemData) <= idx0ForShiftingLeft - 1)
                        return;
                }
            }



            for (int idxDropDown = idx0ForShiftingLeft; idxDropDown < mDropDownCollection.Count; ++idxDropDown)
            {

                if (tabItemData != null)
                {
                    // Once the target is visible, the normal width limit applies again.
                    if (this.mNewTabCollection.Contains(tabItemData))
                    {
                        tabItemData = null;
                    }
                }


                TabItemData dropdownItemData = mDropDownCollection[idxDropDown];

                if (dropdownItemData == null)
                {
                    continue;
                }
                if (this.mNewTabCollection.Contains(dropdownItemData))
                    continue;

                double WidthRequiredByItem = 0;
                WidthRequiredByItem = GetTabItemWidth(dropdownItemData);
                //the Drawing draw the first tabe using dropdownItemData argument is always visible, so
                //so tabItemData is not null, and the width is not checked.
                if (tabItemData == null && this.mCurrentTabItemsWidth + WidthRequiredByItem > this.mTabItemsTotalAvailableWidth)
                {
                    break;
                }

                AdjustsTabWidth(TabLocation.First, false, WidthRequiredByItem);//should tab current file be visible?

                this.mNewTabCollection.Add(dropdownItemData);
                this.mCurrentTabItemsWidth += WidthRequiredByItem;
            }
        }

        /// <summary>
        /// Shifts the displayed drawings to the right
        /// </summary>
        /// <param name="tabItemData"></param>
        protected void ShiftRight(TabItemData tabItemData)
        {
            // With no visible tabs, filling starts from the last drop-down entry and moves toward
            // the start.
            int idx0ForShiftingRight = this.mDropDownCollection.Count - 1;
            if (this.mNewTabCollection.Count > 0)
            {
                int idxToInsertBefore = GetTabDrawingDropdownIdx(TabLocation.First, mNewTabCollection, mDropDownCollection, true);

                if (idxToInsertBefore < 0)
                {
                    return;
                }
                idx0ForShiftingRight = idxToInsertBefore - 1;
            }

            if (tabItemData != null)
            {
                if (this.mDropDownCollection.Contains(tabItemData) == false)
                    return;
                if (this.mNewTabCollection.Count != 0)
                {
                    // The target is already at or after the visible range, so shifting right
                    // cannot bring it in.
                    if (this.mDropDownCollection.IndexOf(tabItemData) >= idx0ForShiftingRight + 1)
                        return;
                }
            }
            // New items go straight after the leading pinned tabs so pinned tabs stay first.
            int index = GetNonPinnedIndex(this.mNewTabCollection);
            for (int idxDropDown = idx0ForShiftingRight; idxDropDown >= 0; --idxDropDown)
            {
                if (tabItemData != null)
                {
                    if (this.mNewTabCollection.Contains(tabItemData))
                    {
                        tabItemData = null;
                    }
                }
                TabItemData dropdownItemData = mDropDownCollection[idxDropDown];
                // Pinned items are skipped because they are placed apart from the scroll order.
                if ((dropdownItemData == null) || (dropdownItemData.IsPinned))
                {
                    continue;
                }
                double WidthRequiredByItem = 0;
                WidthRequiredByItem = GetTabItemWidth(dropdownItemData);
                //the Drawing draw the first tabe using dropdownItemData argument is always visible, so
                //so tabItemData is not null, and the width is not checked.
                if (tabItemData == null && this.mCurrentTabItemsWidth + WidthRequiredByItem > this.mTabItemsTotalAvailableWidth)
                {
                    break;
                }
                AdjustsTabWidth(TabLocation.Last, false, WidthRequiredByItem);//should tab current file be visible?
                // The loop walks backward, so each insert at the same index keeps drop-down order
                // among the added tabs.
                this.mNewTabCollection.Insert(index, dropdownItemData);
                this.mCurrentTabItemsWidth += WidthRequiredByItem;
            }
        }

        /// <summary>
        /// Counts the leading run of pinned tabs; a pinned tab after an unpinned one is not
        /// counted.
        /// </summary>
        private int GetNonPinnedIndex(ObservableCollection<TabItemData> mNewTabCollection)
        {
            int count = 0;
            foreach (TabItemData item in mNewTabCollection)
            {
                if (!item.IsPinned)
                {
                    break;
                }
                ++count;
            }
            return count;
        }

        /// <summary>
        /// Gets the index of the tab before which current tabItemData will be drawn (previous or next),
        /// expressed as location of  the dropDownindex used in the mDropDownCollection.
        /// The index is the dropdown index (index in mDropDown collection) of the item in the tabCollection  at Left/right end of the list
        /// This is the base index to use when the file tabs are updated form either the left or the right . 
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        protected int GetTabDrawingDropdownIdx<T>(TabLocation location, ObservableCollection<T> tabCollection, ObservableCollection<T> dropDownCollection, bool ignorePinned)
        {
            if (tabCollection == null)
                return -1;

            int count = tabCollection.Count;
            if (count == 0)
                return -1;
            //Get the index, array index, of the tabCollection to use
            int idxOfItemOnRequestedEnd = location == TabLocation.First ? 0 : count - 1;

            if (ignorePinned)
            {
                //Find the index,  array index, of the first/last not pinned item in the list.
                //If the drawing type is not pinnable,  next variable is not used as there is no pinned item in the collection,
                //so the whole if(ignorePinned) will not be executed.
                int step = location == TabLocation.First ? 1 : -1;
                while ((idxOfItemOnRequestedEnd >= 0) && (idxOfItemOnRequestedEnd < count))
                {
                    // Assumes T is TabItemData; any other type gives a null here and throws.
                    if ((tabCollection[idxOfItemOnRequestedEnd] as TabItemData).IsPinned == false)
                        break;
                    idxOfItemOnRequestedEnd += step;
                }
                //If step overflows the collection, lets go back one step and find something to work with.
                if (idxOfItemOnRequestedEnd < 0 || idxOfItemOnRequestedEnd > count - 1)
                    idxOfItemOnRequestedEnd -= step;
            }
            //return the index  of item the same tab item in the dropdown,
            //the item is the drawingItem we are referring to as left most or right most tab.
            return dropDownCollection.IndexOf(tabCollection[idxOfItemOnRequestedEnd]);
        }

        /// <summary>
        /// Checks for the width and compares it with the total width available to accommodate the next addition
        /// </summary>
        /// <param name="RemoveFilesFromLocation"></param>
        /// <param name="CurrentTabVisible"></param>
        /// <param name="spaceRequired"></param>
        protected void AdjustsTabWidth(TabLocation RemoveFilesFromLocation, bool CurrentTabVisible, double spaceRequired)
        {
            int idxRemove = RemoveFilesFromLocation == TabLocation.Last ? this.mNewTabCollection.Count - 1 : 0;
            int step = RemoveFilesFromLocation == TabLocation.First ? 1 : -1;
            while (true)
            {
                if (RemoveFilesFromLocation == TabLocation.Last)
                {
                    // From the end the index is kept within the list each pass, since removal shortens it.
                    idxRemove = Math.Min(idxRemove, this.mNewTabCollection.Count - 1);
                }

                if (this.mCurrentTabItemsWidth + spaceRequired <= this.mTabItemsTotalAvailableWidth)
                {
                    break;
                }

                if (RemoveFilesFromLocation == TabLocation.First)
                {
                    // From the front, idxRemove only moves past pinned tabs, so running past the
                    // end means only pinned tabs are left.
                    if (idxRemove > this.mNewTabCollection.Count - 1)
                    {
                        return;
                    }
                }
                else
                {
                    if (idxRemove < 0)
                        break;
                }

                TabItemData tabItem = this.mNewTabCollection[idxRemove];
                if (CurrentTabVisible == true)
                {
                    if (tabItem == this.GetCurrentTabItem())
                    {
                        break;
                    }
                }

                if (tabItem == null || tabItem.IsPinned)
                {
                    idxRemove += step;
                    if (RemoveFilesFromLocation == TabLocation.Last && idxRemove < 0)
                        break;
                    if (tabItem != null && tabItem.IsPinned)
                    {
                        continue;
                    }
                }


                this.mNewTabCollection.Remove(tabItem);
                // UpdateTabWidth with remove=true is expected to take the tab's width off
                // mCurrentTabItemsWidth; otherwise this loop never ends.
                this.UpdateTabWidth(tabItem, true);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Method definition when a tab drag is initiated
        /// </summary>
        public virtual void DragStarted()
        {
        }

        /// <summary>
        /// Method definition for getting a Tab Item's width
        /// </summary>
        /// <param name="tabItemData"></param>
        /// <returns></returns>
        abstract protected double GetTabItemWidth(TabItemData tabItemData);

        /// <summary>
        /// Abstract method definition for getting total available space to display tabs
        /// </summary>
        /// <returns></returns>
        abstract protected double GetTabItemsTotalAvailableWidth();

        /// <summary>
        /// Abstract method definition for getting the current Tab Item
        /// </summary>
        /// <returns></returns>
        abstract protected TabItemData GetCurrentTabItem();

        /// <summary>
        /// Abstract method definition for updating a Tab Item's width based on a cycle 
        /// </summary>
        /// <param name="tabItemData"></param>
        /// <param name="remove"></param>
        abstract protected double UpdateTabWidth(TabItemData tabItemData, bool remove);

        /// <summary>
        /// Abstract method definition for the amount of Tabs currently displayed
        /// </summary>
        /// <returns></returns>
        abstract protected int GetTabsCount();

        /// <summary>
        /// Abstract method definition to see if a Tab Item is currently being displayed
        /// </summary>
        /// <param name="tabItemData"></param>
        /// <returns></returns>
        abstract protected bool IsInTab(TabItemData tabItemData);

        /// <summary>
        /// Abstract method definition for adding a Tab Item to the current Tabs
        /// </summary>
        /// <param name="tabItemData"></param>
        abstract protected void AddToTab(TabItemData tabItemData);

        /// <summary>
        /// Abstract method definition for removing a Tab Item from the current Tabs
        /// </summary>
        /// <param name="tabItemData"></param>
        abstract protected void RemoveFromTab(TabItemData tabItemData);

        /// <summary>
        /// Abstract method definition to see if a Tab Item is currently held in the DropDown Collection
        /// </summary>
        /// <param name="tabItemData"></param>
        /// <returns></returns>
        abstract protected bool IsInDropDown(TabItemData tabItemData);

        /// <summary>
        /// Abstract method definition for adding a Tab Item to the DropDown collection
        /// </summary>
        /// <param name="tabItemData"></param>
        abstract protected void AddToDropDown(TabItemData tabItemData);

        /// <summary>
        /// Abstract method definition for removing a Tab Item from the DropDown collection
        /// </summary>
        /// <param name="tabItemData"></param>
        abstract protected void RemoveFromDropDown(TabItemData tabItemData);

        /// <summary>
        /// Abstract method definition for getting the number of items in the DropDown Collection
        /// </summary>
        /// <returns></returns>
        abstract protected int GetDropDownItemsCount();

        /// <summary>
        /// Abstract method definition for creating a new Tab Collection
        /// </summary>
        abstract protected void CreateNewTabCollection();

        /// <summary>
        /// Abstract method definition for creating a new DropDown Collection
        /// </summary>
        abstract protected void CreateNewDropDownCollection();

        /// <summary>
        /// Abstract method definition for assigning a new Tab collection
        /// </summary>
        abstract protected void AssignUpdatedTabCollection();

        #endregion
    }

    #endregion
}
