namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Raised by DownloadMgrDlg when its Cancel button is pressed; sender is the dialog.
    /// </summary>
    internal delegate void DownloadCancelledEventHandler(object sender);
}
