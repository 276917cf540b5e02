// Stand-in for the CAD host's registry wrapper, Autodesk.AutoCAD.Runtime.Registry (an in-memory
// tree of keys and values, holding the product's installed UI language), the JavaScript callback attribute, the system variables by name
// (SystemObjects.Variables), the module loader (DynamicLinker), Utilities' reserved strings and
// redirected registry values, and the host's trace events (Autodesk.AutoCAD.Diagnostics).
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    public sealed class RegistryKey : IDisposable
    {
        private readonly Dictionary<string, RegistryKey> subKeys = new Dictionary<string, RegistryKey>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public RegistryKey OpenSubKey(string name) => OpenSubKey(name, false);

        public RegistryKey OpenSubKey(string name, bool writable)
        {
            RegistryKey key = this;
            foreach (string part in name.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!key.subKeys.TryGetValue(part, out key)) return null;
            }
            return key;
        }

        public RegistryKey CreateSubKey(string name)
        {
            RegistryKey key = this;
            foreach (string part in name.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!key.subKeys.TryGetValue(part, out RegistryKey sub)) key.subKeys[part] = sub = new RegistryKey();
                key = sub;
            }
            return key;
        }

        public void SetValue(string name, object value) => values[name ?? ""] = value;
        public object GetValue(string name) => GetValue(name, null);
        public string[] GetValueNames() => new List<string>(values.Keys).ToArray();
        public void SetValue(string name, object value, Microsoft.Win32.RegistryValueKind kind) => SetValue(name, value);
        public object GetValue(string name, object defaultValue) => values.TryGetValue(name ?? "", out object value) ? value : defaultValue;
        public void Close() { }
        public void Dispose() { }
    }

    public static class Registry
    {
        public static RegistryKey CurrentUser { get; } = new RegistryKey();
        public static RegistryKey LocalMachine { get; } = CreateLocalMachine();

        // The product's installed UI language, a folder of the host's own beside its program.
        private static RegistryKey CreateLocalMachine()
        {
            var machine = new RegistryKey();
            machine.CreateSubKey(DatabaseServices.HostApplicationServices.Current.MachineRegistryProductRootKey + "\\InstalledUILanguages").SetValue("", "en-US");
            return machine;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavaScriptCallbackAttribute : Attribute
    {
        public JavaScriptCallbackAttribute(string name) { }
    }

    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
        public static SystemVariables Variables { get; } = new SystemVariables();
    }

    // The system variables by name; a value set goes to the host's table.
    public class SystemVariables
    {
        public Variable this[string name] => new Variable(name);
    }

    public class Variable
    {
        private readonly string name;
        internal Variable(string name) { this.name = name; }
        public object Value
        {
            get => ApplicationServices.Core.Application.GetSystemVariable(name);
            set => ApplicationServices.Core.Application.SetSystemVariable(name, value);
        }
    }

    public class DynamicLinkerEventArgs : EventArgs
    {
        public DynamicLinkerEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    public delegate void DynamicLinkerEventHandler(object sender, DynamicLinkerEventArgs e);

    // The host's module loader: which modules are loaded, and the event when one loads.
    public class DynamicLinker
    {
        public int ProductLcid { get; set; } = 1033;
        public event DynamicLinkerEventHandler ModuleLoaded;
        // No native module loads here.
        public bool IsModuleLoaded(string fileName) => false;
    }

    public static class Utilities
    {
        // The host's reserved names, in English or (localized) in the product's language.
        public static string GetReservedString(DatabaseServices.ReservedStringEnumType type, bool localized) => type.ToString();

        // Reads a value of the product's registry key, or of its redirection when one is set.
        public static string GetRedirectedRegistryValue(string subKey, string name)
        {
            string root = DatabaseServices.HostApplicationServices.Current.MachineRegistryProductRootKey;
            return Registry.LocalMachine.OpenSubKey(root + "\\" + subKey)?.GetValue(name) as string ?? "";
        }
    }
}

namespace Autodesk.AutoCAD.Diagnostics
{
    // The host's trace events.
    public static class PERF_PROVIDER_AUTOCAD
    {
        public static uint EventWriteStartLoadInfoCenterEvent() => 0;
        public static uint EventWriteEndLoadInfoCenterEvent() => 0;
    }
}
