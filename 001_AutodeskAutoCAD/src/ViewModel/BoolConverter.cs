using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Autodesk.AutoCAD.ViewModel;

/// <summary>
/// Converts well-known boolean values, like <see cref="Enum"/> and <see cref="bool"/>
/// to <see cref="bool"/>, <see cref="Visibility"/> or <see cref="Visibility.Hidden"/>,
/// optionally with a custom unset value.<br/>
///
/// Also converts multiple values to a <see cref="bool"/>, by combining the values with
/// <see cref="CombineMode.And"/>, <see cref="CombineMode.Or"/> or <see cref="CombineMode.Xor"/>.
/// </summary>
internal sealed class BoolConverter : MarkupExtension, IValueConverter, IMultiValueConverter
{
    /// <summary>
    /// Defines the return type of <see cref="Convert(object, Type, object, CultureInfo)"/>.
    /// </summary>
    public enum TargetType
    {
        /// <summary>
        /// Returns <see cref="bool"/>.
        /// </summary>
        Bool,
        /// <summary>
        /// Returns <see cref="Visibility"/>.
        /// </summary>
        Visibility,
        /// <summary>
        /// Returns <see cref="Visibility"/>.
        /// </summary>
        VisibilityHidden,
    }

    /// <summary>
    /// Defines how the values are combined by
    /// <see cref="Convert(object?[], Type, object, CultureInfo)"/>.
    /// </summary>
    public enum CombineMode
    {
        /// <summary>
        /// Performs a and operation, like <see langword="&"/>.
        /// </summary>
        And,
        /// <summary>
        /// Performs an or operation, like <see langword="|"/>.
        /// </summary>
        Or,
        /// <summary>
        /// Performs an exclusive or operation, like <see langword="^"/>.
        /// </summary>
        Xor,
    }

    /// <summary>
    /// Defines how <see langword="string"/>s are compared.
    /// </summary>
    public enum StringMode
    {
        /// <summary>
        /// Null makes every string, empty or not, count as true, since only a null reference
        /// reaches the null branch.
        /// </summary>
        Null,
        NullOrEmpty,
        NullOrWhiteSpace,
        /// <summary>
        /// Parses the <see langword="string"/> as a <see cref="bool"/>.
        /// </summary>
        Parse,
    }

    #region Public properties
    /// <summary>
    /// Gets or sets the requested <see cref="bool"/> representation.
    /// Default is <see cref="TargetType.Bool"/>.
    /// </summary>
    public TargetType Target
    {
        // Each setter ignores writes once Sealed is set, so the shared static instances keep their
        // configuration even if markup assigns to them.
        get => _target;
        set {
            if (Sealed) return;
            _target = value;
        }
    }

    /// <summary>
    /// Gets or sets how multi values are combined.
    /// Default is <see cref="CombineMode.And"/>.
    /// </summary>
    public CombineMode Combine
    {
        get => _combine;
        set {
            if (Sealed) return;
            _combine = value;
        }
    }

    /// <summary>
    /// Gets or sets how <see langword="string"/>s are considered.
    /// Default is <see cref="StringMode.NullOrEmpty"/>.
    /// </summary>
    public StringMode String
    {
        get => _string;
        set {
            if (Sealed) return;
            _string = value;
        }
    }

    /// <summary>
    /// Gets or sets the return value for unset value.
    /// Default is <see langword="false"/>, <see langword="null"/> sets return value
    /// to <see cref="DependencyProperty.UnsetValue"/>.
    /// </summary>
    public bool? UnsetValue
    {
        get => _unsetValue;
        set {
            if (Sealed) return;
            _unsetValue = value;
        }
    }

    /// <summary>
    /// Gets or sets whether the return value is inverted.
    /// Default is <see langword="false"/>.
    /// </summary>
    public bool Invert
    {
        get => _invert;
        set {
            if (Sealed) return;
            _invert = value;
        }
    }
    #endregion
    #region Private fields
    /// <summary>
    /// This field has a non-default start value, so unset inputs give false unless UnsetValue
    /// is changed; null passes the unset marker through unchanged.
    /// </summary>
    private bool? _unsetValue = false;
    private TargetType _target;
    private CombineMode _combine;
    private StringMode _string = StringMode.NullOrEmpty;
    private bool _invert;

    /// <summary>
    /// Gets whether the settings of the converter can no longer be changed.
    /// </summary>
    private bool Sealed { get; init; }
    #endregion

    #region Default converters
    /// <summary>
    /// Converters that converts to <see cref="bool"/>, that combines
    /// multiple values with or.
    /// </summary>
    public static BoolConverter BoolOr { get; } = new()
    {
        Combine = CombineMode.Or,
        Sealed = true,
    };

    /// <summary>
    /// Converters that converts to <see cref="bool"/>, that combines
    /// multiple values with and.
    /// </summary>
    public static BoolConverter BoolAnd { get; } = new()
    {
        Combine = CombineMode.And,
        Sealed = true,
    };

    /// <summary>
    /// Converters that converts to <see cref="Visibility"/>, that combines
    /// multiple values with or.
    /// </summary>
    public static BoolConverter VisibilityOr { get; } = new()
    {
        Target = TargetType.Visibility,
        Combine = CombineMode.Or,
        Sealed = true,
    };

    /// <summary>
    /// Converters that converts to <see cref="Visibility"/>, that combines
    /// multiple values with and.
    /// </summary>
    public static BoolConverter VisibilityAnd { get; } = new()
    {
        Target = TargetType.Visibility,
        Combine = CombineMode.And,
        Sealed = true,
    };

    /// <summary>
    /// Converters that converts to <see cref="bool"/>, that combines
    /// multiple values with or, and inverts the combined value.
    /// </summary>
    public static BoolConverter InvertBoolOr { get; } = new()
    {
        Invert = true,
        Combine = CombineMode.Or,
        Sealed = true,
    };

    /// <summary>
    /// Converters that converts to <see cref="bool"/>, that combines
    /// multiple values with and, and inverts the combined value.
    /// </summary>
    public static BoolConverter InvertBoolAnd { get; } = new()
    {
        Invert = true,
        Combine = CombineMode.And,
        Sealed = true,
    };

    /// <summary>
    /// Converters that converts to <see cref="Visibility"/>, that combines
    /// multiple values with or, and inverts the combined value.
    /// </summary>
    public static BoolConverter InvertVisibilityOr { get; } = new()
    {
        Invert = true,
        Target = TargetType.Visibility,
        Combine = CombineMode.Or,
        Sealed = true,
    };

    /// <summary>
    /// Converters that converts to <see cref="Visibility"/>, that combines
    /// multiple values with and, and inverts the combined value.
    /// </summary>
    public static BoolConverter InvertVisibilityAnd { get; } = new()
    {
        Invert = true,
        Target = TargetType.Visibility,
        Combine = CombineMode.And,
        Sealed = true,
    };
    #endregion

    /// <summary>
    /// A public parameterless constructor lets markup create configurable instances; the sealed
    /// presets come from the static properties.
    /// </summary>
    public BoolConverter()
    {
    }

    /// <summary>
    /// Converts a source value to the <see cref="Target"/> type,
    /// optionally with <see cref="UnsetValue"/>, with <see cref="Invert"/> applied.
    /// </summary>
    /// <param name="value">The source value.</param>
    /// <param name="targetType">Not used.</param>
    /// <param name="parameter">Not used.</param>
    /// <param name="culture">
    /// The culture to use in the converter.
    /// </param>
    public object? Convert(object? value,
                           Type targetType,
                           object? parameter,
                           CultureInfo culture)
    {
        // A non-bool result is the unset marker passed through untouched, so Invert and Target are
        // applied only to real booleans.
        object? i = Convert(value, culture);
        return i is bool boolean ? Convert(boolean) : i;
    }

    /// <summary>
    /// Combines source values using <see cref="Combine"/>
    /// to the <see cref="Target"/> type,
    /// optionally with <see cref="UnsetValue"/>, with <see cref="Invert"/> applied.
    /// </summary>
    /// <param name="values">
    /// The source values produced when the binding engine calls OneWay
    /// on a multiple binding.
    /// </param>
    /// <param name="targetType">Not used.</param>
    /// <param name="parameter">Not used.</param>
    /// <param name="culture">
    /// The culture to use in the converter.
    /// </param>
    public object? Convert(object?[]? values,
                           Type targetType,
                           object? parameter,
                           CultureInfo culture)
    {
        // A null or empty array yields the unset marker rather than the result of an empty And or
        // Or.
        if (values?.Length is not > 0) return DependencyProperty.UnsetValue;
        switch (Combine)
        {
            // And stops at the first false, and Or at the first true, so later unset values are
            // not seen; an unset value before that point is returned as is.
            case CombineMode.And:
                foreach (object? i in values)
                {
                    object? j = Convert(i, culture);
                    if (j is not bool boolean) return j;
                    if (!boolean) return Convert(false);
                }
                return Convert(true);

            case CombineMode.Or:
                foreach (object? i in values)
                {
                    object? j = Convert(i, culture);
                    if (j is not bool boolean) return j;
                    if (boolean) return Convert(true);
                }
                return Convert(false);

            // Xor starts from the first value and folds the rest in, so it is true when an odd
            // number of values are true, for example true, true, true gives true.
            case CombineMode.Xor:
                {
                    object? v = Convert(values[0], culture);
                    if (v is not bool boolean) return v;
                    // The range values[1..] allocates a new array each call; a single value gives
                    // an empty range and returns that value.
                    foreach (object? i in values[1..])
                    {
                        object? j = Convert(i, culture);
                        if (j is not bool k) return j;
                        boolean ^= k;
                    }
                    return Convert(boolean);
                }
            default:
                throw Combine.InvalidEnum(nameof(Combine));
        }
    }

    /// <summary>
    /// Applies <see cref="UnsetValue"/>, converts to <see cref="bool"/>,
    /// and applies <see cref="Invert"/>.
    /// </summary>
    /// <param name="value">The source value.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    private object? Convert(object? value, CultureInfo culture)
    {
        // Both WPF marker objects are compared by reference because they are singletons, and they
        // must be checked before the switch would treat them as ordinary objects.
        if (ReferenceEquals(value, DependencyProperty.UnsetValue) ||
            ReferenceEquals(value, Binding.DoNothing))
        {
            return UnsetValue ?? value;
        }

        switch (value)
        {
            case null:
                return false;
            case bool boolean:
                return boolean;
            // This case comes before string and IConvertible, so any type that implements
            // IEquatable<bool> is judged by Equals(true) and never by parsing.
            case IEquatable<bool> b1:
                try
                {
                    return b1.Equals(true);
                }
                catch
                {
                    return false;
                }
            // With Parse, strings fall through to IConvertible, so "True" or "false" parse, and
            // any other text throws inside ToBoolean and becomes false.
            case string @string when String is not StringMode.Parse:
                return String switch
                {
                    StringMode.Null => true,
                    StringMode.NullOrEmpty => !string.IsNullOrEmpty(@string),
                    StringMode.NullOrWhiteSpace => !string.IsNullOrWhiteSpace(@string),
                    _ => throw String.InvalidEnum(nameof(String)),
                };
            // Numbers convert as non-zero is true; types that cannot convert, such as DateTime,
            // throw and become false.
            case IConvertible c:
                try
                {
                    return c.ToBoolean(culture);
                }
                catch
                {
                    return false;
                }
            // Any other non-null object counts as true.
            default:
                return true;
        }
    }

    /// <summary>
    /// Applies invert, converts to <see cref="Target"/> type.
    /// </summary>
    /// <param name="value">The boolean value.</param>
    private object? Convert(bool value) => Target switch
    {
        TargetType.Bool => value ^ Invert,
        TargetType.Visibility => value ^ Invert ? Visibility.Visible
                                                : Visibility.Collapsed,
        TargetType.VisibilityHidden => value ^ Invert ? Visibility.Visible
                                                      : Visibility.Hidden,
        _ => throw Target.InvalidEnum(nameof(Target)),
    };

    /// <summary>
    /// Converts <paramref name="value"/> to <see langword="bool"/>,
    /// appliying <see cref="Invert"/> to the input value.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only bool and Visibility can be written back; Hidden and Collapsed both map to false
        // before Invert is applied.
        bool b;
        if (value is bool boolean)
        {
            b = boolean;
        }
        else if (value is Visibility visibility)
        {
            b = visibility == Visibility.Visible;
        }
        else
        {
            throw new NotSupportedException();
        }
        return b ^ Invert;
    }

    /// <inheritdoc cref="ConvertBack(object?, Type, object?, CultureInfo)"/>
    /// <param name="targetTypes">Not used.</param>
    public object?[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();

    /// <summary>
    /// Returns the <see langword="this"/> pointer.
    /// </summary>
    /// <param name="serviceProvider">Not used.</param>
    public override object ProvideValue(IServiceProvider serviceProvider) => this;
}
