/*
 * Ensures ConfigSnapshotRecentBlock.Instance gets read once AcBlock.crx is available, delaying
 * that read to the next Application.Idle event. InitLoader covers both cases: the module is
 * already loaded, or it loads later and raises ModuleLoaded. Either path only queues the Idle
 * handler, which reads the instance and then unsubscribes itself. UninitLoader removes both
 * subscriptions, so it should be called to balance InitLoader.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    internal class RecentBlockSnapshotConfigureLoader
    {
        private const string MODULE_NAME_ACBLOCK_CRX = "AcBlock.crx";

        public static void InitLoader()
        {
            DynamicLinker dyna = SystemObjects.DynamicLinker;
            if (dyna.IsModuleLoaded(MODULE_NAME_ACBLOCK_CRX))
            {
                initSnapshotConfigure();
            }
            dyna.ModuleLoaded += OnModuleLoaded;
        }

        public static void UninitLoader()
        {
            SystemObjects.DynamicLinker.ModuleLoaded -= OnModuleLoaded;
            Application.Idle -= deferedInitialization;
        }

        private static void OnModuleLoaded(object sender, DynamicLinkerEventArgs e)
        {
            string sFileName = System.IO.Path.GetFileName(e.FileName);
            // Only the file name is compared, and case is ignored, so a full path ending in
            // acblock.CRX still matches.
            if (sFileName.Equals(MODULE_NAME_ACBLOCK_CRX, StringComparison.OrdinalIgnoreCase) == false)
                return;
            initSnapshotConfigure();
        }

        private static void initSnapshotConfigure()
        {
            // The handler removes itself after it runs.
            Application.Idle += deferedInitialization;
        }

        private static void deferedInitialization(object sender, EventArgs e)
        {
            // obj is not used afterwards.
            var obj = ConfigSnapshotRecentBlock.Instance;
            // Once is enough, as in RecentBlockLauncher.
            Application.Idle -= deferedInitialization;
        }
    }
}
