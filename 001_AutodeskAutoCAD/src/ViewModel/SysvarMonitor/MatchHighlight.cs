/*
 * Turns the per-character match reports of a system-variable filter into a WPF Span in which
 * matched characters carry a highlight style. MatchHighlight receives OnMatchBegin, OnChar and
 * OnMatchEnd calls and passes each character on to TextHighlightBuilder. The builder groups
 * consecutive characters of the same kind into one inline, and TextHighlightEffect decides how
 * highlighted groups look. GetHighlightResult flushes the last group and returns the span, which
 * is empty after a failed match.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Autodesk.AutoCAD.ViewModel.SysvarMonitor
{
    internal sealed class TextHighlightEffect
    {
        public static readonly TextHighlightEffect STLikedEffect;
        public static readonly TextHighlightEffect BrowserLikedEffect;

        public Brush background;
        public Brush foreground;
        /// <summary>
        /// Bold is on by default, so a plain new effect, such as the builder's default, renders
        /// matches bold.
        /// </summary>
        public bool bold = true;
        public bool italic;
        public bool underline;

        /// <summary>
        /// Each enabled style wraps the previous inline in the order Bold, Italic, Underline, and
        /// the brushes go on the outermost element. For example, bold plus underline gives
        /// Underline(Bold(Run)).
        /// </summary>
        public Inline HighlightString(string s)
        {
            Inline rv = new Run(s);
            if (bold)
                rv = new Bold(rv);
            if (italic)
                rv = new Italic(rv);
            if (underline)
                rv = new Underline(rv);

            if (background != null)
                rv.Background = background;

            if (foreground != null)
                rv.Foreground = foreground;

            return rv;
        }

        static TextHighlightEffect()
        {
            STLikedEffect = new TextHighlightEffect() { bold = true, italic = false, underline = false };

            // Predefined brushes are frozen, so the orange brush is cloned before its opacity is
            // changed.
            var b = Brushes.Orange.Clone();
            b.Opacity = .5;
            BrowserLikedEffect = new TextHighlightEffect() { bold = false, italic = false, underline = false, background = b };
        }
    }

    internal sealed class TextHighlightBuilder
    {
        /// <summary>
        /// Public and shared through MatchHighlight.HighlightEffect, so callers can swap the style
        /// between matches.
        /// </summary>
        public TextHighlightEffect highlightEffect = new TextHighlightEffect();

        private Span _span = new Span();
        /// <summary>
        /// True when the buffered characters are highlighted. It decides which flush runs on the
        /// next state change or in ToInline.
        /// </summary>
        private bool _wasHighlight = false;
        System.Text.StringBuilder _buf = new System.Text.StringBuilder();

        public void Reset()
        {
            // A new Span is assigned instead of clearing the old one, so a span returned earlier
            // by ToInline keeps its content.
            _span = new Span();
            _wasHighlight = false;
            _buf.Clear();
        }

        private void CreateHighlight()
        {
            // Skips empty buffers, so no empty Run is added, for example when the first character
            // is already highlighted.
            if (_buf.Length < 1)
                return;

            var str = _buf.ToString();
            _buf.Clear();

            _span.Inlines.Add(highlightEffect.HighlightString(str));
        }

        private void CreateNormal()
        {
            if (_buf.Length < 1)
                return;

            var str = _buf.ToString();
            _buf.Clear();

            _span.Inlines.Add(new Run(str));
        }

        public Inline ToInline()
        {
            // Flushes the trailing group, which has not been written yet because no state change
            // followed it.
            if (_wasHighlight)
                CreateHighlight();
            else
                CreateNormal();

            return _span;
        }

        public void AppendHighlight(char ch)
        {
            // A switch from normal to highlighted flushes the pending normal text first. For
            // example, "ab" followed by a highlighted "c" adds Run("ab") before "c" is buffered.
            if (!_wasHighlight)
            {
                CreateNormal();
                _wasHighlight = true;
            }
            _buf.Append(ch);
        }

        public void AppendNormal(char ch)
        {
            if(_wasHighlight)
            {
                CreateHighlight();
                _wasHighlight = false;
            }
            _buf.Append(ch);
        }
    }

    internal sealed class MatchHighlight : SysvarFilter.MatchListener
    {
        TextHighlightBuilder _thb = new TextHighlightBuilder();

        public TextHighlightEffect HighlightEffect
        {
            get { return _thb.highlightEffect; }
            set { _thb.highlightEffect = value; }
        }

        public void OnMatchBegin()
        {
            _thb.Reset();
        }

        public void OnChar(char ch, bool matched)
        {
            if (matched)
                _thb.AppendHighlight(ch);
            else
                _thb.AppendNormal(ch);
        }

        public void OnMatchEnd(bool matched)
        {
            // A failed match throws away its output, because fuzzy matching may already have
            // reported characters before it gave up.
            if(!matched)
                _thb.Reset();
        }

        public Inline GetHighlightResult()
        {
            return _thb.ToInline();
        }
    }

}
