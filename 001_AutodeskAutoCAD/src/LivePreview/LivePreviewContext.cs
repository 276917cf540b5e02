/*
 * Root object of a *LivePreviewContext.xaml file: it gathers assembly references, rules and
 * controls, and its Ordering decides which context wins when PreviewContextService merges
 * same-named entries. The lists are created in the constructor, so XAML content adds to them
 * rather than replacing them.
 */
using System.Collections.Generic;

namespace Autodesk.AutoCAD.LivePreview
{
    // Class to Represent LivePreviewContext File
    public class LivePreviewContext
    {
        // Constructor
        public LivePreviewContext()
            : base()
        {
            Rules = new List<LivePreviewRule>();
            m_refs = new List<AssemblyReference>();
            Controls = new List<LivePreviewControl>();
        }

        List<AssemblyReference> m_refs;
 
        public List<AssemblyReference> References
        {
            get
            {
                return m_refs;
            }
        }

 
        public List<LivePreviewRule> Rules
        {
            get;
            private set;
        }

        public List<LivePreviewControl> Controls
        {
            get;
            private set;
        }

        public int Ordering { get; set; }


    }
}
