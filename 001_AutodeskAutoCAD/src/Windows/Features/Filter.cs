namespace Autodesk.AutoCAD.Windows.Features
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Filter that supports both wildcard and fuzz matching.
    /// </summary>
    sealed class Filter
    {
        /// <summary>
        /// string pattern.
        /// </summary>
        public string pattern = "";

        /// <summary>
        /// Match method enumeration.
        /// </summary>
        public enum Method
        {
            /// <summary>
            /// Contain match method.
            /// </summary>
            Contain,
            /// <summary>
            /// Wildchar match method.
            /// </summary>
            Wildchar,
            /// <summary>
            /// Fuzz match method.
            /// </summary>
            Fuzz
        };

        /// <summary>
        /// Interface supports Filter match callback.
        /// </summary>
        public interface MatchListener
        {
            /// <summary>
            /// Begin match.
            /// </summary>
            void OnMatchBegin();
            /// <summary>
            /// Get character in matched string with whether or not this character  is matched
            /// </summary>
            /// <param name="ch"></param>
            /// <param name="matched"></param>
            void OnChar(char ch, bool matched);
            /// <summary>
            /// End match.
            /// </summary>
            /// <param name="matched"></param>
            void OnMatchEnd(bool matched);
        }

        /// <summary>
        /// search the text's pattern in the text string using method
        /// </summary>
        /// <param name="text"></param>
        /// <param name="method"></param>
        /// <param name="lis"></param>
        /// <returns></returns>
        public bool Match(string text, Method method, MatchListener lis)
        {
            if (lis != null)
                lis.OnMatchBegin();

            bool matched = false;

            switch (method)
            {
                case Method.Contain:
                    matched = MatchByContain(text, lis);
                    break;
                case Method.Wildchar:
                    matched = MatchByWildcard(text, lis);
                    break;
                case Method.Fuzz:
                    matched = MatchByFuzz(text, lis);
                    break;
            }

            if (lis != null)
                lis.OnMatchEnd(matched);

            return matched;
        }

        /// <summary>
        /// search the text's pattern in the text string using a plain text search method
        /// </summary>
        /// <param name="text"></param>
        /// <param name="lis"></param>
        /// <returns></returns>
        private bool MatchByContain(string text, MatchListener lis)
        {
            // Case-insensitive ordinal search; only the first occurrence is reported to the
            // listener.
            int offset = text.IndexOf(this.pattern, StringComparison.OrdinalIgnoreCase);
            if (offset < 0)
                return false;

            if (lis != null)
            {
                // Characters are reported in three runs: before, inside and after the match, each
                // exactly once.
                int i = 0;
                for (; i < offset; i++)
                    lis.OnChar(text[i], false);

                for (; i < offset + this.pattern.Length; i++)
                    lis.OnChar(text[i], true);

                for (; i < text.Length; i++)
                    lis.OnChar(text[i], false);
            }

            return true;
        }

        /// <summary>
        /// search the text's pattern in the text string using the wildcard method
        /// </summary>
        /// <param name="text"></param>
        /// <param name="lis"></param>
        /// <returns></returns>
        private bool MatchByWildcard(string text, MatchListener lis)
        {
            // The listener gets no OnChar calls in wildcard mode.
            return text.Glob(this.pattern);
        }

        /// <summary>
        /// search the text's pattern in the text string using an exact search method
        /// </summary>
        /// <param name="text"></param>
        /// <param name="lis"></param>
        /// <returns></returns>
        private bool MatchByFuzz(string text, MatchListener lis)
        {
            int text_marker = 0;
            int text_length = text.Length;

            foreach (char ch in this.pattern)
            {
                if (char.IsWhiteSpace(ch))
                    continue;

                bool found = false;
                while (text_marker < text_length)
                {
                    char ch1 = text[text_marker++];
                    // Each character is lowercased on its own, so culture-sensitive case rules for
                    // whole strings do not apply.
                    bool matched = (char.ToLower(ch1) == char.ToLower(ch));
                    if (lis != null)
                        lis.OnChar(ch1, matched);

                    if (matched)
                    {
                        found = true;
                        break;
                    }
                }

                // On failure the listener has already received every remaining text character, and
                // nothing is sent twice.
                if (!found)
                    return false;
            }

            if (lis != null)
            {
                // On success the rest of the text is reported as unmatched, so each character is
                // reported exactly once.
                while (text_marker < text_length)
                    lis.OnChar(text[text_marker++], false);
            }

            return true;
        }
    }
}
