using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// A ribbon item that tells when the ribbon clones it, so bindings set on it follow the clone.
    /// </summary>
    internal interface INotifyObjectCloned
    {
        event EventHandler<ObjectClonedEventArgs> ObjectCloned;
    }

    /// <summary>
    /// A value the checkers test.
    /// </summary>
    internal interface IValue
    {
        object Value { get; set; }
    }

    /// <summary>
    /// Tests a value against a text, for bindings such as SelfValidFor[1,2]: true when the value
    /// is one of the comma-separated entries, numbers compared as numbers; verifyNot turns the
    /// answer round.
    /// </summary>
    internal abstract class VerifyBase
    {
        readonly IValue mValue;
        readonly bool mVerifyNot;

        protected VerifyBase(IValue iv, bool bVerifyNot)
        {
            mValue = iv;
            mVerifyNot = bVerifyNot;
        }

        protected object VerifySource(string str)
        {
            return Matches(mValue.Value, str) != mVerifyNot;
        }

        protected virtual bool Matches(object value, string str)
        {
            return str.Split(',').Any(entry => SameValue(value, entry.Trim()));
        }

        protected static bool SameValue(object value, string text)
        {
            if (value == null)
                return string.IsNullOrEmpty(text);
            if (double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out double number)
                && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double other))
                return number == other;
            return string.Equals(Convert.ToString(value, CultureInfo.InvariantCulture), text, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// EqualTo[x] and NotEqualTo[x]: the value compared with the whole text.
    /// </summary>
    internal class EqualityChecker : VerifyBase
    {
        public EqualityChecker(IValue iv, bool bVerifyNot) : base(iv, bVerifyNot)
        {
        }

        public object this[string str] => VerifySource(str);

        protected override bool Matches(object value, string str) => SameValue(value, str);
    }

    /// <summary>
    /// The compiled contextual tab rules (TabEvaluatorFactory).
    /// </summary>
    public interface ITabEvaluator
    {
        IEnumerable<Rule> Rules { get; }

        /// <summary>
        /// The tabs the rules with this trigger select now.
        /// </summary>
        ICollection<string> Evaluate(Rule.TriggerCondition trigger);
    }

    /// <summary>
    /// Shows the ribbon's contextual tabs that the tab rules select, when the selection or a
    /// system variable changes, and makes active the first of them whose rule says so. Started
    /// with the ribbon.
    /// </summary>
    public class SelectionMonitor
    {
        static ITabEvaluator sEvaluator;

        internal static void Start()
        {
            if (sEvaluator != null)
                return;
            sEvaluator = TabEvaluatorFactory.Load();
            if (sEvaluator == null)
                return;
            RibbonServices.AddContextualTabs(sEvaluator.Rules.SelectMany(rule => rule.Tabs));
            Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.CollectionChanged += (sender, e) => Evaluate(Rule.TriggerCondition.Selection);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += (sender, e) => Evaluate(Rule.TriggerCondition.SystemVariable);
        }

        static void Evaluate(Rule.TriggerCondition trigger)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            if (ribbon == null)
                return;
            ICollection<string> selected = sEvaluator.Evaluate(trigger);
            var activating = new HashSet<string>(sEvaluator.Rules.Where(rule => rule.Activate).SelectMany(rule => rule.Tabs));
            RibbonTab active = null;
            foreach (RibbonTab tab in ribbon.Tabs.Where(tab => tab.IsContextualTab))
            {
                tab.IsVisible = selected.Contains(tab.Id);
                if (tab.IsVisible && active == null && activating.Contains(tab.Id))
                    active = tab;
            }
            if (active != null)
                active.IsActive = true;
        }
    }

    /// <summary>
    /// A ribbon drop-down whose items come from a binding; OnInitialized runs once XAML has set it
    /// up.
    /// </summary>
    public class RibbonDataBoundDropDown : RibbonCombo, ISupportInitialize
    {
        public RibbonDataBoundDropDown()
        {
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
            OnInitialized(this, EventArgs.Empty);
        }

        protected virtual void OnInitialized(object sender, EventArgs e)
        {
        }
    }

    /// <summary>
    /// The start tab (the new tab page).
    /// </summary>
    internal static class NewTabPageUtil
    {
        /// <summary>
        /// Shows the start tab; false when the host has it turned off (STARTMODE 0).
        /// </summary>
        public static bool SwitchToStartPage()
        {
            if (Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("STARTMODE") ?? 1) == 0)
                return false;
            Utils.ActivateStartTab();
            return true;
        }
    }

    /// <summary>
    /// A value the user gives as text, to be read in a unit type (a distance, an angle, ...).
    /// </summary>
    internal class Expression
    {
        public Expression(string text, UnitType unitType)
        {
            Text = text;
            UnitType = unitType;
        }

        public string Text { get; }

        public UnitType UnitType { get; }
    }

    /// <summary>
    /// A text box for a value that may be an expression: it shows the expression, and turns typed
    /// text back into one of the box's unit type.
    /// </summary>
    internal class ExpressionTextBox : TextBox
    {
        public Expression Expression { get; set; }

        /// <summary>
        /// Set while the text is the user's, not yet formatted from the expression.
        /// </summary>
        public new bool TextChanged { get; set; }

        public ExpressionTextBox()
        {
            DataContext = this;
            base.TextChanged += (sender, e) => TextChanged = true;
        }

        public string ConvertToString(Expression expression)
        {
            return expression?.Text ?? string.Empty;
        }

        public static Expression ConvertFromString(string text, UnitType unitType)
        {
            return new Expression(text, unitType);
        }
    }

    /// <summary>
    /// COLORTHEME (0 dark, 1 light) as the background colour of gallery images.
    /// </summary>
    internal class ColorThemeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool light = value != null && System.Convert.ToInt32(value, CultureInfo.InvariantCulture) == 1;
            return light ? System.Windows.Media.Color.FromRgb(245, 245, 245) : System.Windows.Media.Color.FromRgb(59, 68, 83);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A colour as the named value colour lists hold: the list's entry for that colour, or the
    /// colour itself when the list has none.
    /// </summary>
    internal class ColorToNamedValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var color = value as Autodesk.AutoCAD.Colors.Color;
            if (color == null)
                return null;
            foreach (object item in Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Colors)
            {
                if (item is Autodesk.AutoCAD.Windows.Data.INamedValue named && color.Equals(named.Value))
                    return named;
            }
            return color;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as Autodesk.AutoCAD.Windows.Data.INamedValue)?.Value ?? value;
        }
    }

    /// <summary>
    /// The colour theme the ribbon's images follow (COLORTHEME), changing with it.
    /// </summary>
    internal class ObservableThemedImageSource : INotifyPropertyChanged
    {
        public static ObservableThemedImageSource Instance { get; } = new ObservableThemedImageSource();

        ObservableThemedImageSource()
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += (sender, e) =>
            {
                if (string.Equals(e.Name, "COLORTHEME", StringComparison.OrdinalIgnoreCase))
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentTheme)));
            };
        }

        public ColorThemeEnum CurrentTheme =>
            Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("COLORTHEME") ?? 0) == 1
                ? ColorThemeEnum.ColorThemeEnum_Light : ColorThemeEnum.ColorThemeEnum_Dark;

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
