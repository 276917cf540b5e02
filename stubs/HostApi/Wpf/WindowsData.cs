// Stand-in for the CAD host's Autodesk.AutoCAD.Windows.Data namespace: the UI bindings data model
// (selection, named objects, running commands, system variables, hatch patterns, the command
// line's auto-complete list and its editor's input buffer, the in-place text editor's settings,
// the named-object lists, the current viewport, the 2D view and hatch commands, the effective
// properties and extended-property registration, the data item and image contracts) that XAML
// binds to. Plain: collections hold what is added; the selection answers from its objects' types
// and layers; the system variables are the application's table.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Windows.Data
{
    public class DataBindings
    {
        public DataItemCollections Collections { get; } = new DataItemCollections();
        public CommandStack ActiveCommands { get; } = new CommandStack();
        public ILookup<SystemVariable> SystemVariables { get; } = new SystemVariableLookup();
        public InplaceTextEditorBindings InplaceTextEditor { get; } = new InplaceTextEditorBindings();
        public CommandEditorManager CommandEditorManager { get; } = new CommandEditorManager();
        public EffectivePropertySource EffectivePropertySource { get; } = new EffectivePropertySource();
        public Views2DCommands Views2DCommands { get; } = new Views2DCommands();
        public HatchCommands HatchCommands { get; } = new HatchCommands();
        public CommandLookup Commands { get; } = new CommandLookup();
        public object CurrentViewport { get; set; } = new Viewport();

        // Returned by a converter that leaves its binding's source unchanged.
        public static readonly object DoNothing = System.Windows.Data.Binding.DoNothing;
    }

    // The viewport the bindings describe.
    public class Viewport
    {
        public bool IsVS2dType { get; set; } = true;
    }

    // The properties the selection has in common, by name; Invalidate asks for one again.
    public class EffectiveProperties : System.ComponentModel.INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public object this[string name] => values.TryGetValue(name, out object value) ? value : null;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void Invalidate(string name) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        public void InvalidateProperty(string name) => Invalidate(name);
    }

    public class EffectivePropertySource
    {
        public EffectiveProperties EffectiveProperties { get; } = new EffectiveProperties();
    }

    // A host command the UI runs.
    internal class HostCommand : System.Windows.Input.ICommand
    {
        private readonly string macro;
        public HostCommand(string macro) { this.macro = macro; }
        public event System.EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != null;
        public void Execute(object parameter) => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.SendStringToExecute(macro, true, false, false);
    }

    // The 2D drawing views' commands and settings (section and detail views).
    public class Views2DCommands
    {
        public System.Windows.Input.ICommand ViewOption { get; } = new HostCommand("_VIEWOPTION ");
        public System.Windows.Input.ICommand ViewStyleFB { get; } = new HostCommand("_VIEWSTYLE _FB ");
        public System.Windows.Input.ICommand ViewStyleWH { get; } = new HostCommand("_VIEWSTYLE _WH ");
        public System.Windows.Input.ICommand ViewStyleWV { get; } = new HostCommand("_VIEWSTYLE _WV ");
        public System.Windows.Input.ICommand ViewStyleSV { get; } = new HostCommand("_VIEWSTYLE _SV ");
        public System.Windows.Input.ICommand ViewStyleSH { get; } = new HostCommand("_VIEWSTYLE _SH ");
        public System.Windows.Input.ICommand ViewMove { get; } = new HostCommand("_VIEWEDIT _M ");
        public System.Windows.Input.ICommand ViewAccept { get; } = new HostCommand("_VIEWEDIT _X ");
        public System.Windows.Input.ICommand ViewCancel { get; } = new HostCommand("\x03");
        public System.Windows.Input.ICommand ViewUpdateAll { get; } = new HostCommand("_VIEWUPDATE _A ");
        public System.Windows.Input.ICommand ViewSelect { get; } = new HostCommand("_VIEWBASE _S ");
        public System.Windows.Input.ICommand ViewSelectDepth { get; } = new HostCommand("_VIEWSECTION _D ");
        public System.Windows.Input.ICommand ViewReturn { get; } = new HostCommand("_VIEWBASE _R ");
        public System.Windows.Input.ICommand ViewBaseMS { get; } = new HostCommand("_VIEWBASE _M ");
        public System.Windows.Input.ICommand ViewBaseINV { get; } = new HostCommand("_VIEWBASE _I ");
        public object StyleObject { get; set; }
        public bool IsEnabledDepth { get; set; }
        public bool isVetoSetCurrentSectionViewStyle() => false;
        public bool isVetoSetCurrentDetailViewStyle() => false;
        public void showVetoWarning() { }
        public object ConvertDoubleToStr(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => System.Convert.ToString(value, culture);
        public object ConvertStrToDouble(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            => double.TryParse(value as string, System.Globalization.NumberStyles.Float, culture, out double d) ? d : System.Windows.Data.Binding.DoNothing;
    }

    // The hatch editor's commands.
    public class HatchCommands
    {
        public bool IsHatchCreation { get; set; }
        public System.Windows.Input.ICommand PickPoints { get; } = new HostCommand("_-HATCHEDIT _P ");
        public System.Windows.Input.ICommand SelectObjects { get; } = new HostCommand("_-HATCHEDIT _S ");
        public System.Windows.Input.ICommand RemoveBoundaries { get; } = new HostCommand("_-HATCHEDIT _R ");
        public System.Windows.Input.ICommand LaunchDialog { get; } = new HostCommand("_HATCHEDIT ");
        public System.Windows.Input.ICommand SetOrigin { get; } = new HostCommand("_-HATCHEDIT _O ");
        public System.Windows.Input.ICommand MatchProperties { get; } = new HostCommand("_-HATCHEDIT _M ");
        public System.Windows.Input.ICommand RecreateBoundaries { get; } = new HostCommand("_-HATCHEDIT _B ");
    }

    // The host's commands by name.
    public class CommandLookup
    {
        private readonly Dictionary<string, Command> commands = new Dictionary<string, Command>(System.StringComparer.OrdinalIgnoreCase);
        public Command this[string name] => commands.TryGetValue(name, out Command command) ? command : (commands[name] = new Command(name));
    }

    // A transparency value: by layer, by block, or an alpha.
    public class TransparencyItem
    {
        public TransparencyItem(Colors.TransparencyMethod method, byte alpha) { Method = method; }
        public Colors.TransparencyMethod Method { get; }
    }

    // Named objects of the drawing, one of them current.
    public class NamedObjectCollection : System.Collections.ObjectModel.ObservableCollection<INamedValue>
    {
        public object CurrentItem { get; set; }
    }

    // The colours a colour list offers; a colour not in it is added as an entry of its own.
    public class ColorCollection : System.Collections.ObjectModel.ObservableCollection<INamedValue>
    {
        public object AddIfNotContain(object value)
        {
            foreach (INamedValue entry in this)
            {
                if (Equals(entry.Value, value) || ReferenceEquals(entry, value)) return entry;
            }
            if (value is Colors.Color color)
            {
                var entry = new NamedColor(color);
                Add(entry);
                return entry;
            }
            return value;
        }

        private class NamedColor : INamedValue
        {
            public NamedColor(Colors.Color color) { Value = color; }
            public string Name => ((Colors.Color)Value).ColorName;
            public object Value { get; }
        }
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
        public ColorCollection Colors { get; } = new ColorCollection();
        public NamedObjectCollection NamedViews { get; } = new NamedObjectCollection();
        public List<INamedValue> Layers { get; } = new List<INamedValue>();
        public List<INamedValue> Blocks { get; } = new List<INamedValue>();
        public List<INamedValue> TextStyles { get; } = new List<INamedValue>();
        public List<INamedValue> VisualStyles { get; } = new List<INamedValue>();
        public List<INamedValue> DimensionStyles { get; } = new List<INamedValue>();
    }

    // A host command as the UI binds to it; running it sends its name to the active drawing.
    public class Command : System.Windows.Input.ICommand
    {
        public Command(string name) { Name = name; }
        public string Name { get; }
        public bool Hidden { get; set; }
        public bool Synchronous { get; set; }
        public event System.EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.SendStringToExecute(Name + " ", true, false, false);
    }

    public interface INamedValue
    {
        string Name { get; }
        object Value { get; }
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

    // A plain collection that tells of its changes, so the tab rules compiled at run time need no
    // reference beyond the core library to read it.
    public class Selection : System.Collections.ObjectModel.Collection<object>
    {
        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); OnChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); OnChanged(); }
        protected override void SetItem(int index, object item) { base.SetItem(index, item); OnChanged(); }
        protected override void ClearItems() { base.ClearItems(); OnChanged(); }
        private void OnChanged() => CollectionChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));

        public enum NonEditableType { LockedLayer, LayerFrozenOrOff }

        public Dictionary<string, object> CommonProperties { get; } = new Dictionary<string, object>();
        public bool IsContinuing { get; set; }

        // Takes the objects on a locked (or a frozen or off) layer out of the selection and answers how many.
        public int RemoveNonEditableObjects(NonEditableType type)
        {
            int removed = 0;
            for (int i = Count - 1; i >= 0; i--)
            {
                var layer = ObjectOf(this[i])?.LayerId.Target as DatabaseServices.LayerTableRecord;
                if (layer == null || !(type == NonEditableType.LockedLayer ? layer.IsLocked : layer.IsFrozen || layer.IsOff)) continue;
                RemoveAt(i);
                removed++;
            }
            return removed;
        }

        // An object is of a type when its class or one of its base classes has that name.
        public bool ContainsAny(params string[] types)
        {
            foreach (object item in this) if (IsOf(item, types)) return true;
            return false;
        }

        public bool ContainsOnly(params string[] types)
        {
            foreach (object item in this) if (!IsOf(item, types)) return false;
            return Count > 0;
        }

        public bool ContainsOnlyCenterTypeEntities() => ContainsOnly("CenterMark", "CenterLine");
        public bool ContainsOnlyRevcloudEntities() => ContainsOnly("Revcloud");

        private static DatabaseServices.DBObject ObjectOf(object item)
        {
            if (!(item is IDataItem dataItem)) return item as DatabaseServices.DBObject;
            using (IDataItemTransaction tr = dataItem.StartTransaction(DatabaseServices.OpenMode.ForRead)) return tr.Item;
        }

        private static bool IsOf(object item, string[] types)
        {
            for (Type type = (ObjectOf(item) ?? item).GetType(); type != null; type = type.BaseType)
            {
                if (Array.IndexOf(types, type.Name) >= 0) return true;
            }
            return false;
        }
    }

    // A drawing object as the bindings show it, opened in a transaction to read it.
    public interface IDataItem
    {
        DatabaseServices.ObjectId ObjectId { get; }
        IDataItemTransaction StartTransaction(DatabaseServices.OpenMode mode);
    }

    public interface IDataItemTransaction : System.IDisposable
    {
        DatabaseServices.DBObject Item { get; }
    }

    // Provides an image for a named object.
    public interface INamedImageProvider
    {
        System.Windows.Media.ImageSource GetNamedImage(string objectName);
    }

    // Provides an image for an object by its id.
    public interface IImageCache
    {
        System.Windows.Media.ImageSource GetImage(DatabaseServices.ObjectId id);
    }

    public class CommandStack : List<string> { }

    // A variable of the application's system variable table: its value is the table's, and it
    // tells when the table's value changes.
    public class SystemVariable : System.ComponentModel.INotifyPropertyChanged
    {
        private readonly string name;

        internal SystemVariable(string name) { this.name = name; }

        public object Value => ApplicationServices.Core.Application.GetSystemVariable(name);

        internal void OnChanged() => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Value)));

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }

    public interface ILookup<T>
    {
        T this[string name] { get; }
    }

    // The system variables by name, one object a name; null for a name the table does not hold.
    internal class SystemVariableLookup : ILookup<SystemVariable>
    {
        private readonly Dictionary<string, SystemVariable> variables = new Dictionary<string, SystemVariable>(StringComparer.OrdinalIgnoreCase);

        public SystemVariableLookup()
        {
            ApplicationServices.Core.Application.SystemVariableChanged += (sender, e) => { if (e.Changed && variables.TryGetValue(e.Name, out SystemVariable variable)) variable.OnChanged(); };
        }

        public SystemVariable this[string name]
        {
            get
            {
                if (ApplicationServices.Core.Application.GetSystemVariable(name) == null) return null;
                if (!variables.TryGetValue(name, out SystemVariable variable)) variables[name] = variable = new SystemVariable(name);
                return variable;
            }
        }
    }
}
