/*
 * Scrolls a ListBox by itself while the mouse rests near either end of its scrolling axis, which
 * is horizontal by default and vertical when ListBoxOrientation says so. Each mouse move maps the
 * pointer to a direction. Entering an edge zone starts a linear animation of the ScrollOffset
 * dependency property toward the matching end, and OnPropertyChanged copies each animated value
 * into the inner ScrollViewer. Leaving the zone or the control stops the animation. ScrollChanged
 * events keep the CanScroll flags current and stop a horizontal scroll once its end is reached,
 * while the AutoCAD system variable FILETABTHUMBHOVER is held at 0 during a scroll if it was 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.Windows
{
    internal class AutoScrollListBox : ListBox
    {
        #region Members

        /// <summary>
        /// NoScroll means the pointer is outside both edge zones; Left and Right occur only in
        /// horizontal orientation, Up and Down only in vertical.
        /// </summary>
        enum ScrollDirection
        {
            NoScroll = 0,
            Left = 1,
            Right = 2,
            Up = 3,
            Down = 4
        }

        /// <summary>
        /// True from StartScroll until EndScroll; OnPropertyChanged moves the ScrollViewer only
        /// while it is set, and StartScroll ignores new requests while it is set.
        /// </summary>
        private bool mIsScrolling = false;
        /// <summary>
        /// Only horizontal scrolls are tracked here, so that UpdateScrollStatus can end one when
        /// its edge is reached; vertical scrolls have no such flag.
        /// </summary>
        private bool mIsScrollingLeft = false;
        private bool mIsScrollingRight = false;
        /// <summary>
        /// Set only when StartScroll found FILETABTHUMBHOVER at 1 and changed it to 0, so EndScroll
        /// restores the variable just in that case.
        /// </summary>
        private bool mIsFILETABTHUMBHOVERChanged = false;

        /// <summary>
        /// Defaults to Horizontal, which selects the X axis, ActualWidth and mHorizontalSpeed
        /// throughout the class.
        /// </summary>
        public static readonly DependencyProperty ListBoxOrientationProperty =
            DependencyProperty.Register("ListBoxOrientation", typeof(Orientation), typeof(AutoScrollListBox), new PropertyMetadata(Orientation.Horizontal));

        public Orientation ListBoxOrientation
        {
            get { return (Orientation)GetValue(ListBoxOrientationProperty); }
            set { SetValue(ListBoxOrientationProperty, value); }
        }

        private bool IsHorizontalScrolling
        {
            get
            {
                return ListBoxOrientation == Orientation.Horizontal;
            }
        }

        /// <summary>
        /// Animation target: a ScrollViewer's offsets are read-only and cannot be animated
        /// directly, so StartScroll animates this value and OnPropertyChanged forwards it to the
        /// viewer.
        /// </summary>
        public static readonly DependencyProperty ScrollOffsetProperty = DependencyProperty.RegisterAttached("ScrollOffset", typeof(double), typeof(AutoScrollListBox));

        /// <summary>
        /// Scroll speeds in offset units per second; CalculateScrollTotalTime turns them into
        /// milliseconds per unit.
        /// </summary>
        private int mHorizontalSpeed = 256;
        private int mVerticalSpeed = 128;

        #endregion

        #region Constructor

        public AutoScrollListBox() : base()
        {
            // The inner ScrollViewer exists only once the template is built, so hooking
            // ScrollChanged waits for Loaded.
            Loaded += AutoScrollListBox_Loaded;
        }

        #endregion

        #region Properties Getter/Setter

        public double ScrollOffset
        {
            get { return (double)GetValue(ScrollOffsetProperty); }
            set { SetValue(ScrollOffsetProperty, value); }
        }

        /// <summary>
        /// Written by UpdateScrollStatus; only the pair for the current orientation is ever
        /// written, and the other pair keeps its false default.
        /// </summary>
        public static readonly DependencyProperty CanScrollLeftProperty = DependencyProperty.RegisterAttached("CanScrollLeft", typeof(bool), typeof(AutoScrollListBox),
                                                                                                             new PropertyMetadata(false));
        public static readonly DependencyProperty CanScrollRightProperty = DependencyProperty.RegisterAttached("CanScrollRight", typeof(bool), typeof(AutoScrollListBox),
                                                                                                              new PropertyMetadata(false));
        public static readonly DependencyProperty CanScrollUpProperty = DependencyProperty.RegisterAttached("CanScrollUp", typeof(bool), typeof(AutoScrollListBox),
                                                                                                            new PropertyMetadata(false));
        public static readonly DependencyProperty CanScrollDownProperty = DependencyProperty.RegisterAttached("CanScrollDown", typeof(bool), typeof(AutoScrollListBox),
                                                                                                              new PropertyMetadata(false));

        public bool CanScrollLeft
        {
            get { return (bool)GetValue(CanScrollLeftProperty); }
            set { SetValue(CanScrollLeftProperty, value); }
        }

        public bool CanScrollRight
        {
            get { return (bool)GetValue(CanScrollRightProperty); }
            set { SetValue(CanScrollRightProperty, value); }
        }

        public bool CanScrollUp
        {
            get { return (bool)GetValue(CanScrollUpProperty); }
            set { SetValue(CanScrollUpProperty, value); }
        }

        public bool CanScrollDown
        {
            get { return (bool)GetValue(CanScrollDownProperty); }
            set { SetValue(CanScrollDownProperty, value); }
        }

        #endregion

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Raised on every animation tick; the mIsScrolling guard also keeps the fallback value
            // produced when EndScroll removes the animation from moving the viewer.
            if (e.Property == ScrollOffsetProperty)
            {
                if (mIsScrolling)
                {
                    ScrollViewer viewer = this.FindVisualChild<ScrollViewer>(null);
                    if (viewer != null)
                    {
                        if (IsHorizontalScrolling)
                            viewer.ScrollToHorizontalOffset((double)e.NewValue);
                        else
                            viewer.ScrollToVerticalOffset((double)e.NewValue);
                    }
                }
            }
        }

        /// <summary>
        /// Re-evaluated on every move: a pointer inside an edge zone starts scrolling, which does
        /// nothing if a scroll is already running, and a pointer anywhere else stops it.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            ScrollDirection dir = CalculateScrollDirection(e.GetPosition(this));
            if (dir == ScrollDirection.NoScroll)
                EndScroll();
            else
                StartScroll(dir);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            EndScroll();
        }

        #region Methods

        // Get the outer region of the ListBox that will trigger scrolling
        private ScrollDirection CalculateScrollDirection(Point pointRelatedToListBox)
        {
            // Zones are measured inward from each edge. Example: horizontal, zone 60, ActualWidth
            // 600; X below 60 gives Left, X above 540 gives Right, and anything between gives
            // NoScroll.
            double itemCaptureRegionWidth = CalculateTriggerRegionSize();

            if (IsHorizontalScrolling)
            {
                if (pointRelatedToListBox.X < itemCaptureRegionWidth)
                    return ScrollDirection.Left;
                else if (pointRelatedToListBox.X > this.ActualWidth - itemCaptureRegionWidth)
                    return ScrollDirection.Right;
            }
            else
            {
                if (pointRelatedToListBox.Y < itemCaptureRegionWidth)
                    return ScrollDirection.Up;
                else if (pointRelatedToListBox.Y > this.ActualHeight - itemCaptureRegionWidth)
                    return ScrollDirection.Down;
            }

            return ScrollDirection.NoScroll;
        }

        /// <summary>
        /// Zone size is half the first item's width when horizontal, or the first item's full
        /// height when vertical. It is 50 when no container exists for index 0, for example with no
        /// items or none generated yet.
        /// </summary>
        private double CalculateTriggerRegionSize()
        {
            double itemCaptureRegionWidth = 50;

            if (ItemContainerGenerator != null)
            {
                ListBoxItem firstItem = (ListBoxItem)ItemContainerGenerator.ContainerFromIndex(0);

                if (firstItem != null)
                {
                    if (IsHorizontalScrolling)
                        itemCaptureRegionWidth = (double)firstItem.ActualWidth / 2.0;
                    else
                        itemCaptureRegionWidth = firstItem.ActualHeight;
                }
            }

            return itemCaptureRegionWidth;
        }

        /// <summary>
        /// Returns the duration in milliseconds for a constant-speed scroll from the current offset
        /// to the chosen end. duration is milliseconds per offset unit: horizontally 1000/256 =
        /// 3.90625, so a left scroll from offset 512 takes 512 × 3.90625 = 2000 ms. Speed depends
        /// only on orientation. The result is 0 when the offset already sits at the target end, and
        /// StartScroll then does nothing.
        /// </summary>
        private double CalculateScrollTotalTime(ScrollViewer scrollViewer, ScrollDirection direction)
        {
            int speed = IsHorizontalScrolling ? mHorizontalSpeed : mVerticalSpeed;

            double duration = 1000.0 / speed;
            switch (direction)
            {
                case ScrollDirection.Left:
                    return (scrollViewer.HorizontalOffset) * duration;

                case ScrollDirection.Right:
                    {
                        if (scrollViewer.HorizontalOffset < scrollViewer.ScrollableWidth)
                            return (scrollViewer.ScrollableWidth - scrollViewer.HorizontalOffset) * duration;
                    }
                    break;

                case ScrollDirection.Down:
                    {
                        if (scrollViewer.VerticalOffset < scrollViewer.ScrollableHeight)
                            return (scrollViewer.ScrollableHeight - scrollViewer.VerticalOffset) * duration;
                    }
                    break;

                case ScrollDirection.Up:
                    return (scrollViewer.VerticalOffset) * duration;

                default:
                    return 0;
            }

            return 0;
        }

        private void StartScroll(ScrollDirection direction)
        {
            // Only one animation runs at a time; a new direction takes effect only after EndScroll
            // has run.
            if (mIsScrolling)
                return;

            ScrollViewer viewer = this.FindVisualChild<ScrollViewer>(null);
            if (viewer == null)
                return;

            double totalTime = CalculateScrollTotalTime(viewer, direction);
            if (totalTime <= 0)
                return;

            // Left and Up scroll to offset 0, Right and Down to the far end.
            double toOffset = 0;
            if (direction == ScrollDirection.Right)
                toOffset = viewer.ScrollableWidth;
            if (direction == ScrollDirection.Down)
                toOffset = viewer.ScrollableHeight;

            // The variable is cast as a boxed short. Only the value 1 is changed and recorded, so
            // EndScroll restores only what this method turned off.
            if ((short)Application.GetSystemVariable("FILETABTHUMBHOVER") == 1)
            {
                mIsFILETABTHUMBHOVERChanged = true;
                Application.SetSystemVariable("FILETABTHUMBHOVER", 0);
            }

            DoubleAnimationBase animation = null;
            if (IsHorizontalScrolling)
                animation = new DoubleAnimation(viewer.HorizontalOffset, toOffset, TimeSpan.FromMilliseconds(totalTime));
            else
                animation = new DoubleAnimation(viewer.VerticalOffset, toOffset, TimeSpan.FromMilliseconds(totalTime));

            // Set before BeginAnimation so that the first animated ScrollOffset value already
            // reaches the ScrollViewer through OnPropertyChanged.
            mIsScrolling = true;
            if (direction == ScrollDirection.Right)
                mIsScrollingRight = true;
            else if (direction == ScrollDirection.Left)
                mIsScrollingLeft = true;

            if (animation != null)
                BeginAnimation(ScrollOffsetProperty, animation);
        }

        private void EndScroll()
        {
            if (!mIsScrolling)
                return;

            // Restored before the viewer lookup, so the variable returns to 1 even when no
            // ScrollViewer is found.
            if (mIsFILETABTHUMBHOVERChanged)
            {
                Application.SetSystemVariable("FILETABTHUMBHOVER", 1);
                mIsFILETABTHUMBHOVERChanged = false;
            }

            ScrollViewer viewer = this.FindVisualChild<ScrollViewer>(null);
            if (viewer == null)
                return;

            // The flags are cleared before the animation is removed. Removing it makes
            // ScrollOffset fall back to its base value, and because mIsScrolling is then false,
            // OnPropertyChanged ignores that change instead of jumping the viewer.
            mIsScrolling = false;
            mIsScrollingLeft = false;
            mIsScrollingRight = false;
            BeginAnimation(ScrollOffsetProperty, null);
        }

        /// <summary>
        /// Runs on load and after every scroll change, including each animation step.
        /// </summary>
        private void UpdateScrollStatus()
        {
            ScrollViewer viewer = this.FindVisualChild<ScrollViewer>(null);
            if (viewer == null || this.IsVisible == false)
                return;

            if (IsHorizontalScrolling)
            {
                // Left is possible above offset 0 and Right below ScrollableWidth; Up and Down use
                // the vertical equivalents.
                CanScrollLeft = viewer.HorizontalOffset > 0 && (this.IsVisible == true);
                CanScrollRight = viewer.HorizontalOffset < viewer.ScrollableWidth && (this.IsVisible == true);
            }
            else
            {
                CanScrollUp = viewer.VerticalOffset > 0 && (this.IsVisible == true);
                CanScrollDown = viewer.VerticalOffset < viewer.ScrollableHeight && (this.IsVisible == true);
            }

            // Stops a horizontal auto-scroll once the offset reaches the end it was heading for.
            if (mIsScrollingLeft && !CanScrollLeft)
                EndScroll();

            if (mIsScrollingRight && !CanScrollRight)
                EndScroll();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Subscribes to the inner ScrollViewer and sets the initial CanScroll flags.
        /// </summary>
        private void AutoScrollListBox_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer viewer = this.FindVisualChild<ScrollViewer>(null);
            if (viewer != null)
                viewer.ScrollChanged += AutoScrollListBox_ScrollChanged;

            UpdateScrollStatus();
        }

        private void AutoScrollListBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateScrollStatus();
        }
        #endregion
    }
}
