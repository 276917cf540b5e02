using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Markup;
using System.IO;
using System.Text;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Microsoft.Win32;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;


namespace Autodesk.AutoCAD.Ribbon
{
    public class AssemblyReference
    {
        public AssemblyReference() { }
        public String Namespace { get; set; }
        public String Assembly { get; set; }
    }

    /// <summary>
    /// Root object of a rule XAML file; child elements become Rules, References supplies usings and
    /// extra compile references.
    /// </summary>
    [ContentProperty("Rules")]
    public class TabSelectorRules
    {
        private List<AssemblyReference> m_refs;
        public TabSelectorRules()
        {
            Rules = new List<Rule>();
            m_refs = new List<AssemblyReference>();
        }

        public List<AssemblyReference> References
        {
            get { return m_refs; }
        }
        public List<Rule> Rules { get; private set; }
        /// <summary>
        /// Lower Ordering merges first, so files with higher values override rules sharing a Uid.
        /// </summary>
        public int Ordering { get; set; }
    }

    class TabEvaluatorFactory
    {
        public static ITabEvaluator Load()
        {
            List<string> files = GetRuleFiles();
            string assemblyPath = Path.Combine((string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ROAMABLEROOTPREFIX"), "ContextualTabSelectorRules.dll");

            DateTime most_recent = new DateTime();
            // Starts one minute after DateTime's minimum so that with no cached DLL most_recent
            // stays at the minimum and compilation always runs.
            DateTime assemblyWriteTime = new DateTime().AddMinutes(1);
            if (File.Exists(assemblyPath))
            {
                try
                {
                    most_recent = File.GetLastWriteTimeUtc(assemblyPath);
                    for (int i = 0; i < files.Count; i++)
                    {
                        DateTime dateTime = File.GetLastWriteTimeUtc(files[i]);
                        if (assemblyWriteTime < dateTime)
                            assemblyWriteTime = dateTime;
                    }
                }
                catch { }
            }

            // Check if there is a registry setting with the new xaml file location and whether it has changed.
            // Using HKCU so that later we can modify the values without elevation.
            Autodesk.AutoCAD.Runtime.RegistryKey xamlKey = Autodesk.AutoCAD.Runtime.Registry.CurrentUser.OpenSubKey(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.MachineRegistryProductRootKey + "\\Loaded\\#ContextualTabRules", true);
            if (xamlKey != null)
            {
                // if the user deleted the .dll and placed new .xaml file we need to regenerate the dll
                // if there are new xaml files in the registry, we need to regenerate the dll
                // if the xaml file is new, then it's write time will be greater than the dll
                // if we deleted the dll file, then we need to regenerate it.
                foreach (string file in xamlKey.GetValueNames())
                {
                    var value = 0;
                    // if the file doesnt exist, then it was deleted
                    if (!File.Exists(file))
                    {
                        // A value of 1 marks a registered file already compiled in; seeing it
                        // missing forces one rebuild and resets the marker to 0 so the rebuild is
                        // not repeated.
                        value = (int)xamlKey.GetValue(file, 0);
                        if(1 == value)
                        {
                            // this xaml was recently deleted, we need to rebuild
                            xamlKey.SetValue(file, 0, RegistryValueKind.DWord);
                            assemblyWriteTime = DateTime.UtcNow;
                        }
                        continue;
                    }

                    // if the registry value is 0 then that means the user just registered it
                    files.Add(file);
                    DateTime fileWriteTime = File.GetLastWriteTimeUtc(file);
                    if (assemblyWriteTime < fileWriteTime)
                        assemblyWriteTime = fileWriteTime;
                    value = (int)xamlKey.GetValue(file,0);
                    // 0 means newly registered; marking it 1 and forcing a rebuild makes the next
                    // start reuse the DLL.
                    if (value == 0)
                    {
                        xamlKey.SetValue(file, 1, RegistryValueKind.DWord);
                        assemblyWriteTime = DateTime.UtcNow;
                    }
                }
            }

            // Compiles only when a rule file or registry change is newer than the cached DLL.
            if (most_recent < assemblyWriteTime)
            {
                List<TabSelectorRules> docs = new List<TabSelectorRules>(files.Count);

                for (int i = 0; i < files.Count; i++)
                    using (FileStream reader = File.Open(files[i], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        docs.Add((TabSelectorRules)XamlReader.Load(reader));

                Compile(docs, assemblyPath);
            }

            //The AppDomain already has a private copy of the assembly loaded, so we need to load the .NET assembly from the
            //.Net runtime/jitter directly.
            Assembly dynamicAssembly = System.Reflection.Assembly.Load(File.ReadAllBytes(assemblyPath));
            
            return (ITabEvaluator)dynamicAssembly.CreateInstance("Autodesk.AutoCAD.Ribbon.TabEvaluator");
        }

        private static List<string> GetRuleFiles()
        {
            string uiLanguage = (string)Autodesk.AutoCAD.Runtime.Registry.LocalMachine.
                OpenSubKey(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.MachineRegistryProductRootKey + "\\InstalledUILanguages").GetValue("");
            
            // Concatenated without a separator, so BaseDirectory must end in a directory
            // separator.
            string directory = AppDomain.CurrentDomain.BaseDirectory + uiLanguage;

            var files = Directory.GetFiles(directory, "*ContextualTabSelectorRules.xaml", SearchOption.TopDirectoryOnly);
            var allFiles = new List<string>(files);

            Autodesk.AutoCAD.Runtime.RegistryKey verticalEnvironmentPaths = Autodesk.AutoCAD.Runtime.Registry.LocalMachine.OpenSubKey(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.MachineRegistryProductRootKey + "\\VerticalEnvPath");
            if (verticalEnvironmentPaths != null)
            {
                var paths = (string)verticalEnvironmentPaths.GetValue("");
                if (paths != null)
                {
                    foreach (var path in paths.Split(';'))
                    {
                        var verticalDirectory = path + "\\" + uiLanguage;
                        if (Directory.Exists(verticalDirectory))
                        {
                            files = Directory.GetFiles(verticalDirectory, "*ContextualTabSelectorRules.xaml", SearchOption.TopDirectoryOnly);
                            if (files != null && files.Length > 0)
                                allFiles.AddRange(files);
                        }
                    }
                }
            }

            // Language-neutral files in the base directory come last in the list; merge precedence
            // still comes from Ordering.
            files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*ContextualTabSelectorRules.xaml", SearchOption.TopDirectoryOnly);
            if (files != null && files.Length > 0)
                allFiles.AddRange(files);

            return allFiles;
        }

        private static void GenerateRule(StringBuilder code, string id, int index)
        {
            // A rule is skipped when its trigger is not the one evaluated or all its tabs are already
            // selected, and any exception from its condition only skips that rule.
            code.AppendFormat(@"
            rule = m_rules[{1}];
            try {{
                if ((rule.Trigger & trigger) != 0 && !ContainsAll(selectedTabs,rule.Tabs) && {0}()) 
                    selectedTabs.AddRange(rule.Tabs);
            }}
            catch (System.Exception) {{
                // eat exception, skip this tab, and move on
            }}", id, index);
        }

        private static void GenerateInitializer(StringBuilder code, Rule rule, bool last)
        {
            // Values are embedded in quotes unescaped, so a quote or backslash in Uid, DisplayName
            // Theme or a tab id breaks the generated source.
            code.AppendFormat("new Rule(\"{0}\",\"{1}\",{2},\"{3}\",{4}) {{ Tabs = {{ {6} }} }}{5}\n", 
                rule.Uid,
                rule.DisplayName,
                rule.Activate? "true" : "false",
                rule.Theme,
                (int)rule.Trigger,
                last? "" : ",",
                string.Join(",", rule.Tabs.Select(tab => "\"" + tab + "\"")));
        }

        private static Rule[] Consolidate(List<TabSelectorRules> selectors)
        {
            // List.Sort is not stable, so files with equal Ordering merge in an unspecified order.
            selectors.Sort(delegate(TabSelectorRules x, TabSelectorRules y) { return x.Ordering.CompareTo(y.Ordering); });

            Dictionary<string, Rule> rules = new Dictionary<string, Rule>();
            for (int i = 0; i < selectors.Count; i++)
                foreach (Rule rule in selectors[i].Rules)
                    rules[rule.Uid] = rule;

            Rule[] result = new Rule[rules.Count];
            rules.Values.CopyTo(result, 0);
            return result;
        }

        private static void Compile(List<TabSelectorRules> selectors, string assemblyPath)
        {
            StringBuilder source = new StringBuilder();

            //add the usings from our converted XAML files
            for (int i = 0; i < selectors.Count; i++)
            {
                foreach (AssemblyReference refAsm in selectors[i].References)
                {
                    if (!String.IsNullOrEmpty(refAsm.Namespace))
                        source.AppendFormat("using {0};\n", refAsm.Namespace);
                }
            }

            //add our static namespace
            source.Append(@"
[assembly:Autodesk.AutoCAD.Runtime.CommandClass(typeof(Autodesk.AutoCAD.Ribbon.SelectionMonitor))]
[assembly:Autodesk.AutoCAD.Runtime.ExtensionApplication(typeof(Autodesk.AutoCAD.Runtime.ExtensionLoader))]
namespace Autodesk.AutoCAD.Ribbon 
{
    public class TabEvaluator : ITabEvaluator
    {
        Autodesk.AutoCAD.Windows.Data.Selection Selection 
        { 
            get 
            { 
                return Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection;
            }
        }
        Autodesk.AutoCAD.Windows.Data.CommandStack ActiveCommands 
        {
            get 
            {
                return Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.ActiveCommands;
            }
        }
        Autodesk.AutoCAD.Windows.Data.ILookup<Autodesk.AutoCAD.Windows.Data.SystemVariable> SystemVariables 
        { 
            get 
            {
                return Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables;
            }
        }
        Rule[] m_rules;
        public System.Collections.Generic.IEnumerable<Rule> Rules
        {
            get
            {
                return m_rules;
            }
        }
        bool ContainsAll(System.Collections.Generic.ICollection<string> selectedTabs, System.Collections.Generic.List<string> tabs)
        {
            for (int i=0;i<tabs.Count;i++)
                if (!selectedTabs.Contains(tabs[i]))
                    return false;
            return true;
        }
");

            //Merge the various rules based on their ordering.
            Rule[] rules = Consolidate(selectors);


            // First generate storage for rules, including machine code
            StringBuilder body = new StringBuilder();
            StringBuilder initializer = new StringBuilder();
            for (int i = 0; i < rules.Length; i++)
            {
                Rule rule = rules[i];

                // Generate the function to evaluate the rule
                string id = rule.Uid;
                // The Uid becomes a method name and Content a C# boolean expression, so each Uid
                // must be a valid identifier that does not clash with the class's other members.
                source.AppendFormat(@"
        bool {0}()
        {{
            return {1};
        }}", id, rule.Content);

                // meat of the evaluation -- need strongly typed code for tabs.  could be an array of strings, but we want to do the comparison at compile time
                GenerateRule(body, id, i);
                // The last initializer has no trailing comma.
                GenerateInitializer(initializer, rule, i == rules.Length - 1);
            }

            // Assemble the class with the converted rules
            source.AppendFormat(@"
        public System.Collections.Generic.ICollection<string> Evaluate(Rule.TriggerCondition trigger) 
        {{
            System.Collections.Generic.List<string> selectedTabs = new System.Collections.Generic.List<string>();
            Rule rule;
            {0}
            return selectedTabs;
        }}
        public TabEvaluator() 
        {{
            m_rules = new Rule[]
            {{
            {1}
            }};
        }}
    }}
}}
", body.ToString(), initializer.ToString());

            string assemblyName = "ContextualTabSelectorRules";
            SyntaxTree syntaxTree = CSharpSyntaxTree.ParseText(source.ToString());
            
            //Add all the assembly references.
            var refs = new[] {
                MetadataReference.CreateFromFile(Assembly.Load("System.Runtime").Location),
                MetadataReference.CreateFromFile(Assembly.Load("System.Collections").Location),
                MetadataReference.CreateFromFile(Assembly.Load("System.Private.CoreLib").Location),
                MetadataReference.CreateFromFile(Assembly.Load("System.Runtime.CompilerServices.VisualC").Location),
                MetadataReference.CreateFromFile(Assembly.Load("System.ComponentModel.TypeConverter").Location),
                MetadataReference.CreateFromFile(typeof(WrapICustomTypeDescriptor).Assembly.Location),
                MetadataReference.CreateFromFile(Assembly.GetExecutingAssembly().Location),
                MetadataReference.CreateFromFile(typeof(System.Windows.DependencyObject).Assembly.Location),
                MetadataReference.CreateFromFile(typeof(Autodesk.AutoCAD.ApplicationServices.Core.Application).Assembly.Location),
                MetadataReference.CreateFromFile(typeof(Autodesk.AutoCAD.ApplicationServices.Application).Assembly.Location),
                MetadataReference.CreateFromFile(typeof(Autodesk.AutoCAD.DatabaseServices.DBObject).Assembly.Location),
            };

            CSharpCompilation compilation = CSharpCompilation.Create(assemblyName,
                syntaxTrees: new[] { syntaxTree },
                references: refs,
                options: new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: OptimizationLevel.Release));

            //We need to add the references for the custom controls with theme support.
            for (int i = 0; i < selectors.Count; i++)
            {
                foreach (AssemblyReference refAsm in selectors[i].References)
                {
                    if (!String.IsNullOrEmpty(refAsm.Assembly))
                    {
                        compilation = compilation.AddReferences(
                            MetadataReference.CreateFromFile(Assembly.Load(refAsm.Assembly).Location)
                        );
                    }
                }
            }

            // Emits into memory and writes the cached DLL only on success; on failure all
            // diagnostics are gathered into one exception and Load stops.
            var peStream = new MemoryStream();
            var emitResult = compilation.Emit(peStream);
            if (!emitResult.Success)
            {
                StringBuilder errors = new StringBuilder();
                errors.Append("Error Compiling Expression: ");
                foreach (Microsoft.CodeAnalysis.Diagnostic err in emitResult.Diagnostics)
                    errors.AppendFormat("{0}\n", err.ToString());
                throw new System.Exception("Error Compiling Expression: " + errors.ToString());
            }
            File.WriteAllBytes(assemblyPath, peStream.ToArray());
        }
    }
}
