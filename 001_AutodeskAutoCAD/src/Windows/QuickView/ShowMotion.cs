using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.Windows.QuickView
{
    /// <summary>
    /// NAVSMOTION: the ShowMotion categories of the drawing, and below the one the pointer rests
    /// on its shots.
    /// </summary>
    internal class ShowMotionManager : QuickViewManager
    {
        static ShowMotionManager mInstance;

        public static ShowMotionManager GetInstance() => mInstance ??= new ShowMotionManager();

        /// <summary>
        /// The open view, while there is one.
        /// </summary>
        public QuickViewControl SMControl { get; private set; }

        protected override string Title => "ShowMotion";

        protected override QuickViewControl CreateControl()
        {
            SMControl = new ShowMotionViewsControl(new ShowMotionDataManager(this).GetListBoxData, MouseWheelItems);
            return SMControl;
        }
    }

    /// <summary>
    /// The ShowMotion view: the category under the pointer is the active one whose shots the
    /// second row shows.
    /// </summary>
    internal class ShowMotionViewsControl : QuickViewControl
    {
        public ShowMotionViewsControl(GetListBoxData getListBoxData, int nMouseWheel)
            : base(getListBoxData, nMouseWheel)
        {
            CustomiseUI();
        }

        public string ActiveCategoryName { get; set; }

        /// <summary>
        /// The position of the active shot in its category.
        /// </summary>
        public int NodeIndexArray { get; set; }

        /// <summary>
        /// The mark drawn over the shot that plays (a blank placeholder).
        /// </summary>
        public System.Drawing.Image GetPlayMaskImage()
        {
            return new System.Drawing.Bitmap(1, 1);
        }

        protected override void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            ListBoxItem item = GetListBoxItemFromImageBorder(sender);
            int level = -1, index = -1;
            if (FindLevelIndex(item, ref level, ref index) && level == 0 && item.DataContext is QuickViewData data)
                ActiveCategoryName = data.ImageName;
            base.ListBoxItem_MouseEnter(sender, e);
        }

        protected override UIElement GetControlPanel()
        {
            return null;
        }

        protected override void SetToolTipPinButton(bool bIsPinned)
        {
        }
    }
}
