// Stand-in for the CAD host's Autodesk.AutoCAD.Windows.Data namespace: the UI bindings data model
// (selection, named objects, running commands, system variables, hatch patterns, the command
// line's auto-complete list) that XAML binds to. Plain: empty collections.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Windows.Data
{
    public class DataBindings
    {
        public DataItemCollections Collections { get; } = new DataItemCollections();
        public CommandStack ActiveCommands { get; } = new CommandStack();
        public ILookup<SystemVariable> SystemVariables { get; } = new Lookup<SystemVariable>();
        public InplaceTextEditorBindings InplaceTextEditor { get; } = new InplaceTextEditorBindings();
        public CommandEditorManager CommandEditorManager { get; } = new CommandEditorManager();
    }

    // The command line's editors and what is typed in them.
    public class CommandEditorManager
    {
        public CommandEditor ActiveEditor { get; } = new CommandEditor();
    }

    public class CommandEditor
    {
        public PromptAndInput PromptAndInput { get; } = new PromptAndInput();
    }

    public class PromptAndInput
    {
        public InputBuffer InputBuffer { get; } = new InputBuffer();
    }

    public class InputBuffer
    {
        public string Text { get; private set; } = "";
        public void ReplaceInputQueue(string text) { Text = text; }
    }

    public class InplaceTextEditorBindings
    {
        public bool IsAutoListEnabled { get; set; } = true;
    }

    // Lets other parts give extra properties to the data items of a type.
    public class ExtendedPropertyEventArgs : EventArgs
    {
        public string DataItemType { get; set; }
        public string PropertyName { get; set; }
        public System.ComponentModel.ICustomTypeDescriptor DataItem { get; set; }
        public System.ComponentModel.PropertyDescriptor PropertyDesc { get; set; }
    }

    public static class ExtendedPropertyManager
    {
        public static event EventHandler<ExtendedPropertyEventArgs> RegisterExtendedProperty;
    }

    public interface IInvalidateProperty
    {
        void InvalidateProperty(string propertyName);
    }

    public class DataItemCollections
    {
        public Selection Selection { get; } = new Selection();
        public List<INamedValue> Layers { get; } = new List<INamedValue>();
        public List<INamedValue> Blocks { get; } = new List<INamedValue>();
        public List<INamedValue> TextStyles { get; } = new List<INamedValue>();
        public List<INamedValue> VisualStyles { get; } = new List<INamedValue>();
        public List<INamedValue> DimensionStyles { get; } = new List<INamedValue>();
    }

    // A host command as the UI binds to it.
    public class Command
    {
        public bool Hidden { get; set; }
        public bool Synchronous { get; set; }
    }

    public interface INamedValue
    {
        string Name { get; }
    }

    public class CommandLineItem
    {
        public CommandLineItem(string value) { Value = value; }
        public string Value { get; }
    }

    public enum CommandCompletionType { Prefix, MidString, WordSkip }

    // The host's completions of a command line input; none here.
    public sealed class AutoCompleteList : IDisposable
    {
        private readonly List<CommandLineItem> items = new List<CommandLineItem>();
        public AutoCompleteList(string input, CommandCompletionType type) { }
        public int Length => items.Count;
        public CommandLineItem this[int index] => items[index];
        public void Dispose() { }
    }

    public class HatchPatterns
    {
        public static HatchPatterns Instance { get; } = new HatchPatterns();
        public List<object> AllPatterns { get; } = new List<object>();
    }

    public class Selection : List<object>
    {
        public Dictionary<string, object> CommonProperties { get; } = new Dictionary<string, object>();
    }

    public class CommandStack : List<string> { }

    public class SystemVariable : System.ComponentModel.INotifyPropertyChanged
    {
        private object value;
        public string Name { get; set; }

        public object Value
        {
            get { return value; }
            set { this.value = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Value))); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }

    public interface ILookup<T>
    {
        T this[string name] { get; }
    }

    internal class Lookup<T> : Dictionary<string, T>, ILookup<T> { }
}
