/*
 * An observable list of WPF Color values, so a palette can be declared in XAML and bound lists see
 * added or removed colors.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace ColorControl
{
    public class Colors : ObservableCollection<Color>
    {
    }
}
