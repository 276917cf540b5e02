/*
 * Tests a text against a user pattern by one of three methods and can report each character of the
 * text to a listener, marked as matched or not. Match wraps the chosen method in OnMatchBegin and
 * OnMatchEnd(result), so a listener can reset its state and discard the output of a failed
 * attempt. Contain and Fuzz ignore case and report characters in text order. The wildcard method
 * hands off to StringExtensions.Glob and sends the listener no character calls.
 */
using System;

namespace Autodesk.AutoCAD.ViewModel.SysvarMonitor
{
    internal sealed class SysvarFilter
    {
        public enum Method
        {
            Contain,
            Wildchar, //*,?
            Fuzz      //"CIN": C...*...I...*...N
        }

        public interface MatchListener
        {
            void OnMatchBegin();
            void OnChar(char ch, bool matched);
            void OnMatchEnd(bool matched);
        }

        /// <summary>
        /// The caller sets this before calling Match. It starts empty.
        /// </summary>
        public string pattern = "";

        public bool Match(string text, Method method, MatchListener lis)
        {
            if(lis != null)
                lis.OnMatchBegin();

            bool rv = false;
            switch (method)
            {
                case Method.Contain:
                    rv = MatchByContain(text, lis);
                    break;

                case Method.Wildchar:
                    rv = MatchByWildcard(text, lis);
                    break;

                case Method.Fuzz:
                    rv = MatchByFuzz(text, lis);
                    break;
            }

            if(lis != null)
                lis.OnMatchEnd(rv);

            return rv;
        }

        //empty pattern matches anything
        private bool MatchByContain(string text, MatchListener lis)
        {
            // Only the first occurrence counts. The text is then reported in three sweeps: before,
            // inside and after it. For example, "ang" in "ANGBASE" gives index 0, so A, N and G
            // are matched and B, A, S and E are not.
            int index = text.IndexOf(pattern, StringComparison.OrdinalIgnoreCase);
            if (index < 0)
                return false;

            if (lis != null)
            {
                int i = 0;
                for (; i < index; i++)
                    lis.OnChar(text[i], false);

                for(; i < index + pattern.Length; i++)
                    lis.OnChar(text[i], true);
                
                for(; i < text.Length; i++)
                    lis.OnChar(text[i], false);
            }
            return true;
        }

        private bool MatchByWildcard(string text, MatchListener lis)
        {
            return StringExtensions.Glob(text, pattern);
        }

        private bool MatchByFuzz(string text, MatchListener lis)
        {
            // i only moves forward, so pattern characters must appear in order, with any number of
            // characters between them.
            int i = 0, j = text.Length;
            foreach(char chp in pattern)
            {
                //trim whitespace from pattern
                if (char.IsWhiteSpace(chp))
                    continue;

                //match chp
                bool bPatternMatched = false;
                while (i < j)
                {
                    char cht = text[i++];
                    bool m = char.ToLower(cht) == char.ToLower(chp); 

                    if(lis != null)
                        lis.OnChar(cht, m);

                    if (m)
                    {
                        bPatternMatched = true;
                        break;
                    }
                }
                // A pattern character that is never found ends the match here, after the scanned
                // characters were already reported.
                if(!bPatternMatched)
                    return false;
            }

            //pattern all matched, pass rest text segment as unmatched
            if(lis != null)
            {
                // Characters after the last matched one are reported so the listener still
                // receives the whole text, such as P, U and T in the example above.
                while(i < j)
                    lis.OnChar(text[i++], false);
            }
            return true;
        }
    }
}
