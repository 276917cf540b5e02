/*
 * Provides helpers for ribbon WPF bindings. A collection view hides items by identity or by
 * property value. Converters map bits of the LOCKUI and NAVVCUBEDISPLAY system variables to
 * booleans and back. Two converters check selected objects against locked, frozen or off layers
 * when a value is written back. Bindable items report hatch and layer colours read from the
 * working database. The colour items subscribe to system-variable and effective-property events in
 * their constructors and re-raise one fixed property name, so each upstream change makes bindings
 * call the getter again, which opens a short read-only transaction. The frozen/off layer check
 * defers its cleanup to the application's Idle event.
 */
using System;
using System.Globalization;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Data;

using System.ComponentModel;
using System.Reflection;

namespace Autodesk.AutoCAD.Ribbon
{
    using Internal;

    #region Misc Classes
    /// <summary>
    /// A CollectionViewSource whose Filter handler rejects an item that equals any entry in
    /// FilteredItems, or whose property named by any FilterDescription equals that description's
    /// Value; every other item is accepted.
    /// </summary>
    internal class FilterableCollection : CollectionViewSource
    {
        public FilterableCollection()
        {
            // Both lists start empty, so a new instance accepts every item until entries are
            // added.
            FilteredItems = new List<FilterItem>();
            FilterDescriptions = new List<FilterDescription>();
            // The handler is wired in the constructor, so filtering is active as soon as a view
            // exists; adding to either list later does not re-filter by itself, because WPF runs
            // the Filter handler again only when the view is refreshed.
            Filter += FilteredCollection_Filter;
        }

        void FilteredCollection_Filter(object sender, FilterEventArgs e)
        {
            // Accepted is the default; each rejecting branch sets false and returns at once, so
            // the first match decides.
            e.Accepted = true;
            foreach (FilterItem item in FilteredItems)
            {
                // object.Equals also copes with null on either side, so a FilterItem whose Value
                // is null rejects a null item.
                if (object.Equals(e.Item, item.Value))
                {
                    e.Accepted = false;
                    return;
                }
            }

            // With no descriptions the item-exclusion test alone decides, and the descriptor
            // lookups below are skipped.
            if (FilterDescriptions.Count == 0)
                return;

            // Only items that implement ICustomTypeDescriptor are tested against descriptions; any
            // other item passes as accepted.
            ICustomTypeDescriptor customTypeDescriptor = e.Item as ICustomTypeDescriptor;
            if (customTypeDescriptor == null)
                return;

            PropertyDescriptorCollection properties = customTypeDescriptor.GetProperties();
            if (properties == null)
                return;

            foreach (FilterDescription fd in FilterDescriptions)
            {
                // Find is case-sensitive here; a description naming a property the item lacks is
                // skipped and does not reject the item.
                PropertyDescriptor property = properties.Find(fd.PropertyName, false);
                if (property != null)
                {
                    // Example: a description with PropertyName "Name" and Value "0" rejects an
                    // item whose Name property returns "0", and accepts one returning "1".
                    if (object.Equals(property.GetValue(e.Item), fd.Value))
                    {
                        e.Accepted = false;
                        return;
                    }
                }
            }
        }

        public List<FilterItem> FilteredItems
        {
            get;
            set;
        }

        public List<FilterDescription> FilterDescriptions
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Both directions send the value through the application's colour collection AddIfNotContain
    /// and return its result, so a colour not yet listed is added whichever way the binding flows;
    /// the static properties find particular entries in that collection.
    /// </summary>
    internal class AddNewColorConverter : IValueConverter
    {
        /// <summary>
        /// These caches are static, so all converter instances share them; each stays null until a
        /// matching entry is found, and while it is null the getter rescans on every call.
        /// </summary>
        static private Autodesk.AutoCAD.Windows.Data.INamedValue mExtraColorItem = null;
        static private Autodesk.AutoCAD.Windows.Data.INamedValue mByLayerColorItem = null;
        static private Autodesk.AutoCAD.Windows.Data.INamedValue mByBlockColorItem = null;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return AddColorIfNotContain(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return AddColorIfNotContain(value);
        }

        private static object AddColorIfNotContain(object value)
        {
            Autodesk.AutoCAD.Windows.Data.ColorCollection colors = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Colors;
            if (colors != null)
            {
                // The collection's return value replaces the input; when Colors is null the input
                // is returned unchanged.
                value = colors.AddIfNotContain(value);
            }
            return value;
        }

        /// <summary>
        /// Scans the colour collection in order and caches the first INamedValue whose Color has
        /// ColorIndex 257; once cached, later changes to the collection are not seen.
        /// </summary>
        static public Autodesk.AutoCAD.Windows.Data.INamedValue ExtraColorItem
        {
            get
            {
                if (mExtraColorItem == null)
                {
                    Autodesk.AutoCAD.Windows.Data.ColorCollection colors = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Colors;
                    for (int i = 0; i < colors.Count; i++)
                    {
                        Autodesk.AutoCAD.Windows.Data.INamedValue value = colors[i] as Autodesk.AutoCAD.Windows.Data.INamedValue;
                        if ((value.Value as Autodesk.AutoCAD.Colors.Color).ColorIndex == 257)
                        {
                            mExtraColorItem = value;
                            break;
                        }
                    }
                }
                return mExtraColorItem;
            }
        }

        /// <summary>
        /// Same scan and caching as ExtraColorItem, matching ColorIndex 256.
        /// </summary>
        static public Autodesk.AutoCAD.Windows.Data.INamedValue ByLayerColorItem
        {
            get
            {
                if (mByLayerColorItem == null)
                {
                    Autodesk.AutoCAD.Windows.Data.ColorCollection colors = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Colors;
                    for (int i = 0; i < colors.Count; i++)
                    {
                        Autodesk.AutoCAD.Windows.Data.INamedValue value = colors[i] as Autodesk.AutoCAD.Windows.Data.INamedValue;
                        if ((value.Value as Autodesk.AutoCAD.Colors.Color).ColorIndex == 256)
                        {
                            mByLayerColorItem = value;
                            break;
                        }
                    }
                }
                return mByLayerColorItem;
            }
        }

        /// <summary>
        /// Same scan and caching as ExtraColorItem, matching ColorIndex 0.
        /// </summary>
        static public Autodesk.AutoCAD.Windows.Data.INamedValue ByBlockColorItem
        {
            get
            {
                if (mByBlockColorItem == null)
                {
                    Autodesk.AutoCAD.Windows.Data.ColorCollection colors = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Colors;
                    for (int i = 0; i < colors.Count; i++)
                    {
                        Autodesk.AutoCAD.Windows.Data.INamedValue value = colors[i] as Autodesk.AutoCAD.Windows.Data.INamedValue;
                        if ((value.Value as Autodesk.AutoCAD.Colors.Color).ColorIndex == 0)
                        {
                            mByBlockColorItem = value;
                            break;
                        }
                    }
                }
                return mByBlockColorItem;
            }
        }
    }

    /// <summary>
    /// Bindable item with the localised "UseCurrent" name and the colour of the database's current
    /// layer, db.Clayer; it raises PropertyChanged("Color") whenever CLAYER or any effective
    /// property changes.
    /// </summary>
    internal class HatchLayerUseCurrentItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public HatchLayerUseCurrentItem()
        {
            // If CLAYER is not found in SystemVariables, only effective-property changes trigger a
            // refresh.
            Autodesk.AutoCAD.Windows.Data.SystemVariable cClayer = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["CLAYER"];
            if (cClayer != null)
            {
                cClayer.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(NotifyColorChanged);
            }
            Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.EffectivePropertySource.EffectiveProperties.PropertyChanged += new PropertyChangedEventHandler(NotifyColorChanged);
        }

        void NotifyColorChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                // The incoming property name is discarded: every upstream change is reported as
                // "Color", so bindings call the getter again and get a freshly read value.
                PropertyChanged(this, new PropertyChangedEventArgs("Color"));
            }
        }

        public string Name
        {
            get
            {
                return Autodesk.AutoCAD.Windows.ResxResource.GetString("UseCurrent");
            }
        }

        public Autodesk.AutoCAD.Colors.Color Color
        {
            get
            {
                // Black is returned as the fallback when there is no working database.
                Autodesk.AutoCAD.Colors.Color retColor = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);
                Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                if (db == null)
                {
                    return retColor;
                }

                // An open-close transaction opens the layer for reading only; the record is
                // disposed before Commit ends the transaction.
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)tr.GetObject(db.Clayer, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead))
                    {
                        retColor = ltr.Color;
                    }
                    tr.Commit();
                }
                return retColor;
            }
        }
    }

    /// <summary>
    /// Named value whose Name is the reserved ByLayer string and whose Value is the colour of the
    /// layer returned by HatchUtil.GetHPLayer(); it reports Value as changed whenever HPLAYER,
    /// CLAYER or any effective property changes.
    /// </summary>
    internal class HatchColorByLayerItem : Autodesk.AutoCAD.Windows.Data.INamedValue, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public HatchColorByLayerItem()
        {
            // A variable missing from SystemVariables is simply not watched; the remaining sources
            // still trigger refreshes.
            Autodesk.AutoCAD.Windows.Data.SystemVariable sysVarHpLayer = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["HPLAYER"];
            if (sysVarHpLayer != null)
            {
                sysVarHpLayer.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(NotifyValueChanged);
            }
            Autodesk.AutoCAD.Windows.Data.SystemVariable sysVarClayer = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["CLAYER"];
            if (sysVarClayer != null)
            {
                sysVarClayer.PropertyChanged += new PropertyChangedEventHandler(NotifyValueChanged);
            }
            Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.EffectivePropertySource.EffectiveProperties.PropertyChanged += new PropertyChangedEventHandler(NotifyValueChanged);
        }

        void NotifyValueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                // Every source event maps to "Value", whatever property the source named.
                PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
        }

        public string Name
        {
            get
            {
                return Autodesk.AutoCAD.Runtime.Utilities.GetReservedString(Autodesk.AutoCAD.DatabaseServices.ReservedStringEnumType.ByLayer, false);
            }
        }

        public object Value
        {
            get
            {
                // Black is returned when no working database exists.
                Autodesk.AutoCAD.Colors.Color retColor = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);
                Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                if (db == null)
                {
                    return retColor;
                }

                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    // The layer comes from HatchUtil.GetHPLayer(), not from db.Clayer as in
                    // HatchLayerUseCurrentItem.
                    using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)tr.GetObject(HatchUtil.GetHPLayer(), Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead))
                    {
                        retColor = ltr.Color;
                    }
                    tr.Commit();
                }
                return retColor;
            }
        }
    }

    /// <summary>
    /// Named value labelled "UseCurrent" whose Value is the database's current colour, Cecolor;
    /// when that colour is ByLayer it is replaced by the colour of the layer from
    /// HatchUtil.GetHPLayer(). It watches CECOLOR, HPLAYER, CLAYER and the effective properties.
    /// </summary>
    internal class HatchColorUseCurrentItem : Autodesk.AutoCAD.Windows.Data.INamedValue, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public HatchColorUseCurrentItem()
        {
            // All three variables feed into Value: CECOLOR picks the colour, and HPLAYER or CLAYER
            // can change which layer colour a ByLayer setting resolves to.
            Autodesk.AutoCAD.Windows.Data.SystemVariable sysVarCecolor = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["CECOLOR"];
            if (sysVarCecolor != null)
            {
                sysVarCecolor.PropertyChanged += new PropertyChangedEventHandler(NotifyValueChanged);
            }
            Autodesk.AutoCAD.Windows.Data.SystemVariable sysVarHpLayer = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["HPLAYER"];
            if (sysVarHpLayer != null)
            {
                sysVarHpLayer.PropertyChanged += new PropertyChangedEventHandler(NotifyValueChanged);
            }
            Autodesk.AutoCAD.Windows.Data.SystemVariable sysVarClayer = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["CLAYER"];
            if (sysVarClayer != null)
            {
                sysVarClayer.PropertyChanged += new PropertyChangedEventHandler(NotifyValueChanged);
            }
            Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.EffectivePropertySource.EffectiveProperties.PropertyChanged += new PropertyChangedEventHandler(NotifyValueChanged);
        }

        void NotifyValueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
        }

        public string Name
        {
            get
            {
                return Autodesk.AutoCAD.Windows.ResxResource.GetString("UseCurrent");
            }
        }

        public object Value
        {
            get
            {
                Autodesk.AutoCAD.Colors.Color retColor = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);
                Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                if (db == null)
                {
                    return retColor;
                }
                retColor = db.Cecolor;
                // Example: with Cecolor set to a specific colour, that colour is returned and no
                // transaction is opened; with Cecolor ByLayer, the getter returns the colour of
                // the GetHPLayer() layer.
                if (retColor.IsByLayer)
                {
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                    {
                        using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)tr.GetObject(HatchUtil.GetHPLayer(), Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead))
                        {
                            retColor = ltr.Color;
                        }
                        tr.Commit();
                    }
                }
                return retColor;
            }
        }
    }

    /// <summary>
    /// Spinner whose text formats doubles with TextIPEUtils.NoUnitsNumberToString, shows null as
    /// empty and other values via ToString; typed text is parsed as a double in the given culture.
    /// </summary>
    internal class RibbonFormattedSpinner : Autodesk.Windows.RibbonSpinner
    {
        protected override string ConvertToString(object value, CultureInfo info)
        {
            if (value == null)
                return String.Empty;
            if (value is double)
                return Autodesk.AutoCAD.Internal.TextIPEUtils.NoUnitsNumberToString((double)value);
            return value.ToString();
        }

        protected override object ConvertFromString(string stringValue, CultureInfo info)
        {
            double d;
            // NumberStyles.Number allows surrounding white space, a leading or trailing sign, a
            // decimal point and group separators, but no exponent: in en-US "1,234.5" parses to
            // 1234.5, while "1e3" fails.
            if (double.TryParse(stringValue, System.Globalization.NumberStyles.Number, info, out d))
                return d;
            // Text that does not parse gives null instead of an exception.
            return null;
        }
    }

    /// <summary>
    /// Treats LOCKUI as a set of bits, with the converter parameter giving the mask as an integer
    /// string in the binding's culture; Convert reports whether every mask bit is set, and
    /// ConvertBack writes the system variable itself.
    /// </summary>
    internal class LockUIToBooleanConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed short, because an unboxing cast accepts only that exact
            // type.
            short lockuiValue = (short)value;
            short mask = Int16.Parse((String)parameter, NumberStyles.Integer, culture);
            // Example: LOCKUI 5 (binary 101) with parameter "4" gives 5&4=4, so true; with
            // parameter "6", 5&6=4, which is not 6, so false.
            return ((lockuiValue & mask) == mask);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The live LOCKUI is read because the bool carries only one bit; ORing or masking into
            // the current value keeps the other bits as they are.
            object retVal = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("LOCKUI");
            if (retVal == null)
            {
                // Returning UnsetValue tells WPF not to push a value to the binding source; the
                // change is made through SetSystemVariable instead.
                return DependencyProperty.UnsetValue;
            }
            short lockuiValue = System.Convert.ToInt16(retVal);
            short mask = Int16.Parse((String)parameter, NumberStyles.Integer, culture);
            if ((bool)value)
            {
                // Example: LOCKUI 5 with mask 2 checked gives 5|2=7; LOCKUI 5 with mask 4
                // unchecked gives 5&~4=1.
                mask = (short)(lockuiValue | mask);
            }
            else
            {
                mask = (short)(lockuiValue & ~mask);
            }
            // Here mask holds the complete new LOCKUI value, not just the bit.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("LOCKUI", mask);
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Multi-binding converter: value[0] is a display number tested against one bit, and value[1]
    /// only needs to be non-null; the bit is 2 when the current viewport reports IsVS2dType and 1
    /// otherwise.
    /// </summary>
    internal class ViewCubeToBooleanConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null second value gives false without looking at value[0].
            if (value[1] == null)
            {
                return false;
            }

            short displayVal;
            try
            {
                // Only InvalidCastException is mapped to false; a null value[0] converts to 0 and
                // so gives false through the mask test.
                displayVal = System.Convert.ToInt16(value[0]);
            }
            catch (InvalidCastException)
            {
                return false;
            }

            short mask = isVS2dType() ? (short)2 : (short)1;
            // Example: a display value of 3 is true for either mask; a display value of 2 is true
            // only when IsVS2dType is true.
            return ((displayVal & mask) == mask);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            // The second slot is always Binding.DoNothing, so the second source is never written;
            // when the variable cannot be read or converted, the first slot stays null.
            object[] retVal = new object[2];
            retVal[1] = Binding.DoNothing;

            object obj = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("NAVVCUBEDISPLAY");
            if (obj == null)
            {
                return retVal;
            }

            short displayVal;
            try
            {
                // The live NAVVCUBEDISPLAY value is used as the base, so bits other than the mask
                // are kept.
                displayVal = System.Convert.ToInt16(obj);
            }
            catch (InvalidCastException)
            {
                return retVal;
            }
            short mask = isVS2dType() ? (short)2 : (short)1;
            if ((bool)value)
            {
                mask = (short)(displayVal | mask);
            }
            else
            {
                mask = (short)(displayVal & ~mask);
            }
            // Example: display 1 in a viewport where IsVS2dType is true (mask 2), checked, gives
            // 3; display 3 with mask 1, unchecked, gives 2.
            retVal[0] = mask;
            return retVal;
        }

        /// <summary>
        /// Reads IsVS2dType through TypeDescriptor from the CurrentViewport binding object, using a
        /// case-insensitive Find; it runs on every conversion, so the chosen bit follows whichever
        /// viewport is current at that moment.
        /// </summary>
        private bool isVS2dType()
        {
            PropertyDescriptorCollection pdCol = TypeDescriptor.GetProperties(Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.CurrentViewport);
            PropertyDescriptor isValid2d = pdCol.Find("IsVS2dType", true);
            return (bool)isValid2d.GetValue(Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.CurrentViewport);
        }
    }

    /// <summary>
    /// One-way converter that returns true when the input, converted to int, equals a comparand: an
    /// int or integer-string parameter when one is given, otherwise the CompareValue property.
    /// </summary>
    internal class EqualToValueBooleanConverter : IValueConverter
    {
        private int m_nValue = 0;

        public int CompareValue
        {
            get
            {
                return m_nValue;
            }
            set
            {
                m_nValue = value;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool convertOK = true;
            int compareValue = 0;
            // The conversion runs before the parameter is examined; a null input becomes 0, and a
            // boolean true becomes 1.
            int inputValue = System.Convert.ToInt32(value);

            // A parameter always takes precedence over CompareValue, and a parameter of another
            // type, or a string that does not parse, gives false with no fallback. Examples:
            // parameter "3" with input 3 gives true; parameter "x" gives false; no parameter,
            // CompareValue 0 and a null input give true.
            if (parameter != null)
            {
                if (parameter is int)
                {
                    compareValue = (int)parameter;
                }
                else if (parameter is string)
                {
                    if (!Int32.TryParse((string)parameter, out compareValue))
                    {
                        convertOK = false;
                    }
                }
                else
                {
                    convertOK = false;
                }
            }
            else
            {
                compareValue = CompareValue;
            }

            if (convertOK)
            {
                return inputValue == compareValue;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion back is not supported and always throws.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Convert passes values through unchanged. ConvertBack first drops selected objects on locked
    /// layers, shows a task dialog with the count when any were dropped, and lets the edited value
    /// through only if objects remain selected.
    /// </summary>
    internal class LockedObjectsChecker : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // do nothing
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The count is taken before the removal, because the comparison below needs the
            // original size.
            int numOfItemsBefore = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.Count;
            int NumOfItemsRemoved = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.RemoveNonEditableObjects(Autodesk.AutoCAD.Windows.Data.Selection.NonEditableType.LockedLayer);
            if (NumOfItemsRemoved > 0)
            {
                // While live preview is recording, the method throws instead of showing a dialog.
                if (Autodesk.AutoCAD.EditorInput.LivePreview.IsPreviewRecording())
                    throw new NotSupportedException();

                Dictionary<string, string> taskDialogVars = new Dictionary<string, string>();
                taskDialogVars.Add("NumberOfObjectsOnLockedLayer", NumOfItemsRemoved.ToString());
                Autodesk.Windows.TaskDialog taskDialog = Autodesk.Windows.TaskDialog.CreateFromFile(QuadatorTaskDialogs.Source(), QuadatorTaskDialogs.PropertiesObjectsOnLockedLayers, taskDialogVars);
                taskDialog.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
            }

            // Example: 5 selected with 2 locked gives 2<5, so the value applies to the 3 that
            // remain; 5 removed of 5, or an empty selection (0<0 is false), gives UnsetValue, and
            // the source is not updated.
            if (NumOfItemsRemoved < numOfItemsBefore)
            {
                return value;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }

    /// <summary>
    /// ConvertBack checks a layer value. A null value invalidates the effective Layer property and
    /// does nothing. With a selection, a frozen or off target layer schedules an Idle cleanup. With
    /// no selection, a frozen, erased or dependent layer brings up a dialog and the change is
    /// refused.
    /// </summary>
    internal class FrozenOffLayerObjectChecker : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // do nothing
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // Invalidating "Layer" makes the effective-property source report the layer again,
                // so bound controls re-read it even though no value is written.
                if (Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.EffectivePropertySource.EffectiveProperties != null)
                    Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.EffectivePropertySource.EffectiveProperties.Invalidate("Layer");
                return Binding.DoNothing;
            }

            Autodesk.AutoCAD.Windows.Data.IDataItem comparedItem = value as Autodesk.AutoCAD.Windows.Data.IDataItem;
            if (comparedItem != null)
            {
                if (Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.Count > 0)
                {
                    // The cleanup is not done here but deferred to the Idle event; the value is
                    // still returned at the end, so the layer change goes ahead.
                    if (IsLayerFrozenOrOff(comparedItem))
                    {
                        // While live preview is recording, no Idle handler is registered, so no
                        // objects are removed and no dialog is shown.
                        if (!Autodesk.AutoCAD.EditorInput.LivePreview.IsPreviewRecording())
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += QuadatorApplication_Idle;
                    }
                }
                else
                {
                    // With nothing selected, the item's own read-only transaction is used to test
                    // frozen, erased or dependent, a different set of conditions from the
                    // frozen-or-off test used when a selection exists.
                    using (Autodesk.AutoCAD.Windows.Data.IDataItemTransaction tr = ((Autodesk.AutoCAD.Windows.Data.IDataItem)value).StartTransaction(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead))
                    {
                        Autodesk.AutoCAD.DatabaseServices.LayerTableRecord layer = tr.Item as Autodesk.AutoCAD.DatabaseServices.LayerTableRecord;
                        if (layer != null)
                        {
                            if (layer.IsFrozen || layer.IsErased || layer.IsDependent)
                            {
                                // As in LockedObjectsChecker, preview recording throws instead of
                                // showing the dialog.
                                if (Autodesk.AutoCAD.EditorInput.LivePreview.IsPreviewRecording())
                                    throw new NotSupportedException();
                                else
                                {
                                    Dictionary<string, string> taskDialogVars = new Dictionary<string, string>();
                                    taskDialogVars.Add("bModal", "");
                                    Autodesk.Windows.TaskDialog taskDialog = Autodesk.Windows.TaskDialog.CreateFromFile(QuadatorTaskDialogs.Source(), QuadatorTaskDialogs.LayerManagerCannotMakeCurrent, taskDialogVars);
                                    taskDialog.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                                    if (Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.EffectivePropertySource.EffectiveProperties != null)
                                        Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.EffectivePropertySource.EffectiveProperties.Invalidate("Layer");
                                    return Binding.DoNothing;//Refresh the LayerCombobox on ribbon
                                }
                            }
                        }
                    }
                }

            }

            // A value that is not an IDataItem, and every case not refused above, is returned
            // unchanged.
            return value;
        }

        /// <summary>
        /// Opens the layer through the active document's database and reports frozen or off; it
        /// returns false when there is no active document.
        /// </summary>
        private bool IsLayerFrozenOrOff(Autodesk.AutoCAD.Windows.Data.IDataItem item)
        {
            Autodesk.AutoCAD.DatabaseServices.ObjectId layerId = item.ObjectId;
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc != null ? doc.Database : null;
            {
                bool bRet = false;
                if (db != null)
                {
                    using (Autodesk.AutoCAD.DatabaseServices.OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                    {
                        using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)tr.GetObject(layerId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead))
                        {
                            bRet = (ltr.IsFrozen || ltr.IsOff);
                        }
                        tr.Commit();
                    }
                }
                return bRet;
            }
        }
        private void QuadatorApplication_Idle(object sender, EventArgs e)
        {
            // The handler removes itself first, so each registration made in ConvertBack runs
            // once.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= QuadatorApplication_Idle;
            // Objects on frozen or off layers are dropped from the selection, and the dialog
            // appears only when at least one was removed, with the count passed in.
            int iNumberOfObjectsOnFrozenOrOffLayer = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.RemoveNonEditableObjects(Autodesk.AutoCAD.Windows.Data.Selection.NonEditableType.LayerFrozenOrOff);
            if (iNumberOfObjectsOnFrozenOrOffLayer > 0)
            {
                Dictionary<string, string> taskDialogVars = new Dictionary<string, string>();
                taskDialogVars.Add("NumberOfObjectsOnFrozenOrTurnedOffLayer", iNumberOfObjectsOnFrozenOrOffLayer.ToString());
                Autodesk.Windows.TaskDialog taskDialog = Autodesk.Windows.TaskDialog.CreateFromFile(QuadatorTaskDialogs.Source(), QuadatorTaskDialogs.PropertiesObjectsMoveToFrozenOrOffLayers, taskDialogVars);
                taskDialog.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
            }
        }
    }


    #endregion
}
