// Stand-in for the CAD host program. Given plug-in assemblies on its command line it loads each,
// creates and initializes its extension applications, registers its [CommandMethod] and
// [LispFunction] methods, opens a drawing, then reads typed lines:
//   NAME          runs a command (NAME ^C cancels it instead)
//   (name args)   calls a LISP function and prints its result
//   OPEN name     opens a drawing; CLOSE closes the active one
//   QUIT          quits: raises BeginQuit and terminates the extension applications
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace HostRunner
{
    public class Host
    {
        private readonly List<IExtensionApplication> applications = new List<IExtensionApplication>();
        private readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, MethodInfo> lispFunctions = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static int Main(string[] args)
        {
            var host = new Host();
            host.Start(args);
            Console.Write("Command: ");
            string line;
            while ((line = Console.ReadLine()) != null && host.Execute(line))
            {
                Console.Write("Command: ");
            }
            return 0;
        }

        public void Start(IEnumerable<string> pluginPaths)
        {
            foreach (string path in pluginPaths)
            {
                Load(Assembly.LoadFrom(path));
            }
            CoreApp.DocumentManager.Open("Drawing1.dwg", "");
        }

        private void Load(Assembly assembly)
        {
            var named = assembly.GetCustomAttribute<ExtensionApplicationAttribute>();
            IEnumerable<Type> appTypes = named != null
                ? new[] { named.Type }
                : assembly.GetTypes().Where(t => typeof(IExtensionApplication).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
            foreach (Type type in appTypes)
            {
                var app = (IExtensionApplication)Activator.CreateInstance(type);
                instances[type] = app;
                applications.Add(app);
                app.Initialize();
            }
            // Every public method of every type is scanned here and a later duplicate name
            // replaces the earlier one; AutoCAD searches only classes marked with
            // CommandClassAttribute when an assembly has any.
            foreach (MethodInfo method in assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)))
            {
                foreach (var command in method.GetCustomAttributes<CommandMethodAttribute>())
                    commands[command.GlobalName] = method;
                foreach (var function in method.GetCustomAttributes<LispFunctionAttribute>())
                    lispFunctions[function.GlobalName] = method;
            }
        }

        // Runs one typed line; false once the host has quit.
        public bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0) return true;
            try
            {
                if (line.StartsWith("("))
                {
                    Console.WriteLine(CallLisp(line));
                    return true;
                }
                string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                string name = words[0].ToUpperInvariant();
                switch (name)
                {
                    case "OPEN":
                        string file = words.Length > 1 ? words[1].Trim() : "";
                        CoreApp.DocumentManager.Open(file, file);
                        return true;
                    case "CLOSE":
                        CoreApp.DocumentManager.CloseActive();
                        return true;
                    case "QUIT":
                        CoreApp.Quit();
                        foreach (IExtensionApplication app in applications) app.Terminate();
                        return false;
                }
                Document document = CoreApp.DocumentManager.MdiActiveDocument;
                if (document == null)
                {
                    Console.WriteLine("No drawing is open.");
                    return true;
                }
                commands.TryGetValue(name, out MethodInfo method);
                bool cancel = words.Length > 1 && words[1].Trim() == "^C";
                document.RunCommand(name, method == null ? (Action)null : () => method.Invoke(Target(method), null), cancel);
            }
            catch (System.Exception ex)
            {
                Console.WriteLine("; error: " + (ex.InnerException ?? ex).Message);
            }
            return true;
        }

        /// <summary>
        /// One object per declaring type is shared by all documents here, including an extension
        /// application's own object; AutoCAD creates a separate command-class instance for each
        /// document.
        /// </summary>
        private object Target(MethodInfo method)
        {
            if (method.IsStatic) return null;
            if (!instances.TryGetValue(method.DeclaringType, out object target))
            {
                target = Activator.CreateInstance(method.DeclaringType);
                instances[method.DeclaringType] = target;
            }
            return target;
        }

        private string CallLisp(string line)
        {
            string[] words = line.Trim('(', ')', ' ').Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || !lispFunctions.TryGetValue(words[0], out MethodInfo method))
            {
                return "; error: no function definition: " + (words.Length > 0 ? words[0].ToUpperInvariant() : "nil");
            }
            // A call with no arguments still passes an empty ResultBuffer here, where AutoCAD
            // passes null.
            var args = new ResultBuffer(words.Skip(1).Select(w => int.TryParse(w, out int n)
                ? new TypedValue((int)LispDataType.Int32, n)
                : new TypedValue((int)LispDataType.Text, w.Trim('"'))).ToArray());
            object result = method.Invoke(Target(method), new object[] { args });
            switch (result)
            {
                case null: return "nil";
                case TypedValue value: return Convert.ToString(value.Value);
                case ResultBuffer values: return "(" + string.Join(" ", values.Select(v => Convert.ToString(v.Value))) + ")";
                default: return Convert.ToString(result);
            }
        }
    }
}
