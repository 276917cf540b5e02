using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Internal
{
    /// <summary>
    /// While Alt is suspended, the host gets no Alt key messages, so a popup of this assembly
    /// keeps the keyboard instead of the host's menu bar.
    /// </summary>
    public static class AppMenuUtil
    {
        const int WM_SYSKEYDOWN = 0x104;
        const int WM_SYSKEYUP = 0x105;
        const int VK_MENU = 0x12;

        static bool mSuspended;

        public static void SuspendAlt(bool suspend)
        {
            if (suspend == mSuspended)
                return;
            mSuspended = suspend;
            if (suspend)
                ApplicationServices.Core.Application.PreTranslateMessage += SwallowAlt;
            else
                ApplicationServices.Core.Application.PreTranslateMessage -= SwallowAlt;
        }

        static void SwallowAlt(object sender, PreTranslateMessageEventArgs e)
        {
            if ((e.Message.message == WM_SYSKEYDOWN || e.Message.message == WM_SYSKEYUP) && (int)e.Message.wParam == VK_MENU)
                e.Handled = true;
        }
    }
}
