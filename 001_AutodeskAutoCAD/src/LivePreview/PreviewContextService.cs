/*
 * Builds the live preview rule provider. It loads every *LivePreviewContext.xaml in the
 * application folder, merges their rules and controls, generates C# source for a
 * PreviewRuleProvider class, compiles it with Roslyn into AcLivePreviewContext.dll under the
 * roamable root, and creates the provider from that library. The compile runs only when the
 * library is absent or older than a context file; otherwise the cached library is loaded directly.
 * ContextProvider does this once and registers the result with LivePreviewUtil.
 */
using System;
using System.IO;
using System.Windows.Markup;
using System.Text;
using System.Collections.Generic;
using System.Reflection;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Diagnostics;
using System.ComponentModel;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.LivePreview 
{
    // 2. Property to retrieve the object of IPreviewProvider
    internal class PreviewContextService
    {
        /// <summary>
        /// Set in a finally block, so the load is tried at most once: if LoadContext throws, the
        /// first caller gets the exception, and later calls return whatever LivePreviewUtil holds,
        /// possibly null, without retrying.
        /// </summary>
        static bool mbLoaded = false;

        #region 1. Property to load the PreviewRuleProvider

        // Is Called to Register.
        public static Autodesk.AutoCAD.Internal.IPreviewContextProvider ContextProvider
        {
            get
            {
                // Call LoadContext if PreviewContextProvider is null.
                if (LivePreviewUtil.PreviewContextProvider == null && mbLoaded == false)
                {
                    try
                    {
                        LivePreviewUtil.SetPreviewContextProvider(LoadContext());
                    }
                    finally
                    {
                        mbLoaded = true;
                    }
                }

                return LivePreviewUtil.PreviewContextProvider; 
            }
        }

        static IPreviewContextProvider LoadContext()
        {
            // Load the LivePreviewContext Files if it Exists.
            string[] contextFiles = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, 
                                               "*LivePreviewContext.xaml", 
                                                SearchOption.TopDirectoryOnly);

            string livePreviewDll = System.IO.Path.Combine((string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ROAMABLEROOTPREFIX"), 
                                                    "AcLivePreviewContext.dll");

            // These starting values force a compile when the library is missing: rscTimeStamp
            // stays at tick zero and contextTimeStamp sits one minute later. When the library
            // exists, rscTimeStamp becomes its write time and contextTimeStamp the newest context
            // file time, so a context saved five minutes after the library was written triggers a
            // rebuild. With no context files, an existing library is not rebuilt. A failure while
            // reading times keeps the values reached so far.
            DateTime rscTimeStamp = new DateTime(0);
            DateTime contextTimeStamp = rscTimeStamp.AddMinutes(1);

            // AcLivePreviewContext.dll might be loaded in IDE. 
            if (File.Exists(livePreviewDll))
            {
                try
                {
                    rscTimeStamp = File.GetLastWriteTimeUtc(livePreviewDll);

                    for (int i = 0; i < contextFiles.Length; i++)
                    {
                        DateTime cd = File.GetLastWriteTimeUtc(contextFiles[i]);
                        if (contextTimeStamp < cd)
                        {
                            contextTimeStamp = cd;
                        }
                    }

                }
                catch
                {
                }
            }

            if (rscTimeStamp < contextTimeStamp)
            {
                List<LivePreviewContext> contexts = new List<LivePreviewContext>(contextFiles.Length);

                for (int i = 0; i < contextFiles.Length; i++)
                {
                    // FileShare.ReadWrite allows reading a file that another process has open for
                    // writing. Each file's root element must be a LivePreviewContext, or the cast
                    // throws.
                    using (FileStream fs = File.Open(contextFiles[i], 
                                              FileMode.Open, 
                                              FileAccess.Read, 
                                              FileShare.ReadWrite))
                    {
                        contexts.Add((LivePreviewContext)XamlReader.Load(fs));
                    }
                }

                // If writing the library fails with an IOException, Compile keeps the old file,
                // and the load below uses the previous build.
                Compile(contexts, livePreviewDll);
            }
                
            // Loading from a byte array, not from the path, keeps this load from holding the file
            // on disk. The type name must match the class in Compile's source template;
            // CreateInstance returns null if it is not found.
            return (IPreviewContextProvider)Assembly.Load(System.IO.File.ReadAllBytes(livePreviewDll)).
            CreateInstance(
            "Autodesk.AutoCAD.LivePreview.PreviewRuleProvider");
        }

        /// <summary>
        /// Sorts the caller's list in place by Ordering, ascending. Each later context then
        /// overwrites same-named rules and controls, so the highest Ordering wins: a rule "R" at
        /// Ordering 1 and another "R" at Ordering 2 leaves the second. List.Sort is not stable, so
        /// with equal Ordering values the winner is not fixed. A null Name makes the dictionary
        /// throw.
        /// </summary>
        private static void Consolidate(List<LivePreviewContext> selectors, 
                                        out LivePreviewRule[] rules, out LivePreviewControl[] controls)
        {
            selectors.Sort((x, y) => x.Ordering.CompareTo(y.Ordering));

            Dictionary<string, LivePreviewRule> rs = new Dictionary<string, LivePreviewRule>();
            Dictionary<string, LivePreviewControl> ctrls = new Dictionary<string, LivePreviewControl>();

            for (int i = 0; i < selectors.Count; i++)
            {
                foreach (LivePreviewRule r in selectors[i].Rules)
                {
                    rs[r.Name] = r;
                }

                foreach (LivePreviewControl s in selectors[i].Controls)
                {
                    ctrls[s.Name] = s;
                }
            }

            rules = new LivePreviewRule[rs.Count];
            controls = new LivePreviewControl[ctrls.Count];
            rs.Values.CopyTo(rules, 0);
            ctrls.Values.CopyTo(controls, 0);
        }

        /// <summary>
        /// Using directives from every context come first because they must precede the namespace;
        /// a namespace listed in several contexts is emitted once per listing.
        /// </summary>
        private static void Compile(List<LivePreviewContext> selectors, string assemblyPath)
        {
            StringBuilder source = new StringBuilder();
            for (int i = 0; i < selectors.Count; i++)
            {
                foreach (AssemblyReference asmref in selectors[i].References)
                {
                    if (String.IsNullOrEmpty(asmref.Namespace) == false)
                        source.AppendFormat("using {0};\n", asmref.Namespace);
                }
            }

            // Fixed part of the generated file. It declares a proxy that reads a bool property
            // through a PropertyDescriptor, and the start of PreviewRuleProvider, which creates
            // rules on first request with a case-insensitive property lookup and caches them by
            // name. The class body is left open so the rule properties and the constructor can be
            // added.
            source.Append(@"
[assembly:Autodesk.AutoCAD.Runtime.CommandClass(null)]
[assembly:Autodesk.AutoCAD.Runtime.ExtensionApplication(null)]
namespace Autodesk.AutoCAD.LivePreview 
{
    class NamedPreviewableControls : System.Collections.Generic.Dictionary<string, LivePreviewControl>
    {
    }
    class LivePreviewProxy : Autodesk.AutoCAD.Internal.ILivePreviewRule
    {
        public LivePreviewProxy(System.ComponentModel.PropertyDescriptor prop, object component)
        {
            mProperty = prop;
            mComponent = component;
            System.Diagnostics.Debug.Assert(mProperty != null && mComponent != null);
            System.Diagnostics.Debug.Assert(mProperty.PropertyType == typeof(bool));
        }
        public bool IsPreviewAble
        {
            get
            {
                return (bool)mProperty.GetValue(mComponent);
            }
        }
        System.ComponentModel.PropertyDescriptor mProperty;
        object mComponent;
    };
    public class PreviewRuleProvider : Autodesk.AutoCAD.Internal.IPreviewContextProvider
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
        Autodesk.AutoCAD.Ribbon.SurfaceRules SurfaceRules 
        { 
            get 
            {
                return Autodesk.AutoCAD.Ribbon.SurfaceRules.Instance;
            }
        }
        System.Collections.Generic.Dictionary<string, Autodesk.AutoCAD.Internal.ILivePreviewRule> Rules
        {
            get
            {
                if (mRules == null)
                    mRules = new System.Collections.Generic.Dictionary<string, Autodesk.AutoCAD.Internal.ILivePreviewRule>();
                return mRules;
            }
        }
        Autodesk.AutoCAD.Internal.ILivePreviewRule CreateRule(string ruleName)
        {
            if (m_properties == null)
                m_properties = System.ComponentModel.TypeDescriptor.GetProperties(this);

            System.ComponentModel.PropertyDescriptor prop = m_properties.Find(ruleName, true);
            if (prop != null)
            {
                Autodesk.AutoCAD.Internal.ILivePreviewRule rule = new LivePreviewProxy(prop, this);
                Rules.Add(ruleName, rule);
                return rule;
            }
            return null;
        }

        public Autodesk.AutoCAD.Internal.ILivePreviewRule GetPreviewRule(string name)
        {
            Autodesk.AutoCAD.Internal.ILivePreviewRule rule = null;

            if (!Rules.TryGetValue(name, out rule))
                rule = CreateRule(name);
            
            return rule;
        }

        public Autodesk.AutoCAD.Internal.ILivePreviewControl GetPreviewControl(string name)
        {
            LivePreviewControl control;
            if (mPreviewableControls.TryGetValue(name, out control))
                return control;
            else
                return null;
        }

        NamedPreviewableControls mPreviewableControls;
        System.ComponentModel.PropertyDescriptorCollection m_properties = null;
        System.Collections.Generic.Dictionary<string, Autodesk.AutoCAD.Internal.ILivePreviewRule> mRules;
");
            LivePreviewRule[] rules;
            LivePreviewControl[] controls;
            // Both generators need the merged arrays, so Consolidate must run before them.
            Consolidate(selectors, out rules, out controls);
            StringBuilder initializers = new StringBuilder();

            GenerateProperties(source, rules);
            GenerateInitializer(initializers, controls);

            // Doubled braces are AppendFormat escapes, and {0} receives the control statements.
            // The next Append is not formatted, so its two braces close the class and then the
            // namespace.
            source.AppendFormat(@"
        public PreviewRuleProvider() 
        {{
            mPreviewableControls = new NamedPreviewableControls();
            {0}
        }}", initializers);
            source.Append("}}");

            // Compile the source file.
            string assemblyName = "LivePreview";
            // The options are created with Debug and then replaced through WithOptimizationLevel,
            // so Release applies. The executing assembly is referenced because the generated code
            // uses LivePreviewControl and other types defined in it.
            CSharpCompilation compilation =
                CSharpCompilation.Create(assemblyName,
                    syntaxTrees: new[] { CSharpSyntaxTree.ParseText(source.ToString()) },
                    references: new[]
                        {
                            // 1. System should always be included in the MetadataReference
                            MetadataReference.CreateFromFile(Assembly.Load("System.Runtime").Location),

                            // 2. System.Collections
                            MetadataReference.CreateFromFile(Assembly.Load("System.Collections").Location),

                            // 3. System.Private.CoreLib
                            MetadataReference.CreateFromFile(Assembly.Load("System.Private.CoreLib").Location),

                            // 4. System.ComponentModel.TypeConverter
                            MetadataReference.CreateFromFile(Assembly.Load("System.ComponentModel.TypeConverter").Location),

                            // 5. local assembly because class is defined in here
                            MetadataReference.CreateFromFile(Assembly.GetExecutingAssembly().Location),

                            // runtime classes
                            MetadataReference.CreateFromFile(typeof(Autodesk.AutoCAD.ApplicationServices.Core.Application).Assembly.Location),
                            MetadataReference.CreateFromFile(typeof(Autodesk.AutoCAD.ApplicationServices.Application).Assembly.Location),
                            MetadataReference.CreateFromFile(typeof(Autodesk.AutoCAD
                                .DatabaseServices.DBObject).Assembly.Location)
                        },
                    options: new CSharpCompilationOptions(
                    OutputKind.DynamicallyLinkedLibrary,
                    optimizationLevel: OptimizationLevel.Debug, 
                    allowUnsafe: false).WithOptimizationLevel(OptimizationLevel.Release));

            // Each listed assembly is loaded into this process only to find its file location. A
            // name that cannot be loaded throws here, outside the try below.
            for (int i = 0; i < selectors.Count; i++)
            {
                foreach (AssemblyReference asmset in selectors[i].References)
                {
                    if (String.IsNullOrEmpty(asmset.Assembly) == false)
                        compilation = compilation.AddReferences(
                            MetadataReference.CreateFromFile(Assembly.Load(asmset.Assembly).Location));
                }
            }

            // Using the try catch because incase the dll is loaded, it generates an
            // io exception.
            try
            {
                // Emit writes to memory and the cache path is written only on success. An
                // IOException, such as the file being in use, is swallowed, and the existing
                // library is used.
                MemoryStream emitted = new MemoryStream();
                Microsoft.CodeAnalysis.Emit.EmitResult result = 
                                    compilation.Emit(emitted);
                // A failed compile throws a plain Exception listing every diagnostic. It is not an
                // IOException, so it passes the catch below, leaves LoadContext and does not
                // change the cached library.
                if (!result.Success)
                {
                    StringBuilder errors = new StringBuilder();
                    errors.Append("Error Compiling Expression: ");

                    foreach (Diagnostic diag in result.Diagnostics)
                        errors.AppendFormat("{0}\n", diag.ToString());


                    throw new System.Exception("Error Compiling Expression: " + errors.ToString());
                }
                File.WriteAllBytes(assemblyPath, emitted.ToArray());
            }
            catch (IOException)
            {
                
                // This is raised when the file is loaded in the IDE. Ignore this
            }

        }
        /// <summary>
        /// Writes one Add statement per control into the constructor body. A control named Fill of
        /// type RichPreview, with rule IsOn and delay 200, gives
        /// mPreviewableControls.Add("Fill",new LivePreviewControl("Fill",
        /// Autodesk.AutoCAD.Internal.PreviewControlType.RichPreview, "IsOn", 200)). Values are
        /// inserted without escaping, so they must already be valid inside a C# string literal; a
        /// null Rule becomes an empty string.
        /// </summary>
        static private void GenerateInitializer(StringBuilder initializers, LivePreviewControl[] controls)
        {
            for (int i = 0; i < controls.Length; i++)
            {
                LivePreviewControl s = controls[i];

                initializers.AppendFormat("mPreviewableControls.Add(\"{0}\",new LivePreviewControl(\"{1}\"," +
                                          " Autodesk.AutoCAD.Internal.PreviewControlType.{2}, \"{3}\", {4}));\n",
                    s.Name, s.Name, s.ControlType, s.Rule, s.PreviewDelay);
            }

        }

        /// <summary>
        /// Emits one public bool property per rule, named after the rule, whose getter returns
        /// Content as a C# expression that can use the provider's Selection, ActiveCommands,
        /// SystemVariables and SurfaceRules members. A rule HasCommand with content ActiveCommands
        /// != null yields public bool HasCommand { get { return ActiveCommands != null; } }, which
        /// GetPreviewRule later finds by name.
        /// </summary>
        static private void GenerateProperties(StringBuilder code, LivePreviewRule[] rules)
        {
            for (int i = 0; i < rules.Length; i++)
            {
                LivePreviewRule s = rules[i];
                string ruleName = s.Name;

                code.AppendFormat(@"
                    public bool {0}
                    {{
                        get
                        {{
                            return {1};
                        }}
                    }}", ruleName, s.Content);
            }
        }
    }
}
#endregion
