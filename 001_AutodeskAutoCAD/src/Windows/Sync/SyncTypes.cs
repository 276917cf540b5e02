namespace Autodesk.AutoCAD.Windows.Sync
{
    /// <summary>
    /// How an upload session ended, as the upload status service reports it.
    /// </summary>
    internal enum UploadSessionStatus
    {
        WIPSESSION_STATUS_SUCCESS = 6,
        WIPSESSION_STATUS_ERROR_DB = 7,
        WIPSESSION_STATUS_ERROR_ZIP = 8,
    }
}
