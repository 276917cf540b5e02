namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// The extended vertical content searcher . add any desired vertical content to the drop down list.
    /// </summary>
    public static class VerticalContentSearcherRegister
    {
        /// <summary>
        /// Registers a vertical content searcher.
        /// </summary>
        /// <param name="searcher">The searcher.</param>
        public static void RegisterVerticalContentSearcher(ICmdLineSearcher searcher)
        {
            // The service is updated first, so a duplicate key makes the dictionary throw before
            // any second settings item is created.
            VerticalContentSearcherService.Instance.AddVerticalSearcher(searcher);
            CommandLineSettings.ContentItem.AddExtendedItem(searcher.GetSearcherKey(), searcher.GetSearcherName());
        }

        /// <summary>
        /// Unregisters a vertical content searcher.
        /// </summary>
        /// <param name="searcher">The search.</param>
        public static void UnRegisterVerticalContentSearcher(ICmdLineSearcher searcher)
        {
            // Removal runs in the reverse order of registration; the service ignores a key it does
            // not hold.
            CommandLineSettings.ContentItem.RemoveExtendedItem(searcher.GetSearcherKey());
            VerticalContentSearcherService.Instance.RemoveVerticalSearcher(searcher);
        }
    }
}
