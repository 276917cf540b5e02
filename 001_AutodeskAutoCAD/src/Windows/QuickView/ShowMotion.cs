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

        protected override string Title => ResxResource.GetString("QV_Title_ShowMotion");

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
        /// The mark drawn over the shot that plays: a copy of the resource image, which needs no
        /// stream once the resource's is closed.
        /// </summary>
        public System.Drawing.Image GetPlayMaskImage()
        {
            using (System.IO.Stream stream = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/AcWindows;component/Resources/Images/sm_play_mask.tif")).Stream)
            using (var image = new System.Drawing.Bitmap(stream))
                return new System.Drawing.Bitmap(image);
        }

        /// <summary>
        /// Play plays the category or the shot; go moves to it.
        /// </summary>
        protected override void OnImageButton(QuickViewData data, int level, bool left)
        {
            string shot = level == 0 ? null : data.ImageName;
            if (left)
                Autodesk.AutoCAD.Internal.SMManager.Play(ActiveCategoryName, shot);
            else
                Autodesk.AutoCAD.Internal.SMManager.GoTo(ActiveCategoryName, shot);
        }

        protected override void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            ListBoxItem item = GetListBoxItemFromImageBorder(sender);
            int level = -1, index = -1;
            if (FindLevelIndex(item, ref level, ref index) && level == 0 && item.DataContext is QuickViewData data)
                ActiveCategoryName = data.ImageName;
            base.ListBoxItem_MouseEnter(sender, e);
        }

        /// <summary>
        /// The pin and close buttons of the shared control panel.
        /// </summary>
        protected override UIElement GetControlPanel()
        {
            var resDict = (ResourceDictionary)System.Windows.Application.LoadComponent(new Uri("/AcWindows;component/QuickView/ControlPanelDictionary.xaml", UriKind.Relative));
            var border = (Border)resDict["QVControlPanel"];
            var stackPanel = (StackPanel)border.Child;
            mQVPinButton = Util.AddButton(resDict, "QVPinButton", (sender, e) => UpdatePinState(!mIsPinned), stackPanel);
            SetToolTipPinButton(false);
            Button close = Util.AddButton(resDict, "QVCloseButton", (sender, e) => Util.RunCommand(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument, "_NAVSMOTIONCLOSE", "", true), stackPanel);
            close.ToolTip = ResxResource.GetString("TT_SM_CP_CLOSE");
            return border;
        }

        protected override void SetToolTipPinButton(bool bIsPinned)
        {
            mQVPinButton.ToolTip = ResxResource.GetString(bIsPinned ? "TT_SM_CP_UNPIN" : "TT_SM_CP_PIN");
        }
    }
}
