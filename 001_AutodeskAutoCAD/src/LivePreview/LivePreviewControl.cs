/*
 * Data types read from LivePreviewContext XAML: a control entry with a name, type, rule and delay,
 * a rule whose text is a C# expression, and an assembly reference. PreviewContextService compiles
 * these into the generated provider.
 */
using System.ComponentModel;
using System.Windows.Markup;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.LivePreview 
{
    public class LivePreviewControl : ILivePreviewControl, IPreviewContext
    {
        // Default Constructor
        public LivePreviewControl()
        {
            // Sets ControlType to RichPreview
            ControlType = PreviewControlType.RichPreview;
            // Sets PreviewDelay to -1
            PreviewDelay = -1;
        }

        /// <summary>
        /// The generated provider's constructor calls this overload, passing each merged control's
        /// values back as literals.
        /// </summary>
        public LivePreviewControl(string controlName, PreviewControlType flag, string rule, short delay)
        {
            Name = controlName;
            ControlType = flag;
            Rule = rule;
            PreviewDelay = delay;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public PreviewControlType ControlType { get; set; }

        public string Rule { get; set; }

        public short PreviewDelay { get; set; }
    }

    /// <summary>
    /// Makes an element's inner text its Content, which is pasted as the body of a generated bool
    /// property.
    /// </summary>
    [ContentProperty("Content")]
    public class LivePreviewRule : IPreviewContext
    {
        // Constructor
        public LivePreviewRule()
        {
        }

        public string Content { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    public class AssemblyReference
    {
        public AssemblyReference()
        {
        }

        public string Namespace { get; set; }
        public string Assembly { get; set; }
    }
}
