/*
 * Maps an enum value to a bool or Visibility by comparing it with the enum member named in the
 * converter parameter, and maps a true state back to that member. Convert first checks that the
 * value is a defined member, or, for a flags enum, that every name in its text form is defined.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel;

internal class EnumToBooleanConverter : IValueConverter
{
    public bool InvertBoolean { get; set; }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        bool hasFlags = value != null && value.GetType().GetCustomAttributes<FlagsAttribute>(true).Any();
        bool isVisibility = targetType == typeof(Visibility);
        bool result = false;

        string parameterString = parameter?.ToString();

        if (value != null && parameterString != null)
        {
            bool isDefined = true;
            if (hasFlags)
            {
                // A combined flags value prints as member names joined by commas; a bit pattern
                // with no matching name prints as a number, which fails IsDefined.
                string[] valueFlags = value.ToString().Split(',');
                foreach (var flag in valueFlags)
                {
                    isDefined &= Enum.IsDefined(value.GetType(), flag.Trim());
                }
            }
            else
            {
                isDefined = Enum.IsDefined(value.GetType(), value);
            }

            if (isDefined)
            {
                object parameterValue = Enum.Parse(value.GetType(), parameterString);

                // For flags, HasFlag is true when every bit of the parameter is set in the value;
                // InvertBoolean flips either result.
                result = hasFlags
                    ? ((value as Enum).HasFlag(parameterValue as Enum) ^ InvertBoolean)
                    : (parameterValue.Equals(value) ^ InvertBoolean);

                if (isVisibility)
                {
                    return result
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                }

                return result;
            }
        }

        return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (targetType == typeof(Visibility))
        {
            return DependencyProperty.UnsetValue;
        }

        // Only a true state after inversion maps to the parameter's member; otherwise UnsetValue
        // is returned, so no value is written back.
        if ((bool)value ^ InvertBoolean)
        {
            if (parameter is not string parameterString)
            {
                return DependencyProperty.UnsetValue;
            }

            return Enum.Parse(targetType, parameterString);
        }

        return DependencyProperty.UnsetValue;
    }
}
