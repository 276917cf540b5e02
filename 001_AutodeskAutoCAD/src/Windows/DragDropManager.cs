using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.UserControls;
using Autodesk.AutoCAD.ViewModel.DocumentSwitch;
using Autodesk.AutoCAD.Windows.Features;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// This class defines dependency properties to be used in XAML at the place of UI elements
    /// which will act as drag and drop source and drop targets
    /// </summary>
    internal static class DragDropManager
    {
        #region Fields

        // Element being dragged.
        private static FrameworkElement mDraggedElt;
        private static FrameworkElement mDropTarget;
        // Mouse position at the start of the drag, relative to the top container
        private static Point mDragStartPoint;
        // this acts as starting index for the current start position
        private static double mFirstElementStartPoint = 0.0;
        // index of the element being dragged at the begining of the drag
        private static int mDraggedElementIndex;
        //MainDraggedElementIndex is index of element being dragged after the initial sort(selected and draggable levels)
        //This also denotes the dragged element index after rearrangement of elements
        //used for synch-ing collection list with collection view list
        private static int mMainDraggedElementIndex = -1;
        //Index of main dragged element (which started the drag drop operation in mouse drag) in the list of
        // selected and draggable levels
        private static int mMainDraggedEltIdxInDragList = -1;
        //index of the element on which etem is currently on(the next element target) - like mDropTarget
        private static int mCurrDropElementIndex;

        private static bool mIsMouseDown;
        //gives the start point of dragged Element with respect to left of tabControl(parent container for tab items)
        private static double mTabStartPointOffset;
        //gives the end point of dragged Element with respect to right of tabControl(parent container for tab items)
        private static double mTabEndPointOffset;
        //corresponds to mDraggedElementIndex
        private static Point mDraggedElementStartPoint;
        //index of the dragged element in the final drop posistion
        private static int mDraggedElementFinalIndex;
        //generating a list of elements previously moved away from their original positions to the direction of drag, so to bring them back
        private static Dictionary<FrameworkElement, double> mRenderTransformedElements;
        //To calculated if the mouse is moved to left or right direction when dragging
        private static Point mPrevMouseLocation;
        private static List<DragDropData> mCurrentOrderTabCollection;//To calculate the position of each element based on size of elements
        private static Dictionary<FrameworkElement, DragDropData> mCurrentOrderTabCollectionMap;
        private static List<FrameworkElement> mDraggedElements;//Contains only selected and draggable items
        private static Dictionary<FrameworkElement, int> mDraggedElementsMap;//key: item, value: index of the selected and draggable item

        private static bool isDraggingOutFrm = false;

        #endregion //Fields

        #region DependencyProperties
        public static readonly DependencyProperty DragSourceAdvisorProperty =
        DependencyProperty.RegisterAttached("DragSourceAdvisor", typeof(IDragSourceAdvisor), typeof(DragDropManager),
                new FrameworkPropertyMetadata((IDragSourceAdvisor)null,
                  new PropertyChangedCallback(OnDragSourceAdvisorChanged)));

        public static readonly DependencyProperty DropTargetAdvisorProperty =
        DependencyProperty.RegisterAttached("DropTargetAdvisor", typeof(IDropTargetAdvisor), typeof(DragDropManager),
                new FrameworkPropertyMetadata((IDropTargetAdvisor)null,
                  new PropertyChangedCallback(OnDropTargetAdvisorChanged)));

        #endregion //DependencyProperties

        #region Public Methods
        public static void SetDragSourceAdvisor(DependencyObject depObj, IDragSourceAdvisor advisor)
        {
            depObj.SetValue(DragSourceAdvisorProperty, advisor);
        }
        public static void SetDropTargetAdvisor(DependencyObject depObj, IDropTargetAdvisor advisor)
        {
            depObj.SetValue(DropTargetAdvisorProperty, advisor);
        }
        public static IDragSourceAdvisor GetDragSourceAdvisor(DependencyObject depObj)
        {
            return depObj.GetValue(DragSourceAdvisorProperty) as IDragSourceAdvisor;
        }
        public static IDropTargetAdvisor GetDropTargetAdvisor(DependencyObject depObj)
        {
            return depObj.GetValue(DropTargetAdvisorProperty) as IDropTargetAdvisor;
        }
        #endregion //Public Methods

        #region Property Change Handler Methods

        private static void OnDragSourceAdvisorChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            UIElement uiElement = depObj as UIElement;
            // Handlers are only attached when the advisor goes from null to a value and detached
            // when it goes back to null; changing from one advisor to another leaves the handlers
            // as they are.
            if (args.NewValue != null && args.OldValue == null)
            {
                uiElement.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                uiElement.PreviewMouseMove += DragSource_PreviewMouseMove;
                uiElement.PreviewMouseUp += DragSource_PreviewMouseUp;
                uiElement.GiveFeedback += DragSource_GiveFeedback;
                uiElement.QueryContinueDrag += DragSource_QueryContinueDrag;

                // set the UI element on which drag-drop operation will be implemented
                (args.NewValue as IDragSourceAdvisor).SourceUI = uiElement;
            }
            else if (args.NewValue == null && args.OldValue != null)
            {
                uiElement.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
                uiElement.PreviewMouseMove -= DragSource_PreviewMouseMove;
                uiElement.PreviewMouseUp -= DragSource_PreviewMouseUp;
                uiElement.GiveFeedback -= DragSource_GiveFeedback;
                uiElement.QueryContinueDrag -= DragSource_QueryContinueDrag;
            }
        }

        private static void OnDropTargetAdvisorChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            UIElement uiElement = depObj as UIElement;
            if (args.NewValue != null && args.OldValue == null)
            {
                uiElement.PreviewDragEnter += DropTarget_PreviewDragEnter;
                uiElement.PreviewDrop += DropTarget_PreviewDrop;
                uiElement.PreviewDragOver += DropTarget_PreviewDragOver;
                uiElement.AllowDrop = true;
                //Get the DocumentSwitchControl since it is the parent, which implements drag-drop, download.
                var senderControl = uiElement.FindVisualParent<DocumentSwitchControl>();
                if (senderControl != null)
                {
                    //Avoid being registered repeatly
                    senderControl.PreviewDrop -= DropTarget_PreviewDrop;
                    senderControl.PreviewDrop += DropTarget_PreviewDrop;
                }
                // set a reference to the adorner layer so we can provide visual cues
                // during the drag ‘n’ drop operation
                (args.NewValue as IDropTargetAdvisor).TargetUI = uiElement;
            }
            else if (args.NewValue == null && args.OldValue != null)
            {
                uiElement.PreviewDragEnter -= DropTarget_PreviewDragEnter;
                uiElement.PreviewDrop -= DropTarget_PreviewDrop;
                uiElement.PreviewDragOver -= DropTarget_PreviewDragOver;
                uiElement.AllowDrop = false;

                var senderControl = uiElement.FindVisualParent<DocumentSwitchControl>();
                if (senderControl != null)
                {
                    senderControl.PreviewDrop -= DropTarget_PreviewDrop;
                }
            }
        }

        private static void DropTarget_PreviewDrop(object sender, DragEventArgs e)
        {
            // Once drop achieved, there is no way to stop this.
            DropTab();
            e.Handled = true;
        }

        private static void DropTarget_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (ParentTabControl == null)
            {
                return;
            }

            if (mDraggedElements == null || mDraggedElements.Count == 0)
            {
                return;
            }
            var currMousePos = e.GetPosition(CurrentDragSourceAdvisor.GetTopContainer());
            double mainDraggedElementOffset = currMousePos.X - mDragStartPoint.X;

            //Return if the mouse did not move in horizontal direction
            if (currMousePos.X == mPrevMouseLocation.X)
            {
                return;
            }

            //True if mouse is moving towards right, false if moving towards left
            bool isDraggingRight = (currMousePos.X - mPrevMouseLocation.X > 0);
            //path the value
            mPrevMouseLocation = currMousePos;

            bool isMouseOverNewElement = false;
            FrameworkElement newTarget = null;
            //Current drop index should be prejudged with no break
            int currFirstIndex = -1;
            int currLastIdex = -1;
            FrameworkElement currFirstTabItem = mDraggedElements[0];
            if (currFirstTabItem != null)
            {
                DragDropData currDragData = mCurrentOrderTabCollectionMap[currFirstTabItem];
                currFirstIndex = mCurrentOrderTabCollection.IndexOf(currDragData);
            }

            FrameworkElement currLastTabItem = mDraggedElements[mDraggedElements.Count - 1];
            if (currLastTabItem != null)
            {
                DragDropData currDragData = mCurrentOrderTabCollectionMap[currLastTabItem];
                currLastIdex = mCurrentOrderTabCollection.IndexOf(currDragData);
            }

            if (isDraggingRight)
            {
                // The drop candidate is the tab just past the dragged block in the direction of
                // motion, so only one neighbour can be swapped per mouse move.
                mCurrDropElementIndex = currLastIdex + 1;
            }
            else
            {
                mCurrDropElementIndex = currFirstIndex - 1;
            }

            // Past either end of the strip there is no neighbour to swap, but the dragged block
            // still follows the pointer, clamped to the strip.
            if (mCurrDropElementIndex >= mCurrentOrderTabCollection.Count || mCurrDropElementIndex < 0)
            {
                setRenderTransform(mainDraggedElementOffset);
                ApplyRenderTransform();
                return;
            }
            var dragDropData = mCurrentOrderTabCollection[mCurrDropElementIndex];
            newTarget = dragDropData.tabItem;
            if (newTarget == null)
            {
                //Swap hover doc tab failed, go to next mouse move event.
                setRenderTransform(mainDraggedElementOffset);
                ApplyRenderTransform();
                return;
            }
            var hoveredContent = newTarget.DataContext as TabItemData;
            if (hoveredContent != null && !hoveredContent.IsDraggable())
            {
                //no swap for non-draggable doc tab
                setRenderTransform(mainDraggedElementOffset);
                ApplyRenderTransform();
                return;
            }
            // A swap happens once the leading edge of the dragged block crosses the middle of the
            // neighbour tab.
            double elePos = dragDropData.CurrentStartPosition + newTarget.ActualWidth / 2;
            //Determine if the mouse is over new target
            if (isDraggingRight)
            {
                //element is dragged towards right
                if (currMousePos.X + mTabEndPointOffset + WidthOfSelectedElements(false) > elePos)
                {
                    isMouseOverNewElement = true;
                }
            }
            else
            {
                //element is dragged towards left
                if (currMousePos.X + mTabStartPointOffset - WidthOfSelectedElements(true) < elePos)
                {
                    isMouseOverNewElement = true;
                }
            }

            if (isMouseOverNewElement)
            {
                mDraggedElementFinalIndex = mCurrDropElementIndex;
                //Get the target item
                DragDropData cur = mCurrentOrderTabCollection[mCurrDropElementIndex];
                if (cur != null)
                {
                    //Remove the current (target) tab item from current order collection
                    mCurrentOrderTabCollection.Remove(cur);
                    //dragged to right
                    if (mCurrDropElementIndex > currLastIdex)
                    {
                        //Insert the target tab item before the dragged element
                        mCurrentOrderTabCollection.Insert(currFirstIndex, cur);
                        //if the insert index is 0 then update its current start position as this is the position we want to begin with
                        if (currFirstIndex == 0)
                        {
                            cur.CurrentStartPosition = mFirstElementStartPoint;
                        }
                        else
                        {
                            //or else get the item before the inserted index
                            DragDropData prev = mCurrentOrderTabCollection[currFirstIndex - 1];
                            if (prev != null)
                            {
                                //the current start position = the item's start position + its width
                                dragDropData.CurrentStartPosition = prev.CurrentStartPosition + prev.tabItem.ActualWidth;
                            }
                        }
                        UpdateDraggedElementsData();
                    }
                    else//dragged to left
                    {
                        //Insert the target tab item before the dragged element
                        mCurrentOrderTabCollection.Insert(currLastIdex, cur);
                        //If dragging to left, we need to change the current start positions of the first and last selcted tab items
                        UpdateDraggedElementsData();

                        DragDropData prev = mCurrentOrderTabCollection[currLastIdex - 1];
                        if (prev != null)
                        {
                            dragDropData.CurrentStartPosition = prev.CurrentStartPosition
                               + prev.tabItem.ActualWidth;
                        }
                    }
                    //the render transform to be applied will be number of pixels a particular element is shifted from its original position.
                    //So subtract its original start position from current start position, and apply it as a render transform.
                    double renderTransformOfCurTab = dragDropData.CurrentStartPosition - dragDropData.OriginalStartPosition;

                    if (mRenderTransformedElements.ContainsKey(newTarget))
                    {
                        mRenderTransformedElements[newTarget] = renderTransformOfCurTab;
                    }
                    else
                    {
                        mRenderTransformedElements.Add(newTarget, renderTransformOfCurTab);
                    }
                }
            }

            setRenderTransform(mainDraggedElementOffset);
            ApplyRenderTransform();

        }

        /// <summary>
        /// Updates the start positions of selected and draggable tab items when rearranged in current collection
        /// </summary>
        private static void UpdateDraggedElementsData()
        {
            foreach (FrameworkElement element in mDraggedElements)
            {
                DragDropData dragDropData = mCurrentOrderTabCollectionMap[element];
                int dragDropDataIndex = mCurrentOrderTabCollection.IndexOf(dragDropData);
                if (dragDropDataIndex == 0)
                {
                    dragDropData.CurrentStartPosition = mFirstElementStartPoint;
                }
                else
                {
                    DragDropData prev = mCurrentOrderTabCollection[dragDropDataIndex - 1];
                    dragDropData.CurrentStartPosition = prev.CurrentStartPosition + prev.tabItem.ActualWidth;
                }
            }
        }

        /// <summary>
        /// Updates the given offset when it is out of the collection view space, e.g., left to the first selected item or right to the last selected item.
        /// </summary>
        /// <param name="mainDraggedElementOffset">the input offset calcualted based on the mouse move delta.</param>
        /// <returns>The calculated offset based on the space.</returns>
        private static double UpdateOffsetIfExceedsBoundary(double mainDraggedElementOffset)
        {
            DragDropData draggedElementData = mCurrentOrderTabCollectionMap[mDraggedElt];
            if (draggedElementData == null)
            {
                return mainDraggedElementOffset;
            }

            // This is the extra shift of the main tab after its current slot is taken into
            // account: where the pointer would put it minus where the block now puts it.
            double offsetBetweenElementOriginalPositionAndMouseMovement =
                draggedElementData.OriginalStartPosition + mainDraggedElementOffset - draggedElementData.CurrentStartPosition;

            if (mCurrentOrderTabCollection.Count == 0
                || mDraggedElements.Count == 0)
            {
                return mainDraggedElementOffset;
            }
            DragDropData firstTabData = mCurrentOrderTabCollection[0];
            if (firstTabData.tabItem == null)
            {
                return mainDraggedElementOffset;
            }
            TabItemData firstTabContent = firstTabData.tabItem.DataContext as TabItemData;
            if (firstTabContent == null)
            {
                return mainDraggedElementOffset;
            }
            //This accounts for NDF widget panel if there's an NDF drawing
            double firstTabPosition = firstTabContent.IsDraggable()
                ? firstTabData.CurrentStartPosition
                : firstTabData.CurrentStartPosition + firstTabData.tabItem.ActualWidth;
            DragDropData lastTabData = mCurrentOrderTabCollection[mCurrentOrderTabCollection.Count - 1];
            if (lastTabData == null
                || lastTabData.tabItem == null)
            {
                return mainDraggedElementOffset;
            }

            double lastTabPosition = lastTabData.CurrentStartPosition + lastTabData.tabItem.ActualWidth;
            //get the group of selected tab items which started the drag operation
            DragDropData firstDraggedItemData = mCurrentOrderTabCollectionMap[mDraggedElements[0]];
            DragDropData lastDraggedItemData = mCurrentOrderTabCollectionMap[mDraggedElements[mDraggedElements.Count - 1]];

            if (firstDraggedItemData == null
                || lastDraggedItemData == null)
            {
                return mainDraggedElementOffset;
            }

            //calculates the positions of the tab items until the last mouse move (i.e., minus offsetBetweenElementOriginalPositionAndMouseMovement)
            double firstTabPositionCurrentCalculated = firstDraggedItemData.CurrentStartPosition + offsetBetweenElementOriginalPositionAndMouseMovement
                - firstDraggedItemData.OriginalStartPosition;
            // If the block's first tab would move left of the limit, the returned offset puts that
            // tab exactly on the limit, and the rest of the block keeps its spacing.
            if (firstDraggedItemData.OriginalStartPosition + firstTabPositionCurrentCalculated < firstTabPosition)
            {
                //Drag right to the left array boundary, offset the mouse movement
                return firstTabPosition
                    - firstDraggedItemData.OriginalStartPosition
                    - firstDraggedItemData.CurrentStartPosition
                    + firstDraggedItemData.OriginalStartPosition - draggedElementData.OriginalStartPosition + draggedElementData.CurrentStartPosition;
            }

            //calculates the positions of the tab items until the last mouse move (i.e., minus offsetBetweenElementOriginalPositionAndMouseMovement)
            double lastTabPositionCurrentCalculated = lastDraggedItemData.CurrentStartPosition + offsetBetweenElementOriginalPositionAndMouseMovement
                - lastDraggedItemData.OriginalStartPosition;
            // In the same way, the block's last tab can reach the right edge of the last tab in
            // the strip but not go past it.
            if (lastDraggedItemData.OriginalStartPosition + lastDraggedItemData.tabItem.ActualWidth + lastTabPositionCurrentCalculated > lastTabPosition)
            {
                //Drag right to the right array boundary, offset the mouse movement
                return lastTabPosition
                    - lastDraggedItemData.OriginalStartPosition
                    - lastDraggedItemData.tabItem.ActualWidth
                    - lastDraggedItemData.CurrentStartPosition
                    + lastDraggedItemData.OriginalStartPosition - draggedElementData.OriginalStartPosition + draggedElementData.CurrentStartPosition;
            }

            //no change to the input
            return mainDraggedElementOffset;
        }

        private static void setRenderTransform(double mainDraggedElementOffset)
        {
            // The offset is clamped first, so every dragged tab gets the same shift and the block
            // never leaves the strip.
            mainDraggedElementOffset = UpdateOffsetIfExceedsBoundary(mainDraggedElementOffset);
            DragDropData draggedElementData = mCurrentOrderTabCollectionMap[mDraggedElt];
            if (draggedElementData == null)
            {
                return;
            }
            double offsetBetweenElementOriginalPositionAndMouseMovement =
                draggedElementData.OriginalStartPosition + mainDraggedElementOffset - draggedElementData.CurrentStartPosition;

            foreach (FrameworkElement element in mDraggedElements)
            {
                DragDropData dragDropData = mCurrentOrderTabCollectionMap[element];
                if (dragDropData != null)
                {
                    double renderTransformOfEachElement = 0.0;
                    renderTransformOfEachElement = dragDropData.CurrentStartPosition
                        + offsetBetweenElementOriginalPositionAndMouseMovement - dragDropData.OriginalStartPosition;
                    //if already exists, then we modify with new values else we add it
                    if (mRenderTransformedElements.ContainsKey(dragDropData.tabItem))
                    {
                        mRenderTransformedElements[dragDropData.tabItem] = renderTransformOfEachElement;
                    }
                    else
                    {
                        mRenderTransformedElements.Add(dragDropData.tabItem, renderTransformOfEachElement);
                    }
                }
            }
        }

        private static void ApplyRenderTransform()
        {
            // A new TranslateTransform is set on each entry every time, and the set of shifted
            // tabs is rebuilt from the dictionary on each mouse move.
            foreach (KeyValuePair<FrameworkElement, double> pair in mRenderTransformedElements)
            {
                TranslateTransform trans = new TranslateTransform();
                trans.X = pair.Value;
                pair.Key.RenderTransform = trans;
            }
        }

        private static double WidthOfSelectedElements(bool elementsBeforeMainDragElement)
        {
            double retWidth = 0.0;
            // If the main tab is not in the drag list its index is -1. With -1 the "before" branch
            // sums nothing and the "after" branch sums every dragged tab.
            if (mMainDraggedEltIdxInDragList >= mDraggedElements.Count)
            {
                return retWidth;
            }

            if (elementsBeforeMainDragElement)
            {
                for (int i = 0; i < mMainDraggedEltIdxInDragList; i++)
                {
                    retWidth += mDraggedElements[i].ActualWidth;
                }
            }
            else
            {
                for (int i = mMainDraggedEltIdxInDragList + 1; i < mDraggedElements.Count; i++)
                {
                    retWidth += mDraggedElements[i].ActualWidth;
                }
            }

            return retWidth;
        }

        private static void DropTab()
        {
            if (ParentTabControl == null || mDraggedElements == null)
            {
                return;
            }
            //Get the main tabs data - all tabs are the children of this data
            FileTabsData fileTabsData = ParentTabControl.DataContext as FileTabsData;
            if (fileTabsData == null)
            {
                return;
            }
            // The tab-data object can refuse the drop, and in that case the transforms stay as
            // they are until DragStarted resets them after DoDragDrop returns.
            if (!fileTabsData.IsDropAllowed(mDraggedElt, mDropTarget))
            {
                return;
            }

            List<TabItemData> draggedItemsData = new List<TabItemData>();
            foreach (FrameworkElement selectedItem in mDraggedElements)
            {
                TabItemData draggedData = selectedItem.DataContext as TabItemData;
                if (draggedData != null)
                {
                    draggedItemsData.Add(draggedData);
                }
            }

            // Insert the sorted collection of tab items and notify for the layout update
            fileTabsData.DropTab(draggedItemsData, mDraggedElementFinalIndex, true);

            // Update position of last dragged element in the collection, we will need it if there's consecutive drag-drop operations
            mDraggedElementIndex = mDraggedElementFinalIndex;

            ResetRenderTransform();
        }

        public static void ResetRenderTransform()
        {
            if (mDraggedElt != null)
            {
                mDraggedElt.RenderTransform = null;
            }

            foreach (KeyValuePair<FrameworkElement, double> pair in mRenderTransformedElements)
            {
                pair.Key.RenderTransform = null;
            }
        }

        private static IDragSourceAdvisor CurrentDragSourceAdvisor { get; set; }
        private static IDropTargetAdvisor CurrentDropTargetAdvisor { get; set; }

        private static SwitchItemsControl ParentTabControl
        {
            get
            {
                return ItemsControl.ItemsControlFromItemContainer(mDraggedElt) as SwitchItemsControl;
            }
        }

        #endregion //Property Change Handler Methods

        #region DropTarget

        private static void DropTarget_PreviewDragEnter(object sender, DragEventArgs e)
        {
            // This records the element under the pointer; DropTab passes it to IsDropAllowed.
            mDropTarget = sender as FrameworkElement;//this DropTarget_PreviewDragEnter is called once
            if (mDropTarget == mDraggedElt)
            {
                return;
            }
            if (ParentTabControl != null)
            {
                mCurrDropElementIndex =
                    ParentTabControl.ItemContainerGenerator.IndexFromContainer(mDropTarget);
            }

            e.Handled = true;
        }
        #endregion //DropTarget

        #region DragSource

        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var tabContent = sender as SwitchContentControl;
            if (tabContent != null)
            {
                mDraggedElt = tabContent;
            }
            else
            {
                return;
            }

            if (ParentTabControl == null)
            {
                return;
            }
            //Retrieve drag source advisor
            CurrentDragSourceAdvisor = DragDropManager.GetDragSourceAdvisor(tabContent);
            if (!CurrentDragSourceAdvisor.IsDraggable(tabContent))
            {
                return;
            }
            //Get the index of the dragged item in collection view
            mDraggedElementIndex =
                    ParentTabControl.ItemContainerGenerator.IndexFromContainer(mDraggedElt);
            // Before any move, the drop slot and the final slot both equal the start slot, so a
            // drop without movement keeps the order.
            mCurrDropElementIndex = mDraggedElementIndex;//same as mDraggedElementIndex at the beginning
            mDraggedElementFinalIndex = mDraggedElementIndex;//same as mDraggedElementIndex at the beginning

            //this is the mouse down location on the tabbed document view
            //The entire document view is the active space for dragging the doc tabs.
            mDraggedElementStartPoint = mDraggedElt.TranslatePoint(new Point(0, 0), ParentTabControl);
            //Get the translated point with respect to the document view
            mDragStartPoint = e.GetPosition(CurrentDragSourceAdvisor.GetTopContainer());
            //just assign
            mPrevMouseLocation = mDragStartPoint;
            mIsMouseDown = true;
            isDraggingOutFrm = false;
        }
        #endregion //DragSource

        private static void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // The default drag cursors are turned off, so only the cursor set by the system shows
            // during the drag.
            e.UseDefaultCursors = false;
            e.Handled = true;
        }

        private static void DragSource_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Once the drag has been cancelled to detach a tab, later queries are ignored so the
            // cancel is not issued twice.
            if (CurrentDragSourceAdvisor == null || !Autodesk.AutoCAD.Internal.Utils.IsAllowedToFloatDwgFrames() || isDraggingOutFrm)
            {
                return;
            }
            Point cursorPos = Autodesk.AutoCAD.Win32.GetCursorPosition();
            Rect ddBound = Autodesk.AutoCAD.ViewModel.DocumentSwitch.FloatingFrameDragDropManager.GetDragDropBound();
            if (ddBound.IsEmpty)
            {
                return;
            }
            // Only leaving the strip vertically detaches the tab; moving past its ends
            // horizontally keeps the in-strip reorder.
            if (cursorPos.Y < ddBound.TopLeft.Y || cursorPos.Y > ddBound.BottomRight.Y)
            {
                //Drag the docTab out of the drag drop area
                e.Action = DragAction.Cancel;
                e.Handled = true;
                isDraggingOutFrm = true;
            }
        }

        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Nothing starts until the pointer has moved past the system drag distance, so a plain
            // click only selects the tab.
            if (mIsMouseDown && IsDragGesture(e.GetPosition(CurrentDragSourceAdvisor.GetTopContainer())))
            {
                if (mDraggedElt ==  null || ParentTabControl == null)
                {
                    return;
                }
                // The index is read before the drag, because the window to detach is found from
                // the tab's position at that moment.
                var startIndex = ParentTabControl.ItemContainerGenerator.IndexFromContainer(mDraggedElt);
                // The dragged tab's own data: the parent may be a layout tab bar, whose items are not
                // drawings.
                var closedDwgItem = ParentTabControl.Items[startIndex] as WindowData;

                Rect ddBound = Autodesk.AutoCAD.ViewModel.DocumentSwitch.FloatingFrameDragDropManager.GetDragDropBound();
                // A drag is only started while the cursor is inside the drag-drop area, so
                // pressing the button and then leaving the strip does not start a reorder.
                if (!ddBound.IsEmpty && ddBound.Contains(Autodesk.AutoCAD.Win32.GetCursorPosition()))
                {
                    //Begin drag doc tab
                    DragStarted();
                }
                
                if (isDraggingOutFrm)
                {
                    if (closedDwgItem != null)
                        Autodesk.AutoCAD.Internal.Utils.DragOutDwgFrameWindow(((Window)closedDwgItem.DocWindow).Handle);
                    isDraggingOutFrm = false;
                }
            }
        }

        private static void DragSource_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            mIsMouseDown = false;
        }

        private static void DragStarted()
        {
            var parent = ParentTabControl?.DataContext as TabsData;
            if (parent == null)
            {
                return;
            }
            var windowData = mDraggedElt.DataContext as WindowData;
            if (windowData == null)
            {
                return;
            }

            parent.DragStarted();
            windowData.IsSelected = true;
            mRenderTransformedElements = new Dictionary<FrameworkElement, double>();
            Point elementStartPointWRTTab = mDraggedElt.TranslatePoint(new Point(0, 0), ParentTabControl);
            mTabStartPointOffset = elementStartPointWRTTab.X - mDragStartPoint.X;
            mTabEndPointOffset = elementStartPointWRTTab.X + mDraggedElt.ActualWidth - mDragStartPoint.X;
            // The mouse-down flag is cleared before DoDragDrop so that mouse moves during the drag
            // do not start a second drag.
            mIsMouseDown = false;
            Mouse.Capture(mDraggedElt);
            //Start the drag and drop operation for the doc tab
            try
            {
                var dragDropData = CurrentDragSourceAdvisor.GetDataObject(mDraggedElt);

                mCurrentOrderTabCollection = new List<DragDropData>();
                mCurrentOrderTabCollectionMap = new Dictionary<FrameworkElement, DragDropData>();
                mDraggedElements = new List<FrameworkElement>(); //selected and draggable items
                mDraggedElementsMap = new Dictionary<FrameworkElement, int>();

                int currentFirstDraggedElementIndex = -1;
                mMainDraggedElementIndex = -1;

                for (int i = 0; i < ParentTabControl.Items.Count; i++)
                {
                    FrameworkElement item = ParentTabControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                    if (item == null)
                    { continue; }
                    var tabItemData = item.DataContext as TabItemData;
                    if (tabItemData == null)
                    {
                        continue;
                    }
                    if (tabItemData.IsSelected && tabItemData.IsDraggable())
                    {
                        mDraggedElements.Add(item);
                        if (mDraggedElt == item)
                        {
                            mMainDraggedElementIndex = i;
                            currentFirstDraggedElementIndex = mMainDraggedElementIndex;
                        }

                        // The counter only runs once the main tab has been seen, so tabs before it
                        // keep -1 here until the loop below gives them their slots.
                        int dragIndex = -1;
                        if (mMainDraggedElementIndex != -1)
                        {
                            dragIndex = currentFirstDraggedElementIndex++;
                        }
                        mDraggedElementsMap.Add(item, dragIndex);
                    }
                    // Positions are measured from the tab strip's left edge before any transform
                    // is set, so OriginalStartPosition records where each tab is laid out.
                    Point current = item.TranslatePoint(new Point(0, 0), ParentTabControl);
                    if (i == 0)
                    {
                        mFirstElementStartPoint = current.X;
                    }

                    //All tab items, selected or not; form Drag_Drop data and store it. The data is the same if it's not selected or not draggable.
                    DragDropData data = new DragDropData();
                    data.tabItem = item;
                    data.OriginalStartPosition = current.X;
                    data.CurrentStartPosition = current.X;
                    mCurrentOrderTabCollection.Add(data);
                    mCurrentOrderTabCollectionMap.Add(item, data);//Tab item from ItemConainerGenerator is the key of dictionary data.
                }
                mMainDraggedEltIdxInDragList = mDraggedElements.IndexOf(mDraggedElt);

                // Selected tabs before the main tab get slots counting down from its index. For
                // example, with the main tab at index 5 and two selected tabs before it, they get
                // slots 4 and 3, so the block starts at slot 3.
                int curIndex = mMainDraggedElementIndex;
                for (int i = mMainDraggedEltIdxInDragList - 1; i >= 0; i--)
                {
                    //All of the selected tab items before the current tab item will be dragged to drop, too.
                    var selectedItem = mDraggedElements[i];
                    mDraggedElementsMap[selectedItem] = (curIndex -= 1);
                }

                //the selected elements are sorted into the true positions that they will be dragged to
                if (mDraggedElements.Count > 1)
                {
                    List<DragDropData> sortedDragDropDataCollection = new List<DragDropData>();
                    int index = 0;

                    for (int i = 0; i < mCurrentOrderTabCollection.Count; i++)
                    {
                        DragDropData data = mCurrentOrderTabCollection[i];
                        FrameworkElement item = data.tabItem;

                        // The block of selected tabs is inserted once, when the running slot index
                        // reaches the slot given to the first selected tab; each selected tab then
                        // advances the index by one.
                        if (index == mDraggedElementsMap[mDraggedElements[0]])
                        {
                            foreach (FrameworkElement selectedTabItem in mDraggedElements)
                            {
                                DragDropData selectedtTabData = mCurrentOrderTabCollectionMap[selectedTabItem];
                                AddToList(sortedDragDropDataCollection, selectedtTabData);

                                ++index;
                            }
                        }

                        // Selected tabs are skipped here because the block above has already added
                        // them, so no tab is listed twice.
                        if (!mDraggedElementsMap.ContainsKey(item))
                        {//add the patial tab items to the list
                            AddToList(sortedDragDropDataCollection, data);
                            ++index;
                        }
                    }
                    mCurrentOrderTabCollection = sortedDragDropDataCollection;//set the new list

                }
                //DoDragDrop will block this thread until the dragdrop is finished. Start the drag and drop operation with Move effect.
                //During the DoDragDrop operation, we can not get the updated properties of the controls.
                DragDropEffects finalDropEffect = DragDrop.DoDragDrop(mDraggedElt, dragDropData, DragDropEffects.Move);

                CurrentDragSourceAdvisor.FinishDrag(mDraggedElt, finalDropEffect);
                ResetRenderTransform();//Clear all RenderTransforms

                // The per-drag collections are cleared only after the drag ends, so the drag-over
                // handlers return early if no drag is in progress and mDraggedElements is null.
                mCurrentOrderTabCollection = null;
                mCurrentOrderTabCollectionMap = null;
                mRenderTransformedElements = null;
                mDraggedElements = null;
                mDraggedElementsMap = null;
            }
            catch (Exception)
            {
                //An exception is thrown on use of the property ActualWidth when design time and drag starts
            }
            // This runs whether or not an exception occurred, so the mouse capture and the
            // selection flag are always released.
            Mouse.Capture(null);
            windowData.IsSelected = false;
            mDraggedElt = null;
            return;
        }
        private static void AddToList(List<DragDropData> collection, DragDropData data)

        {

            // Each tab starts where the previous one in the list ends. For example, a previous tab
            // at 120 with width 80 puts this one at 200; the first tab in the list starts at
            // mFirstElementStartPoint.
            if (collection.Count > 0)
            {
                DragDropData layoutData = collection[collection.Count - 1];
                data.CurrentStartPosition = layoutData.CurrentStartPosition
                    + layoutData.tabItem.ActualWidth;
            }
            else
            {
                data.CurrentStartPosition = mFirstElementStartPoint;
            }

            // Only tabs that actually move get an entry; later passes overwrite these values
            // rather than adding new ones, so a tab is never added twice.
            if (data.CurrentStartPosition != data.OriginalStartPosition)
            {
                mRenderTransformedElements.Add(data.tabItem,
                   data.CurrentStartPosition - data.OriginalStartPosition);
            }
            collection.Add(data);
        }

        private static bool IsDragGesture(Point point)
        {
            bool hGestureOccured = (Math.Abs(point.X - mDragStartPoint.X)
                > SystemParameters.MinimumHorizontalDragDistance);
            bool vGestureOccured = (Math.Abs(point.Y - mDragStartPoint.Y)
                > SystemParameters.MinimumVerticalDragDistance);

            return (hGestureOccured || vGestureOccured);
        }
    }

    /// <summary>
    /// Holds the laid-out X of one tab and its X in the current drag order, both measured from the
    /// tab strip's left edge; the difference between them is the tab's transform.
    /// </summary>
    internal class DragDropData
    {
        public FrameworkElement tabItem { get; set; }

        public double OriginalStartPosition { get; set; }

        public double CurrentStartPosition { get; set; }
    }
}
