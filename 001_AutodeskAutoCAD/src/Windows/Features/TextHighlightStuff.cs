/*
 * Turns a character stream with per-character match flags into a WPF inline where matched
 * characters are styled. MatchHighlight feeds each character to TextHighlightBuilder, which
 * buffers consecutive characters of the same kind and flushes them as one run when the kind
 * switches. Highlighted runs are styled by a TextHighlightEffect. The expected order is
 * OnMatchBegin, then OnChar for each character, then OnMatchEnd, and finally GetHighlightResult.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows.Features
{
    internal sealed class TextHighlightEffect
    {
        /// <summary>
        /// Gives a browser-style find highlight: a half-transparent orange background with no font
        /// styling.
        /// </summary>
        public static readonly TextHighlightEffect BrowserLikedEffect = new TextHighlightEffect()
        {
            bold = false,
            italic = false,
            underline = false,
            background = CreateTranslucentBrush(Brushes.Orange, 0.5)
        };

        public static readonly TextHighlightEffect STLikedEffect = new TextHighlightEffect()
        {
            bold = true,
            italic = false,
            underline = false,
        };

        /// <summary>
        /// Brushes.Orange is frozen, so setting its Opacity directly would throw; the clone can be
        /// changed.
        /// </summary>
        private static Brush CreateTranslucentBrush(SolidColorBrush source, double opacity)
        {
            SolidColorBrush brush = source.Clone();
            brush.Opacity = opacity;
            return brush;
        }

        /// <summary>
        /// Wrappers nest in order, so bold plus underline gives Underline(Bold(Run(s))). The
        /// brushes are set on the outermost element.
        /// </summary>
        public Inline HighlightString(string s)
        {
            Inline inline = new Run(s);
            if (bold) inline = new Bold(inline);
            if (italic) inline = new Italic(inline);
            if (underline) inline = new Underline(inline);
            if (background != null) inline.Background = background;
            if (foreground != null) inline.Foreground = foreground;
            return inline;
        }

        public bool bold = true;
        public bool italic = false;
        public bool underline = false;
        public Brush background = null;
        public Brush foreground = null;
    }

    internal sealed class TextHighlightBuilder
    {
        public TextHighlightEffect highlightEffect = new TextHighlightEffect();
        private Span _span = new Span();
        private System.Text.StringBuilder _buf = new System.Text.StringBuilder();
        /// <summary>
        /// Tracks the kind of characters held in _buf, which decides how the buffer is flushed.
        /// </summary>
        private bool _wasHighlight = false;

        public void Reset()
        {
            // A new Span is created so that an Inline returned earlier keeps its content.
            _span = new Span();
            _wasHighlight = false;
            _buf.Clear();
        }

        private void CreateHighlight()
        {
            // An empty buffer adds nothing, which avoids empty runs at the start.
            if (_buf.Length < 1) return;
            string s = _buf.ToString();
            _buf.Clear();
            _span.Inlines.Add(highlightEffect.HighlightString(s));
        }

        private void CreateNormal()
        {
            if (_buf.Length < 1) return;
            string s = _buf.ToString();
            _buf.Clear();
            _span.Inlines.Add(new Run(s));
        }

        public Inline ToInline()
        {
            // Flushes the pending tail as the kind it was collected as.
            if (_wasHighlight) CreateHighlight();
            else CreateNormal();
            return _span;
        }

        public void AppendHighlight(char ch)
        {
            // Example: "ab" normal then "c" highlighted flushes Run("ab") first, then starts
            // buffering "c".
            if (!_wasHighlight)
            {
                CreateNormal();
                _wasHighlight = true;
            }
            _buf.Append(ch);
        }

        public void AppendNormal(char ch)
        {
            if (_wasHighlight)
            {
                CreateHighlight();
                _wasHighlight = false;
            }
            _buf.Append(ch);
        }
    }

    internal sealed class MatchHighlight : Filter.MatchListener
    {
        private TextHighlightBuilder _thb = new TextHighlightBuilder();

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
            // On a failed match the collected characters are discarded, so the result is an empty
            // span.
            if (!matched) _thb.Reset();
        }

        public Inline GetHighlightResult()
        {
            return _thb.ToInline();
        }

        /// <summary>
        /// A new effect applies only to segments flushed after it is set.
        /// </summary>
        public TextHighlightEffect HighlightEffect { get { return _thb.highlightEffect; } set { _thb.highlightEffect = value; } }
    }
}
