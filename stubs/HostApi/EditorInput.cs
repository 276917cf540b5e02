// Stand-in for the CAD host's Autodesk.AutoCAD.EditorInput namespace: the command line editor.
using System;

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        public void WriteMessage(string message)
        {
            Console.WriteLine(message);
        }
    }
}
