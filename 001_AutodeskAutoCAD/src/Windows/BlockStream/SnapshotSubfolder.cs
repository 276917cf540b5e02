namespace Autodesk.AutoCAD.Windows.BlockStream
{
    /// <summary>
    /// Defines a Snapshot Subfolder.
    /// </summary>
    internal abstract class SnapshotSubfolder
    {
        #region Methods
        /// <summary>
        /// Does snapshot sub-folders exist ?
        /// </summary>
        /// <returns>True when sub-folders exist</returns>
        public abstract bool SubFoldersExist();

        /// <summary>
        /// Create snapshot sub-folders.
        /// </summary>
        /// <returns>True when sub-folders have been created</returns>
        public abstract bool CreateSubFolders();

        /// <summary>
        /// Update the Snapshot Sub Folders.
        /// </summary>
        public abstract void UpdateSubFolders(string SnapshotPath);
        #endregion
    }
}
