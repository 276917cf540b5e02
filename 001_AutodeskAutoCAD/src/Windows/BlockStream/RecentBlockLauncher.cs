/*
 * Waits until the AcBlock.crx module is loaded, either already at InitLauncher time or later
 * through the dynamic linker's ModuleLoaded event. It then schedules a one-shot handler on the
 * next application Idle event, which requests the favorite and recent block data sources.
 * UninitLauncher detaches both handlers.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Autodesk.AutoCAD.Windows.BlockStream;

internal class RecentBlockLauncher
{
    private const string MODULE_NAME_ACBLOCK_CRX = "AcBlock.crx";

    public static void InitLauncher()
    {
        var dynamicLinker = Runtime.SystemObjects.DynamicLinker;
        // If the module is already loaded, ModuleLoaded will not fire for it, so startup is
        // triggered directly. The subscription still follows for any later load.
        if (dynamicLinker.IsModuleLoaded(MODULE_NAME_ACBLOCK_CRX))
        {
            startupRecentBlockProcedure();
        }
        dynamicLinker.ModuleLoaded += OnModuleLoaded;
    }

    public static void UninitLauncher()
    {
        Runtime.SystemObjects.DynamicLinker.ModuleLoaded -= OnModuleLoaded;
        ApplicationServices.Core.Application.Idle -= deferedInitialization;
    }

    private static void OnModuleLoaded(object? sender, Runtime.DynamicLinkerEventArgs e)
    {
        // Only the file name is compared, ignoring case, so AcBlock.crx loaded from any folder
        // matches.
        if (!Path.GetFileName(e.FileName).Equals(MODULE_NAME_ACBLOCK_CRX, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
        startupRecentBlockProcedure();
    }

    private static void startupRecentBlockProcedure()
    {
        // The data sources are not requested here; that waits for the next Idle event instead of
        // running inside the module-load callback.
        ApplicationServices.Core.Application.Idle += deferedInitialization;
    }

    private static void deferedInitialization(object? sender, EventArgs e)
    {
        initRecentBlockDataSource();
        // The handler removes itself, so each trigger requests the sources only once.
        ApplicationServices.Core.Application.Idle -= deferedInitialization;
    }

    private static void initRecentBlockDataSource()
    {
        // The returned sources are discarded; the calls are made only for their effect on the
        // manager.
        BlockDataSourceManager.Instance.GetDataSource(BlockDataSourceType.kFavorite);
        BlockDataSourceManager.Instance.GetDataSource(BlockDataSourceType.kRecent);
    }
}
