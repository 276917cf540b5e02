// Stand-in for the CAD host's Autodesk.AutoCAD.EditorInput namespace: the command line editor.
using System;

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        // No command runs in the stand-in between typed lines.
        public bool IsQuiescent => true;

        public void WriteMessage(string message)
        {
            Console.WriteLine(message);
        }
    }

    // The host's live-preview engine: it applies a previewed value to its target and takes it
    // back at the end. The stand-in applies nothing; it only holds the current preview.
    public static class LivePreview
    {
        public static Internal.ILivePreviewAble Current { get; private set; }
        public static bool IsPreviewRecording() => false;

        public static bool BeginPreview(Internal.ILivePreviewAble previewable)
        {
            Current = previewable;
            return true;
        }

        public static void EndPreview() { Current = null; }
    }
}
