/*
 * Fetches a keyed entry from Module's ribbon or general resources as T; a thrown lookup or a
 * failed cast both yield null.
 */
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ViewModel;

internal static class DataProvider
{
    public static T GetData<T>(string key) where T : class
    {
        try
        {
            return Module.RibbonResources[key] as T;
        }
        catch { }
        return null;
    }

    public static T GetResource<T>(string key) where T : class
    {
        try
        {
            return Module.Resources[key] as T;
        }
        catch { }
        return null;
    }
}
