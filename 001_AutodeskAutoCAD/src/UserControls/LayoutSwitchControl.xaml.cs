using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.AutoCAD.ViewModel.LayoutSwitch;

namespace Autodesk.AutoCAD.UserControls
{
    /// <summary>
    /// The layout tab bar: a tab for each layout its LayoutTabsData shows; choosing a tab makes
    /// that layout current, and a double click renames it; a name the rules refuse is told and
    /// the tab stays in edit mode.
    /// </summary>
    public partial class LayoutSwitchControl : UserControl
    {
        /// <summary>
        /// A tab's margins and padding around its title.
        /// </summary>
        const double TabPadding = 24;

        public LayoutSwitchControl()
        {
            InitializeComponent();
            DataContext = new LayoutTabsData();
        }

        /// <summary>
        /// The title takes the click, so the tab is selected here.
        /// </summary>
        void OnTabClick(object sender, RoutedEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is LayoutData data)
                data.IsSelected = true;
        }

        void OnValidationHasError(object sender, ValidationErrorEventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(e.Message);
        }

        /// <summary>
        /// The width a tab with this title takes.
        /// </summary>
        public static double GetTabItemWidth(string title)
        {
            var text = new FormattedText(title ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                SystemFonts.MessageFontSize, Brushes.Black, 1.0);
            return text.WidthIncludingTrailingWhitespace + TabPadding;
        }
    }
}
