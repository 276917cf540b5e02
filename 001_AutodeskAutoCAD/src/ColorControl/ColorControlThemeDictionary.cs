/*
 * Maps theme names to themes; the theme manager looks up the "Dark" and "Light" keys.
 */
using System.Collections.Generic;

namespace ColorControl
{
    public class ColorControlThemeDictionary : Dictionary<string, ColorControlTheme>
    {
    }
}
