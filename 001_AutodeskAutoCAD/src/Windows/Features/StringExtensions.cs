/*
 * Matches a string against a shell-style wildcard by converting the wildcard into an anchored
 * regular expression.
 */
using System.Text.RegularExpressions;

namespace Autodesk.AutoCAD.Windows.Features
{
    public static class StringExtensions
    {
        static public bool Glob(this string str, string wildcard)
        {
            // Example: "a?.dwg" escapes to "a\?\.dwg", then becomes "^a.\.dwg$".
            string finalRegex = "^" + Regex.Escape(wildcard).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            Regex shellMatcher = new Regex(finalRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return (shellMatcher.IsMatch(str));
        }
    }
}
