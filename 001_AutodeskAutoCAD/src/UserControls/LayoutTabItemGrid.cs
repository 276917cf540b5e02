using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Autodesk.AutoCAD.UserControls
{
    /// <summary>
    /// Defines a Grid that is designed to be hosted within a tab item.
    /// </summary>
    internal class LayoutTabItemGrid : Grid
    {
        #region \/\/\/\/ Fields \/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/
        private Popup mStoryTarget;
        private Storyboard mStoryboard;
        #endregion

        #region \/\/\/\/ Properties \/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/
        /// <summary>
        /// Defines whether the parent layout tab can allow showing the layout
        /// preview.
        /// </summary>
        public bool CanShowLayoutPreview
        {
            get => (bool)GetValue(CanShowLayoutPreviewProperty);
            // This setter runs only for direct CLR assignments; bindings go through
            // OnPropertyChanged instead.
            set
            {
                SetValue(CanShowLayoutPreviewProperty, value);
                if (value == false)
                {
                    if (mStoryTarget != null)
                    {
                        // Stopping the storyboard removes its held IsOpen value; collapsing the
                        // popup and hiding the tooltip then hides the preview straight away.
                        var tooltip = ToolTip as ToolTip;
                        mStoryboard.Stop(mStoryTarget);
                        mStoryTarget.Visibility = Visibility.Collapsed;
                        if (tooltip != null)
                            tooltip.Visibility = Visibility.Hidden;
                    }
                }
            }
        }
        #endregion

        #region \/\/\/\/ Dependency properties \/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/
        /// <summary>
        /// Identifies the CanShowLayoutPreview dependency property.
        /// </summary>
        public static readonly DependencyProperty CanShowLayoutPreviewProperty =
            DependencyProperty.Register("CanShowLayoutPreview",
            typeof(bool),
            typeof(LayoutTabItemGrid),
            new PropertyMetadata(false));
        #endregion

        #region \/\/\/\/ Event handlers \/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/
        /// <summary>
        /// Called when a dependency property is changed.
        /// </summary>
        /// <param name="e">DependencyPropertyChangedEventArgs that contains the old
        ///     and new values for this property</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property.Name == "CanShowLayoutPreview")
            {
                // The popup comes from the template, which may not exist yet, so the lookup is
                // retried on every change until it succeeds.
                InitializeStoryboard();
                if ((bool)e.NewValue == true)
                {
                    if (mStoryTarget != null)
                    {
                        var target = mStoryTarget;
                        var tooltip = ToolTip as ToolTip;
                        if (tooltip != null)
                            tooltip.Visibility = Visibility.Visible;
                        // SnapshotAndReplace restarts the delay from the popup's current state,
                        // and true makes the storyboard controllable so Stop can end it later.
                        mStoryboard.Begin(target, HandoffBehavior.SnapshotAndReplace, true);
                    }
                }
                else if (mStoryTarget != null)
                {
                    // Before the popup has been found there is no storyboard to stop.
                    mStoryboard.Stop(mStoryTarget);
                }
            }
        }
        #endregion

        #region \/\/\/\/ Run time animations \/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/\/
        /// <summary>
        /// Creates the storyboard and the preview popup animation if needed.
        /// </summary>
        private void InitializeStoryboard()
        {
            // Create the storyboarad if needed
            if (mStoryboard == null)
            {
                mStoryboard = new Storyboard();
                // HoldEnd keeps IsOpen true after the delay ends, until the storyboard is stopped.
                mStoryboard.FillBehavior = FillBehavior.HoldEnd;
            }

            // if there is no target available let's try to find it inside the template
            if (mStoryTarget == null)
            {
                var popup = Util.FindChildByName(this, "ModelLayoutPreviewPopup") as Popup;
                mStoryTarget = popup;
                if (mStoryTarget != null)
                {
                    var DBAnimation = new BooleanAnimationUsingKeyFrames();
                    var schedule = new DiscreteBooleanKeyFrame();
                    // One discrete key frame sets IsOpen to true 0.3 seconds after Begin, giving a
                    // hover delay before the preview appears.
                    schedule.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3));
                    schedule.Value = true;
                    DBAnimation.KeyFrames.Add(schedule);

                    DBAnimation.FillBehavior = FillBehavior.HoldEnd;
                    // The animation targets the popup by name, so the popup must carry the name it
                    // was found by within the name scope of the target passed to Begin.
                    Storyboard.SetTargetName(DBAnimation, popup.Name);
                    Storyboard.SetTargetProperty(DBAnimation, new PropertyPath(Popup.IsOpenProperty));

                    mStoryboard.Children.Add(DBAnimation);
                }
            }
        }
        #endregion
    }
}
