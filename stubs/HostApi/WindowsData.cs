// Stand-in for the CAD host's Autodesk.AutoCAD.Windows.Data namespace: the UI bindings data model
// (selection, running commands, system variables) that XAML binds to. Plain: empty collections.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Windows.Data
{
    public class DataBindings
    {
        public DataItemCollections Collections { get; } = new DataItemCollections();
        public CommandStack ActiveCommands { get; } = new CommandStack();
        public ILookup<SystemVariable> SystemVariables { get; } = new Lookup<SystemVariable>();
    }

    public class DataItemCollections
    {
        public Selection Selection { get; } = new Selection();
    }

    public class Selection : List<object>
    {
        public Dictionary<string, object> CommonProperties { get; } = new Dictionary<string, object>();
    }

    public class CommandStack : List<string> { }

    public class SystemVariable
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public interface ILookup<T>
    {
        T this[string name] { get; }
    }

    internal class Lookup<T> : Dictionary<string, T>, ILookup<T> { }
}
