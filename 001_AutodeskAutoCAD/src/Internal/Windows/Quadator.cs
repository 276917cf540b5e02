/*
 * Defines WPF tooltip controls that derive from QuadatorToolTip. Their settings are dependency
 * properties registered in static constructors. PropertyToolTip holds an observable collection of
 * Property items. Each item pairs a name with a value, formats that value once using AutoCAD unit
 * conversion and the precision system variables, and can supply a symbol object for colour and
 * lineweight values. RolloverColor pairs an AutoCAD colour with a display name, and its type
 * converter turns it to and from "colour text:::name" strings. PropertyToolTip.Save writes the
 * control and its items out as indented XAML.
 */
namespace Autodesk.AutoCAD.Internal.Windows {
    using System;
    using System.Text;
    using System.Xml;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using Autodesk.AutoCAD.DatabaseServices;
    
    /// <summary>
    /// Tooltip with a title, an optional preview image and optional detail text, whose visual is
    /// supplied by the style keyed to this type.
    /// </summary>
    public class NameDescriptionToolTip : QuadatorToolTip {
        
        /// <summary>
        /// Identifiers for the dependency properties below; each is assigned in the static
        /// constructor rather than at its declaration.
        /// </summary>
        public static readonly DependencyProperty TitleProperty;
        
        public static readonly DependencyProperty TitleIsBoldProperty;
        
        public static readonly DependencyProperty TitleAlignmentProperty;
        
        public static readonly DependencyProperty PreviewProperty;
        
        public static readonly DependencyProperty PreviewSizeProperty;
        
        public static readonly DependencyProperty PreviewStretchDirectionProperty;
        
        public static readonly DependencyProperty DetailsProperty;
        
        public static readonly DependencyProperty ShowPreviewProperty;
        
        public static readonly DependencyProperty ShowDetailsProperty;
        
        public static readonly DependencyProperty ShowSeparatorProperty;
        
        public static readonly DependencyProperty AdjustPreviewSizeProperty;

        /// <summary>
        /// Registers every property with its own new metadata object, because WPF seals metadata
        /// once it is registered and a reused instance could not be changed for the next property.
        /// Every property affects measure, so any change re-measures the tooltip, and none inherits
        /// down the tree. Overriding DefaultStyleKey makes WPF look up the theme style for this
        /// exact type instead of the base tooltip's style.
        /// </summary>
        static NameDescriptionToolTip() {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NameDescriptionToolTip), new FrameworkPropertyMetadata(typeof(NameDescriptionToolTip)));
            FrameworkPropertyMetadata titlemetadata = new FrameworkPropertyMetadata();
            titlemetadata.DefaultValue = "";
            titlemetadata.AffectsMeasure = true;
            titlemetadata.Inherits = false;
            TitleProperty = System.Windows.DependencyProperty.Register("Title", typeof(string), typeof(NameDescriptionToolTip), titlemetadata);
            titlemetadata = new FrameworkPropertyMetadata();
            titlemetadata.DefaultValue = false;
            titlemetadata.AffectsMeasure = true;
            titlemetadata.Inherits = false;
            TitleIsBoldProperty = System.Windows.DependencyProperty.Register("TitleIsBold", typeof(bool), typeof(NameDescriptionToolTip), titlemetadata);
            titlemetadata = new FrameworkPropertyMetadata();
            // Alignment also affects arrange, because moving text within the same measured size
            // still needs a new layout pass.
            titlemetadata.DefaultValue = System.Windows.TextAlignment.Center;
            titlemetadata.AffectsArrange = true;
            titlemetadata.AffectsMeasure = true;
            titlemetadata.Inherits = false;
            TitleAlignmentProperty = System.Windows.DependencyProperty.Register("TitleAlignment", typeof(System.Windows.TextAlignment), typeof(NameDescriptionToolTip), titlemetadata);
            titlemetadata = new FrameworkPropertyMetadata();
            titlemetadata.AffectsMeasure = true;
            titlemetadata.Inherits = false;
            // No default is set, so Preview is null until assigned.
            PreviewProperty = System.Windows.DependencyProperty.Register("Preview", typeof(System.Windows.Media.ImageSource), typeof(NameDescriptionToolTip), titlemetadata);
            titlemetadata = new FrameworkPropertyMetadata();
            // Default preview box is 128 by 128 device-independent units.
            titlemetadata.DefaultValue = new System.Windows.Size(128, 128);
            titlemetadata.AffectsMeasure = true;
            titlemetadata.Inherits = false;
            PreviewSizeProperty = System.Windows.DependencyProperty.Register("PreviewSize", typeof(System.Windows.Size), typeof(NameDescriptionToolTip), titlemetadata);
            titlemetadata = new FrameworkPropertyMetadata();
            titlemetadata.DefaultValue = System.Windows.Controls.StretchDirection.Both;
            titlemetadata.AffectsMeasure = true;
            titlemetadata.Inherits = false;
            PreviewStretchDirectionProperty = System.Windows.DependencyProperty.Register("PreviewStretchDirection", typeof(System.Windows.Controls.StretchDirection), typeof(NameDescriptionToolTip), titlemetadata);
            titlemetadata = new FrameworkPropertyMetadata();
            titlemetadata.DefaultValue = "";
            titlemetadata.AffectsMeasure = true;
            titlemetadata.Inherits = false;
            DetailsProperty = System.Windows.DependencyProperty.Register("Details", typeof(string), typeof(NameDescriptionToolTip), titlemetadata);
            titlemetadata = new FrameworkPropertyMetadata();
            titlemetadata.DefaultValue = false;
            titlemetadata.AffectsMeasure = true;
            titlemetadata.Inherits = false;
            // ShowPreview and ShowDetails default to false, so a new tooltip shows only its title
            // until these are turned on.
            ShowPreviewProperty = System.Windows.DependencyProperty.Register("ShowPreview", typeof(bool), typeof(NameDescriptionToolTip), titlemetadata);

        titlemetadata = new FrameworkPropertyMetadata();
            titlemetadata.DefaultValue = false;
            titlemetadata.AffectsMeasure = true;
            titlemetadata.Inherits = false;
            ShowDetailsProperty = System.Windows.DependencyProperty.Register("ShowDetails", typeof(bool), typeof(NameDescriptionToolTip), titlemetadata);
            titlemetadata = new FrameworkPropertyMetadata();

            // ShowSeparator and AdjustPreviewSize, unlike the other flags, default to true.
            titlemetadata.DefaultValue = true;
            titlemetadata.AffectsMeasure = true;
            titlemetadata.Inherits = false;
            ShowSeparatorProperty = System.Windows.DependencyProperty.Register("ShowSeparator", typeof(bool), typeof(NameDescriptionToolTip), titlemetadata);
            titlemetadata = new FrameworkPropertyMetadata();

            titlemetadata.DefaultValue = true;
            titlemetadata.AffectsMeasure = true;
            titlemetadata.Inherits = false;
            AdjustPreviewSizeProperty = System.Windows.DependencyProperty.Register("AdjustPreviewSize", typeof(bool), typeof(NameDescriptionToolTip), titlemetadata);
        }

        /// <summary>
        /// The CLR wrappers only forward to GetValue and SetValue; bindings, styles and XAML write
        /// the dependency properties directly, so logic added to these setters would be skipped.
        /// </summary>
        public string Title {
            get {
                return ((string)(this.GetValue(TitleProperty)));
            }
            set {
                this.SetValue(TitleProperty, value);
            }
        }

        public bool TitleIsBold {
            get {
                return ((bool)(this.GetValue(TitleIsBoldProperty)));
            }
            set {
                this.SetValue(TitleIsBoldProperty, value);
            }
        }

        public System.Windows.TextAlignment TitleAlignment {
            get {
                return ((System.Windows.TextAlignment)(this.GetValue(TitleAlignmentProperty)));
            }
            set {
                this.SetValue(TitleAlignmentProperty, value);
            }
        }

        public System.Windows.Media.ImageSource Preview {
            get {
                return ((System.Windows.Media.ImageSource)(this.GetValue(PreviewProperty)));
            }
            set {
                this.SetValue(PreviewProperty, value);
            }
        }

        public System.Windows.Size PreviewSize {
            get {
                return ((System.Windows.Size)(this.GetValue(PreviewSizeProperty)));
            }
            set {
                this.SetValue(PreviewSizeProperty, value);
            }
        }

        public System.Windows.Controls.StretchDirection PreviewStretchDirection {
            get {
                return ((System.Windows.Controls.StretchDirection)(this.GetValue(PreviewStretchDirectionProperty)));
            }
            set {
                this.SetValue(PreviewStretchDirectionProperty, value);
            }
        }

        public string Details {
            get {
                return ((string)(this.GetValue(DetailsProperty)));
            }
            set {
                this.SetValue(DetailsProperty, value);
            }
        }

        public bool ShowPreview {
            get {
                return ((bool)(this.GetValue(ShowPreviewProperty)));
            }
            set {
                this.SetValue(ShowPreviewProperty, value);
            }
        }

        public bool ShowDetails {
            get {
                return ((bool)(this.GetValue(ShowDetailsProperty)));
            }
            set {
                this.SetValue(ShowDetailsProperty, value);
            }
        }

        public bool ShowSeparator {
            get {
                return ((bool)(this.GetValue(ShowSeparatorProperty)));
            }
            set {
                this.SetValue(ShowSeparatorProperty, value);
            }
        }

        public bool AdjustPreviewSize {
            get {
                return ((bool)(this.GetValue(AdjustPreviewSizeProperty)));
            }
            set {
                this.SetValue(AdjustPreviewSizeProperty, value);
            }
        }
    }

    /// <summary>
    /// Child elements written inside this tooltip in XAML are added to Properties.
    /// </summary>
    [ContentPropertyAttribute("Properties")]
    public class PropertyToolTip : QuadatorToolTip {

        public static readonly DependencyProperty TitleProperty;

        public static readonly DependencyProperty PropertiesProperty;

        static PropertyToolTip() {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyToolTip), new FrameworkPropertyMetadata(typeof(PropertyToolTip)));
            // Title is inherited by descendants and changes to it invalidate the parent's measure
            // and arrange as well as this control's.
            TitleProperty = System.Windows.DependencyProperty.Register("Title", typeof(string), 
                    typeof(PropertyToolTip), 
                    new FrameworkPropertyMetadata(((string)(null)), 
                        (((FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange 
                            | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange) 
                            | FrameworkPropertyMetadataOptions.Inherits)), null));
            // The metadata default is null rather than a new collection, because a reference-type
            // default would be one instance shared by every tooltip. The constructor supplies a
            // separate collection to each instance.
            PropertiesProperty = System.Windows.DependencyProperty.Register("Properties", typeof(PropertyCollection), 
                    typeof(PropertyToolTip), 
                    new FrameworkPropertyMetadata(((PropertyCollection)(null)), 
                        (((FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange 
                            | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange) 
                            | FrameworkPropertyMetadataOptions.Inherits)), null));
        }

        public PropertyToolTip() {
            this.Properties = new PropertyCollection();
        }
        
        [DefaultValueAttribute(null)]
        public string Title {
            get {
                return ((string)(this.GetValue(TitleProperty)));
            }
            set {
                this.SetValue(TitleProperty, value);
            }
        }
        
        [DefaultValueAttribute(null)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public PropertyCollection Properties {
            get {
                return ((PropertyCollection)(this.GetValue(PropertiesProperty)));
            }
            set {
                this.SetValue(PropertiesProperty, value);
            }
        }

        /// <summary>
        /// Serializes this control through XamlWriter into a StringBuilder, with four-space
        /// indentation. Any exception is swallowed and the builder's current contents are returned,
        /// which can be an empty string. Property.Symbol and FormattedValue are marked Hidden, so
        /// they are not written out. A RolloverColor value can be written as text through its type
        /// converter.
        /// </summary>
        public string Save() {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = new String(' ', (int)4);
            
            StringBuilder XamlSB = new StringBuilder();

            try {
                XmlWriter writer = XmlWriter.Create(XamlSB, settings);
                System.Windows.Markup.XamlWriter.Save(this, writer);
            } catch { }

            return XamlSB.ToString();
        }
    }

    /// <summary>
    /// Name/value row shown by PropertyToolTip. Its members are plain CLR properties backed by
    /// fields, not dependency properties, so changing them raises no notifications.
    /// </summary>
    public class Property : DependencyObject {
        
        private string msName;
        
        private object mValue;
        
        private PropertyType mnPropertyType;
        
        /// <summary>
        /// Cached result of FormattedValue. It is null until first computed and is cleared only
        /// when Value is set.
        /// </summary>
        private string msFormattedValue;
        
        public Property() {
        }
        
        /// <summary>
        /// Without an explicit type the property uses PropertyType.Auto, so a double value is
        /// formatted as a distance.
        /// </summary>
        public Property(string sName, object value) {
            this.Init(sName, value, PropertyType.Auto);
        }
        
        public Property(string sName, object value, PropertyType nPropertyType) {
            this.Init(sName, value, nPropertyType);
        }
        
        [DefaultValueAttribute(((string)(null)))]
        public string Name {
            get {
                return this.msName;
            }
            set {
                this.msName = value;
            }
        }
        
        [DefaultValueAttribute(((object)(null)))]
        public object Value {
            get {
                return this.mValue;
            }
            // Clearing the cache makes the next FormattedValue read reformat the new value.
            // Setting PropertyType does not clear it, so changing the type after a read keeps the
            // earlier text.
            set {
                this.mValue = value;
                this.msFormattedValue = null;
            }
        }
        
        [DefaultValueAttribute(PropertyType.Auto)]
        public PropertyType PropertyType {
            get {
                return this.mnPropertyType;
            }
            set {
                this.mnPropertyType = value;
            }
        }
        
        /// <summary>
        /// Returns a fresh symbol object on each read for the tooltip's display. The RolloverColor
        /// check comes first, so a colour value yields a ColorSymbol whatever PropertyType says.
        /// Any other value gets a symbol only when PropertyType is LineWeight, and then the value
        /// must be a LineWeight or the cast throws.
        /// </summary>
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public object Symbol {
            get {
                if ((this.mValue == null)) {
                    return null;
                }
                if ((this.mValue is RolloverColor)) {
                    Autodesk.AutoCAD.Colors.Color clr = ((RolloverColor)(this.mValue)).SymbolColor;
                    // Copies the AutoCAD colour's ARGB channels one by one into a WPF colour,
                    // since the two colour types are unrelated.
                    System.Windows.Media.Color newClr = new System.Windows.Media.Color();
                    newClr.A = clr.ColorValue.A;
                    newClr.R = clr.ColorValue.R;
                    newClr.G = clr.ColorValue.G;
                    newClr.B = clr.ColorValue.B;
                    return new ColorSymbol(newClr);
                }
                if ((this.mnPropertyType == PropertyType.LineWeight)) {
                    return new LineWeightSymbol(((Autodesk.AutoCAD.DatabaseServices.LineWeight)(this.mValue)));
                }
                return null;
            }
        }
        
        /// <summary>
        /// Formats the value once and caches the text. A string is returned unchanged. A double
        /// uses the angular format with AUPREC digits when the type is Angle, and the distance
        /// format with LUPREC digits for Distance and every other type. A RolloverColor gives its
        /// ColorName, and anything else gives ToString. For example, 1.5 with type Angle goes to
        /// AngleToString with the current angular format.
        /// </summary>
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public string FormattedValue {
            get {
                if ((this.mValue == null)) {
                    return null;
                }
                if ((this.msFormattedValue != null)) {
                    return this.msFormattedValue;
                }
                string strValue = null;
                if ((this.mValue is string)) {
                    strValue = ((string)(this.mValue));
                }
                else {
                    if ((this.mValue is double)) {
                        if ((this.mnPropertyType == PropertyType.Distance)) {
                            strValue = Autodesk.AutoCAD.Runtime.Converter.DistanceToString(((double)(this.mValue)), Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Current, this.LUPrecision);
                        }
                        else {
                            if ((this.mnPropertyType == PropertyType.Angle)) {
                                strValue = Autodesk.AutoCAD.Runtime.Converter.AngleToString(((double)(this.mValue)), Autodesk.AutoCAD.Runtime.AngularUnitFormat.Current, this.AUPrecision);
                            }
                            else {
                                strValue = Autodesk.AutoCAD.Runtime.Converter.DistanceToString(((double)(this.mValue)), Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Current, this.LUPrecision);
                            }
                        }
                    }
                    else {
                        if ((this.mValue is RolloverColor)) {
                            strValue = ((RolloverColor)(this.mValue)).ColorName;
                        }
                        else {
                            strValue = this.mValue.ToString();
                        }
                    }
                }
                // If the computed text is null, as with a RolloverColor that has no name, nothing
                // is cached and the next read formats again.
                this.msFormattedValue = strValue;
                return this.msFormattedValue;
            }
        }

        /// <summary>
        /// Reads LUPREC on every call, but because the formatted text is cached, a later change to
        /// the variable only shows after Value is set again. A value that cannot be cast to int
        /// falls back to 4. A null value does not fall back, because Convert.ToInt32 turns null
        /// into 0.
        /// </summary>
        private int LUPrecision {
            get {
                object value = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("LUPREC");
                try {
                    return System.Convert.ToInt32(value);
                } catch (System.InvalidCastException) { }
                return 4;
            }
        }

        /// <summary>
        /// Same rules as LUPrecision, applied to AUPREC for angle formatting.
        /// </summary>
        private int AUPrecision {
            get {
                object value = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("AUPREC");
                try {
                    return System.Convert.ToInt32(value);
                } catch (System.InvalidCastException) { }
                return 4;
            }
        }

        /// <summary>
        /// Writes the fields directly without clearing the cache, which is correct only because the
        /// constructors call it before any formatting has happened.
        /// </summary>
        private void Init(string sName, object value, PropertyType nPropertyType) {
            this.msName = sName;
            this.mValue = value;
            this.mnPropertyType = nPropertyType;
        }
    }

    /// <summary>
    /// ObservableCollection raises change notifications, so items added or removed after the
    /// tooltip is bound show up without resetting Properties.
    /// </summary>
    public class PropertyCollection : ObservableCollection<Property> {

        public PropertyCollection() {
        }
    }

    /// <summary>
    /// Holds the WPF colour that Property.Symbol builds from a RolloverColor.
    /// </summary>
    internal class ColorSymbol {
        
        private Color mColor;
        
        public ColorSymbol(Color clr) {
            this.mColor = clr;
        }
        
        public Color Color {
            get {
                return this.mColor;
            }
            set {
                this.mColor = value;
            }
        }
    }

    /// <summary>
    /// Converts a RolloverColor to and from a single string of colour text, the separator ":::",
    /// then the display name.
    /// </summary>
    internal class RolloverColorConverter : TypeConverter {
        
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            if ((sourceType == typeof(string))) {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Splits at the first ":::" by ordinal comparison. For input "A:::B", A goes to AutoCAD's
        /// ColorConverter and B becomes ColorName. A name may itself contain ":::", but the colour
        /// text cannot. A string without the separator yields null. Input that is not a string goes
        /// to the base class, which throws NotSupportedException.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
            string sValue = (value as string);
            if ((sValue != null)) {
                int i = sValue.IndexOf(":::", StringComparison.Ordinal);
                if (i < 0)
                {
                    return null;
                }

                String sColor = sValue.Substring(0, i);
                return new RolloverColor((Autodesk.AutoCAD.Colors.Color)(new Autodesk.AutoCAD.Colors.ColorConverter().ConvertFrom(context, culture, sColor))) {
                    ColorName = sValue.Substring(i + 3)
                };
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Expects value to be a RolloverColor; a null or other object leaves rc null and the
        /// dereference throws. The output is colour text, ":::" and the name, so ConvertFrom reads
        /// it back. A null ColorName adds nothing after the separator.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
            if ((destinationType == typeof(string))) {
                RolloverColor rc = (value as RolloverColor);
                return (string)new Autodesk.AutoCAD.Colors.ColorConverter().ConvertTo(context, culture, rc.SymbolColor, destinationType) + ":::" + rc.ColorName;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
    
    /// <summary>
    /// The attribute makes TypeDescriptor, and with it XAML reading and writing, use
    /// RolloverColorConverter for this type.
    /// </summary>
    [TypeConverterAttribute(typeof(RolloverColorConverter))]
    public class RolloverColor {
        
        private Autodesk.AutoCAD.Colors.Color mColor;
        
        private String mColorName;
        
        /// <summary>
        /// ColorName is not set here and stays null until assigned.
        /// </summary>
        public RolloverColor(Autodesk.AutoCAD.Colors.Color color) {
            this.mColor = color;
        }
        
        public Autodesk.AutoCAD.Colors.Color SymbolColor {
            get {
                return this.mColor;
            }
            set {
                this.mColor = value;
            }
        }
        
        public String ColorName {
            get {
                return this.mColorName;
            }
            set {
                this.mColorName = value;
            }
        }
    }
    
    /// <summary>
    /// Turns a LineWeight into a height for a lineweight symbol.
    /// </summary>
    internal class LineWeightSymbol {
        
        private LineWeight mnLineWeight;
        
        public LineWeightSymbol(LineWeight lw) {
            this.mnLineWeight = lw;
        }
        
        /// <summary>
        /// Divides the enum's integer value by 50.0. For example, 50 gives 1.0 and 211 gives 4.22.
        /// Negative enum values give negative heights, such as -1 giving -0.02.
        /// </summary>
        public double SymbolHeight {
            get {
                return (((int)(this.mnLineWeight)) / 50.0);
            }
        }
    }
}
