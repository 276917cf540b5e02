/*
 * Keeps one transient window for each of the two TransientType values handled here, AutoNumbering
 * and AutoStack, in static fields. Every call to show, hide, load, capture an image or set menu
 * state is routed to the matching window. Reading a window property creates the window on first
 * use, so any call except DestroyTextIPEControl creates a window that is missing. Destroying
 * assigns null through the setter, which calls Destroy on the old window, and the next access
 * creates a fresh one. Any other TransientType value is ignored, or gives null in the case of
 * image capture.
 */
using Autodesk.AutoCAD.ApplicationServices;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Autodesk.AutoCAD.ViewModel.TextIPEControl
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public static class TextIPEControlUtils
    {
        #region private methods
        /// <summary>
        /// Backing field for IPEAutoNumberingWindow.
        /// </summary>
        private static TextIPECtrlWindow mTextIPECtrlWindow = null;
        private static TextIPECtrlWindow mTextIPEAutoStackWindow = null;
        private static TextIPECtrlWindow IPEAutoNumberingWindow
        {
            get { if (mTextIPECtrlWindow == null) mTextIPECtrlWindow = new TextIPECtrlWindow(TransientType.AutoNumbering); return mTextIPECtrlWindow; }
            // Assigning the same instance does nothing. Assigning anything else destroys the
            // current window first.
            set { if (mTextIPECtrlWindow != value) { if (mTextIPECtrlWindow != null) mTextIPECtrlWindow.Destroy(); mTextIPECtrlWindow = value; } }
        }

        private static TextIPECtrlWindow IPEAutoStackWindow
        {
            get { if (mTextIPEAutoStackWindow == null) mTextIPEAutoStackWindow = new TextIPECtrlWindow(TransientType.AutoStack); return mTextIPEAutoStackWindow; }
            // Same rule as the numbering window: the old stack window is destroyed before it is
            // replaced.
            set { if (mTextIPEAutoStackWindow != value) { if (mTextIPEAutoStackWindow != null) mTextIPEAutoStackWindow.Destroy(); mTextIPEAutoStackWindow = value; } }
        }
        #endregion

        #region public methods
        public static void DestroyTextIPEControl(TransientType type)
        {
            switch (type)
            {
                case TransientType.AutoNumbering: IPEAutoNumberingWindow = null; break;
                case TransientType.AutoStack: IPEAutoStackWindow = null; break;
                default: break;
            }
        }

        /// <summary>
        /// Show TextIPE control in transient window
        /// </summary>
        public static void ShowTextIPEControl(Point position, TransientType type)
        {
            switch (type)
            {
                case TransientType.AutoNumbering:
                    // Left and Top are set before Show, so the window appears at the given point.
                    IPEAutoNumberingWindow.Left = position.X;
                    IPEAutoNumberingWindow.Top = position.Y;
                    IPEAutoNumberingWindow.Show();
                    break;
                case TransientType.AutoStack:
                    IPEAutoStackWindow.Left = position.X;
                    IPEAutoStackWindow.Top = position.Y;
                    IPEAutoStackWindow.Show();
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Hide TextIPE control.
        /// </summary>
        public static void HideTextIPEControl(TransientType type)
        {
            switch (type)
            {
                case TransientType.AutoNumbering:
                    IPEAutoNumberingWindow.Hide();
                    break;
                case TransientType.AutoStack:
                    IPEAutoStackWindow.Hide();
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Load for UI refresh.
        /// </summary>
        public static void Load(TransientType type)
        {
            switch (type)
            {
                case TransientType.AutoNumbering:
                    IPEAutoNumberingWindow.Load();
                    break;
                case TransientType.AutoStack:
                    IPEAutoStackWindow.Load();
                    break;
                default: break;
            }
        }

        public static BitmapSource GetTextIPEControlImage(TransientType type)
        {
            switch (type)
            {
                case TransientType.AutoNumbering:
                    return IPEAutoNumberingWindow.GetWindowImage();
                case TransientType.AutoStack:
                    return IPEAutoStackWindow.GetWindowImage();
                default: break;
            }
            // Reached only for types other than AutoNumbering and AutoStack.
            return null;
        }

        /// <summary>
        /// Redo/Undo menuItems.
        /// </summary>
        public static bool setAutoNumberingMenuStatus(bool isRedo)
        {
            // Creates the numbering window if it does not exist yet. The method returns false when
            // the window's content is not a TextIPENumberingCtrl.
            if (IPEAutoNumberingWindow.Content is TextIPENumberingCtrl ctrl)
            {
                ctrl.setMenuItemStatus(isRedo);
                return true;
            }
            return false;
        }

        public static bool setAutoStackFractionStyle(int iFractionStyle)
        {
            if (IPEAutoStackWindow.Content is TextIPEStackCtrl ctrl)
            {
                // The integer is cast straight to FractionStyle, so callers pass that enum's
                // numeric values.
                ctrl.MutexFractionStatus = (TextIPEStackCtrl.FractionStyle)iFractionStyle;
                return true;
            }
            return false;
        }
        #endregion
    }
}
