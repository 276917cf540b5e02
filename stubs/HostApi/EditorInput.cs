// Stand-in for the CAD host's Autodesk.AutoCAD.EditorInput namespace: the command line editor and
// the live-preview engine. The editor's prompts read the next line typed at the host's command
// line (standard input); the end of the input cancels them. An empty answer takes a prompt's
// default when it has one.
using System;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { OK, Cancel, Error }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string text) { Status = status; StringResult = text; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class PromptStringOptions
    {
        public PromptStringOptions(string message) { Message = message; }
        public string Message { get; set; }
        public string DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        public bool AppendKeywordsToMessage { get; set; }
    }

    // A prompt for one of the keywords; an answer matches a keyword when it starts it.
    public class PromptKeywordOptions
    {
        public PromptKeywordOptions(string messageAndKeywords, string globalKeywords)
        {
            Message = messageAndKeywords;
            Keywords = globalKeywords.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }
        public string Message { get; }
        public string[] Keywords { get; }
    }

    public class Editor
    {
        private static string ReadAnswer(string message)
        {
            Console.Write(message + ": ");
            return Console.In.ReadLine();
        }

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));

        public PromptResult GetString(PromptStringOptions options)
        {
            string answer = ReadAnswer(options.Message);
            if (answer == null) return new PromptResult(PromptStatus.Cancel, null);
            if (answer.Length == 0 && options.UseDefaultValue) answer = options.DefaultValue;
            return new PromptResult(PromptStatus.OK, answer);
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            string answer = ReadAnswer(options.Message);
            if (answer == null) return new PromptResult(PromptStatus.Cancel, null);
            foreach (string keyword in options.Keywords)
            {
                if (answer.Length > 0 && keyword.StartsWith(answer, StringComparison.OrdinalIgnoreCase)) return new PromptResult(PromptStatus.OK, keyword);
            }
            return new PromptResult(PromptStatus.Error, answer);
        }

        // No command runs in the stand-in between typed lines.
        public bool IsQuiescent => true;

        public void WriteMessage(string message)
        {
            Console.WriteLine(message);
        }

        public void WriteMessage(string format, params object[] args) => WriteMessage(string.Format(format, args));
    }

    // The host's live-preview engine: it applies a previewed value to its target and takes it
    // back at the end. The stand-in applies nothing: no preview is ever recording, and a preview
    // begins and ends with nothing to take back.
    public static class LivePreview
    {
        public static bool IsPreviewRecording() => false;
        public static bool BeginPreview(Internal.ILivePreviewAble previewable) => true;
        public static void EndPreview() { }
    }
}
