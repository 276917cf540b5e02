// Stand-in for the CAD host's Autodesk.AutoCAD.Runtime namespace: the loader attributes,
// IExtensionApplication with the ExtensionLoader the tab rule assemblies name, the host's
// exception type and the unit Converter.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        NoOem = 2,
        NoUndoMarker = 4,
        NoBlockEditor = 8,
        NoActionRecording = 16,
        Session = 32,
        NoHistory = 64,
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public CommandMethodAttribute(string globalName, CommandFlags flags) : this(globalName) { }
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags) : this(globalName, flags) { }
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags, string helpTopic) : this(groupName, globalName, localizedNameId, flags) { }
        public string GlobalName { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    public enum LispDataType
    {
        Text = 5005,
        Int32 = 5010,
    }

    // The extension application the generated tab rule assemblies name; it does nothing on load or unload.
    public class ExtensionLoader : IExtensionApplication
    {
        public void Initialize() { }
        public void Terminate() { }
    }

    // The tab rule compiler references this type's assembly; no member of it is called.
    public class WrapICustomTypeDescriptor
    {
    }

    public enum ErrorStatus { OK = 0, WasOpenForWrite = 2 }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
        public ErrorStatus ErrorStatus { get; set; }
    }

    public enum DistanceUnitFormat { Current = 0 }

    public enum AngularUnitFormat { Current = 0, Degrees }

    // The host formats by its unit settings; the stand-in writes plain decimals.
    public static class Converter
    {
        public static string DistanceToString(double value, DistanceUnitFormat format, int precision)
            => value.ToString("F" + Math.Max(0, precision), System.Globalization.CultureInfo.InvariantCulture);

        public static double StringToAngle(string text, AngularUnitFormat format) => double.Parse(text, System.Globalization.CultureInfo.CurrentCulture) * Math.PI / 180;

        public static string AngleToString(double value, AngularUnitFormat format, int precision)
            => (value * 180 / Math.PI).ToString("F" + Math.Max(0, precision), System.Globalization.CultureInfo.InvariantCulture);
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public sealed class CommandClassAttribute : Attribute
    {
        public CommandClassAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }
}
