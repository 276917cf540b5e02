/*
 * Value converters bind AutoCAD ribbon controls to drawing state. Point cloud stylization and
 * boundary settings are mapped between enum or short values and RibbonCommandButton indices. Angle
 * converters move between the control's radians and degree values adjusted by the ANGBASE and
 * ANGDIR system variables. Hatch converters turn pattern properties into a display string or a
 * type code and back. AngleToSysvarConverter keeps static state across calls: ConvertBack saves
 * AUNITS and sets it to 0, and the next Convert restores it. Several converters read the active
 * document, the selection or system variables each time they run.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Maps each PointCloudStylizationType to a button built with index 0 to 5, in the order
    /// TrueColor, SingleColor, NormalRamp, IntensityRamp, HeightRamp, ClassificationRamp.
    /// ConvertBack reads the button's UserData as that same index.
    /// </summary>
    class PointCloudExStylizationConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not a stylization enum, including null, are passed through unchanged
            // instead of being mapped.
            if (value == null || ((value is PointCloudStylizationType) == false))
                return value;
            PointCloudStylizationType type = (PointCloudStylizationType)value;
            switch (type)
            {
                case PointCloudStylizationType.TrueColor:
                    return new RibbonCommandButton((short)0);
                case PointCloudStylizationType.SingleColor:
                    return new RibbonCommandButton((short)1);
                case PointCloudStylizationType.NormalRamp:
                    return new RibbonCommandButton((short)2);
                case PointCloudStylizationType.IntensityRamp:
                    return new RibbonCommandButton((short)3);
                case PointCloudStylizationType.HeightRamp:
                    return new RibbonCommandButton((short)4);
                case PointCloudStylizationType.ClassificationRamp:
                    return new RibbonCommandButton((short)5);
                // Any other enum value falls back to index 0, the same button as TrueColor.
                default:
                    return new RibbonCommandButton((short)0);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a RibbonCommandButton whose UserData converts to a short;
            // otherwise the cast or conversion throws.
            short stylelization = System.Convert.ToInt16(((RibbonCommandButton)value).UserData);
            // Indices outside 0 to 5 leave this TrueColor default in place.
            PointCloudStylizationType type = PointCloudStylizationType.TrueColor;
            switch (stylelization)
            {
                case 0:
                    type = PointCloudStylizationType.TrueColor;
                    break;
                case 1:
                    type = PointCloudStylizationType.SingleColor;
                    break;
                case 2:
                    type = PointCloudStylizationType.NormalRamp;
                    break;
                case 3:
                    type = PointCloudStylizationType.IntensityRamp;
                    break;
                case 4:
                    type = PointCloudStylizationType.HeightRamp;
                    break;
                case 5:
                    type = PointCloudStylizationType.ClassificationRamp;
                    break;
            }
            return type;
        }

        #endregion
    }
	
    /// <summary>
    /// Combines three bound values (an int type, a default flag and an RGB flag) into one of four
    /// button indices, 0 to 3, and splits an index back into those three values.
    /// </summary>
    class PointCloudStylizationConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any null or unset input returns null before the unboxing casts below, so a binding
            // that is still loading never reaches them.
            foreach (object value in values)
            {
                if (value == null || value == DependencyProperty.UnsetValue)
                    return null;
            }
            // Later checks overwrite earlier ones, so the precedence is isRGB, then isDefault,
            // then type 1, then 0. For example, type 1 with isDefault true and isRGB false gives
            // 2.
            short style = 0;
            // values[0] must be a boxed int; unboxing any other numeric type throws.
            int type =  (int)values[0];
            bool isDefault = (bool)values[1];
            bool isRGB = (bool)values[2];
            if (type == 1)
                style = 1;
            if (isDefault)
                style = 2;
            if (isRGB)
                style = 3;
            return new RibbonCommandButton(style);
        }

        /// <summary>
        /// Inverse of Convert: index 1 sets type 1, index 2 sets only the default flag, index 3
        /// sets only the RGB flag. Any unknown index leaves all three entries null.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            short stylelization = System.Convert.ToInt16(((RibbonCommandButton)value).UserData);
            object[] backValues = new object[3];
            switch (stylelization)
            {
                case 0:
                    backValues[0] = 0;
                    backValues[1] = false;
                    backValues[2] = false;
                    break;
                case 1:
                    backValues[0] = 1;
                    backValues[1] = false;
                    backValues[2] = false;
                    break;
                case 2:
                    backValues[0] = 0;
                    backValues[1] = true;
                    backValues[2] = false;
                    break;
                case 3:
                    backValues[0] = 0;
                    backValues[1] = false;
                    backValues[2] = true;
                    break;
            }
            return backValues;
        }

        #endregion
    }

    /// <summary>
    /// Convert always returns false, so the bound control never shows as set. ConvertBack acts as a
    /// trigger: it regenerates point clouds, then returns the current POINTCLOUDAUTOUPDATE value
    /// (or 0 if no entry is found) to the source instead of the control's value.
    /// </summary>
    internal class PointCloudUpdateConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DatabaseServices.PointCloud.RegenPointClouds();
            Windows.Data.SystemVariable systemVariable = (Windows.Data.SystemVariable)Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["POINTCLOUDAUTOUPDATE"];
            return systemVariable == null ? 0 : systemVariable.Value;
        }

        #endregion
    }

    #region PDNB converters

    /// <summary>
    /// Chooses which of two NamedObjectCollection inputs the control lists. values[0] is the
    /// default, values[1] is used for classification, and values[2] carries the stylization.
    /// </summary>
    class PointCloudSchemeTypeConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If the selection does not hold exactly one object, the first collection is returned
            // before the null checks run.
            if (Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.Count != 1)
                return values[0] as Windows.Data.NamedObjectCollection;

            foreach (object value in values)
            {
                if (value == null || value == DependencyProperty.UnsetValue)
                    return null;
            }


            object unknown = values[2];
            if (!(unknown is PointCloudStylizationType))
                return null;

            PointCloudStylizationType type = (PointCloudStylizationType)unknown;
            // Only ClassificationRamp switches to the second collection; every other stylization
            // uses the first.
            if (PointCloudStylizationType.ClassificationRamp == type)
                return values[1] as Windows.Data.NamedObjectCollection;

            return values[0] as Windows.Data.NamedObjectCollection;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            // One-way only: writing back is not supported.
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// The converter parameter is a button index matching the stylization indices above. It checks
    /// whether the selected point clouds carry the data that button needs.
    /// </summary>
    class PointCloudExStylizationEnableConverter : IValueConverter
    {
        /// <summary>
        /// Opens each selected item for read in an open-close transaction. It returns true as soon
        /// as one PointCloudEx reports the property as anything but NotApplicable. With no active
        /// document or database it returns false.
        /// </summary>
        bool HasProperty(PointCloudProperty prop)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database database = doc == null ? null : doc.Database;
            if(database != null)
            {
                using (OpenCloseTransaction tr = database.TransactionManager.StartOpenCloseTransaction())
                {
                    foreach (System.ComponentModel.ICustomTypeDescriptor type in Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection)
                    {
                        Windows.Data.IDataItem dataItem = type as Windows.Data.IDataItem;
                        // Each selection item is treated as an IDataItem so its ObjectId can be
                        // opened.
                        DBObject obj = tr.GetObject(dataItem.ObjectId, OpenMode.ForRead);
                        if(obj != null && obj is PointCloudEx)
                        {
                            using (PointCloudEx pc = obj as PointCloudEx)
                            {
                                if (pc.HasProperty(prop) != PropertyState.NotApplicable)
                                    return true;
                            }
                        }
                    }

                    // Reached only when no selected point cloud has the property.
                    tr.Commit();
                }    
            }
            return false;
        }
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool enable = false;
            int button = System.Convert.ToInt32(parameter);
            // Index 2 needs normals, 3 needs intensity, and 5 needs classification data. Any other
            // parameter, including 0, 1 and 4, leaves enable false.
            switch (button)
            {
                case 2:
                    enable = HasProperty(PointCloudProperty.Normal);
                    break;
                case 3:
                    enable = HasProperty(PointCloudProperty.Intensity);
                    break;
                case 5:
                    // The || short-circuits, so ClassRGB is checked (a second pass over the
                    // selection) only when Classification is not applicable.
                    enable = HasProperty(PointCloudProperty.Classification)
                            || HasProperty(PointCloudProperty.ClassRGB);
                    break;
            }
            return enable;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Maps the short value to a button index in reverse order (0 to 2, 1 to 1, 2 to 0), and
    /// ConvertBack applies the same mirror.
    /// </summary>
    class PointCloudBoundaryConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-short values, including null, pass through unmapped.
            if (value == null || (value is Int16) == false)
                return value;

            // A short outside 0 to 2 keeps this default and selects button 0.
            short style = 0;
            switch ((Int16)value)
            {
                case 0:
                    style = 2;
                    break;
                case 1:
                    style = 1;
                    break;
                case 2:
                    style = 0;
                    break;
            }
            return new RibbonCommandButton(style);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return value;

            Int16 style = 0;
            bool bConverOk = true;
            // Only a FormatException is caught. It returns UnsetValue, so the binding does not
            // write to the source. Other exceptions, such as a failed cast, propagate.
            try
            {
                 style = System.Convert.ToInt16(((RibbonCommandButton)value).UserData);
            }
            catch (FormatException)
            {
                bConverOk = false;
            }
            if (!bConverOk)
                return DependencyProperty.UnsetValue;

            // Unmatched button indices produce 0.
            short result = 0;
            switch (style)
            {
                case 0:
                    result = 2;
                    break;
                case 1:
                    result = 1;
                    break;
                case 2:
                    result = 0;
                    break;
            }
            return result;
        }

        #endregion
    }

    class AngleToSysvarConverter : IValueConverter
    {
        // AUNITS value still to be restored, or -1 when nothing is pending
        private static int restoredAunits = -1;  

        #region IValueConverter Members
        //From Application to Control
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A pending AUNITS value means ConvertBack has just written degrees, so the incoming
            // value is treated as degrees. It is converted to radians for the control, for example
            // 90 becomes π/2, after the saved AUNITS is restored.
            if (restoredAunits >= 0)
            {
                Application.SetSystemVariable("AUNITS", restoredAunits);

                // The value must be a boxed double at this point.
                value = ((double)value) * Math.PI / 180.0;

                restoredAunits = -1; //don't evaluate twice!
            }

            return value;
        }

        //From Control to Application
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a double, including null, passes through unchanged.
            if (!(value is Double))
                return value;

            // Radians become degrees, are wrapped into [0, 360) and are mirrored when ANGDIR is
            // clockwise. For example, -π/2 gives -90, then 270, then 90 if clockwise.
            double degrees = ((double)value) * 180.0 / Math.PI;
            bool bClockwise = System.Convert.ToBoolean(Application.GetSystemVariable("ANGDIR"));
            degrees %= 360;
            if (degrees < 0)
                degrees += 360;
            if (bClockwise)
                degrees = 360 - degrees;

            // The current AUNITS is saved before it is overwritten, so the next Convert can put it
            // back.
            restoredAunits = System.Convert.ToInt32(Application.GetSystemVariable("AUNITS"));
            Application.SetSystemVariable("AUNITS", 0); //ensures the degree input appears in decimal. We will restore original AUNITS later.

            return degrees;
        }
        #endregion
    }

    /// <summary>
    /// Convert passes the value through unchanged. ConvertBack turns the control's radians into an
    /// angle measured from ANGBASE in the ANGDIR direction and returns it in radians.
    /// </summary>
    class HatchAngleToHECommandConverter : IValueConverter
    {
        #region IValueConverter Members
        //From Application to Control
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        //From Control to Application
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Double))
                return value;

            double gui_degrees = (((double)value) * 180.0 / Math.PI);
            // ANGBASE is read as a boxed double in radians and converted to degrees, like the
            // control's value.
            double base_degrees = (((double)(Double)Application.GetSystemVariable("ANGBASE")) * 180.0 / Math.PI);
            bool bClockwise = System.Convert.ToBoolean(Application.GetSystemVariable("ANGDIR"));
            // Example: a control value of π/2 (90°) with ANGBASE 0 gives 90° counterclockwise,
            // returned as π/2. Clockwise it gives 270°, returned as 3π/2.
            double he_degrees = gui_degrees - base_degrees;
            he_degrees %= 360;
            if (he_degrees < 0)
                he_degrees += 360;
            if (bClockwise)
                he_degrees = 360 - he_degrees;
            // The second wrap turns the 360 that a clockwise mirror makes from 0 back into 0.
            he_degrees %= 360;
            if (he_degrees < 0)
                he_degrees += 360;

            return he_degrees * Math.PI / 180.0;
        }
        #endregion
    }

    /// <summary>
    /// The fields hold the base angle and direction that ConvertBack uses. They are first read from
    /// ANGBASE and ANGDIR when the converter is built, then refreshed from the bound values on
    /// every Convert.
    /// </summary>
    class AngleToBaseDirAngleConverter : IMultiValueConverter
    {
        private double m_anglebase;
        private bool m_bClockwise;

        public AngleToBaseDirAngleConverter()
        {
            m_anglebase = ((Double)Application.GetSystemVariable("ANGBASE") * 180.0 / Math.PI);
            m_bClockwise = System.Convert.ToBoolean(Application.GetSystemVariable("ANGDIR"));
        }

        #region IMultiValueConverter Members
        //From application to control
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Requires exactly three non-null values: raw angle, base angle and clockwise flag.
            if (values == null || values.Length != 3)
                return null;
            if (values[0] == null || values[1] == null || values[2] == null)
                return null;

            double raw_degrees = System.Convert.ToDouble(values[0]);
            m_anglebase = System.Convert.ToDouble(values[1]);
            m_bClockwise = System.Convert.ToBoolean(values[2]);

            // Example: raw 30 with base 90 gives -60, which wraps to 300. If clockwise, it is
            // mirrored to 60.
            double degrees = raw_degrees - m_anglebase;
            degrees %= 360;
            if (degrees < 0)
                degrees += 360;
            if (m_bClockwise)
                degrees = 360 - degrees;
            degrees %= 360;
            if (degrees < 0)
                degrees += 360;

            return degrees;
        }

        //From control to application
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only the angle is written back; base and direction get Binding.DoNothing, so those
            // sources stay untouched.
            object[] returns = new object[3];
            returns[1] = returns[2] = System.Windows.Data.Binding.DoNothing;

            // Reverses Convert: it undoes the mirror, then adds the base. For example, 60
            // clockwise with base 90 gives 300, then 390, which wraps to 30, the original raw
            // angle.
            double degrees = (double)System.Convert.ToDouble(value);
            if (m_bClockwise)
                degrees = 360 - degrees;
            degrees += m_anglebase;
            degrees %= 360;
            if (degrees < 0)
                degrees += 360;

            returns[0] = degrees;
            return returns;
        }
        #endregion
    }

    #endregion

    /// <summary>
    /// Of five bound values, only the first (the pattern angle) is used. It is shown as a formatted
    /// angle string and parsed back to a number, while the other four are left alone on write-back.
    /// </summary>
    class MultiValueToHatchAngleConverter : IMultiValueConverter
    {
        /// <summary>
        /// True when the value's string form parses as a double under the current culture.
        /// </summary>
        internal static bool isNumber(object value)
        {
            if (value == null)
                return false;

            double find = 0;
            return double.TryParse(value.ToString(), out find);
        }

        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 5)
                return null;
            // A null angle is shown as Util.VariesString rather than a number.
            if (values[0] == null)//PatternAngle
                return Util.VariesString;
            // Non-numeric values are replaced by 0.0 before formatting.
            if (!isNumber(values[0]))
                values[0] = 0.0;
            return (Autodesk.AutoCAD.Internal.Utils.AngleToString((double)values[0]));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The first entry starts as the raw value, so a non-string input is passed back
            // unchanged.
            object[] returns = new object[5];
            returns[0] = value;
            returns[1] = returns[2] = returns[3] = returns[4] = System.Windows.Data.Binding.DoNothing;

            if (value is System.String)
            {
                double degrees = 0;
                // A string that fails to parse is written back as 0.0, not rejected.
                if (Autodesk.AutoCAD.Internal.Utils.StringToAngle((System.String)value, ref degrees) == true)
                    returns[0] = degrees;
                else
                    returns[0] = 0.0;  //substitute this for all bogus entries

                return returns;
            }
            return returns;
        }
        #endregion
    }

   

    /// <summary>
    /// Turns a gradient flag and a pattern name into a short hatch-type code for the control.
    /// ConvertBack turns the chosen code back into a flag and a pattern name.
    /// </summary>
    class MultiValueToHatchTypeConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members


        //"Hatch type" - Affects the other Hatch properties
        private enum HatchType:short
        {
              /// <summary>
              /// The numeric values (0 to 4) are the codes exchanged with the control, so
              /// reordering members changes their meaning.
              /// </summary>
              kSolid = 0
            , kGradient
 	        , kPattern // RETAIN THESE LINES IN THIS ORDER!!
	        , kUserDefined
            , kVarious //only used on getting
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A wrong value count or a null first value reports kVarious.
            if (values == null || values.Length != 2)
                return (Int16)HatchType.kVarious;
            if (values[0] == null)//PatternType
                return (Int16)HatchType.kVarious;
            bool isGradient = System.Convert.ToBoolean(values[0]);
            string sPattern = values[1] as string;

            HatchType type = HatchType.kPattern;
            // Gradient takes precedence over the name. An empty name gives kVarious, SOLID and
            // USER are matched case-insensitively through ToUpper, and any other name is a
            // predefined pattern.
            if (isGradient)
                type = HatchType.kGradient;
            else if (string.IsNullOrEmpty(sPattern))
                type = HatchType.kVarious;
            else if (sPattern.ToUpper() == "SOLID")
                type = HatchType.kSolid;
            else if (sPattern.ToUpper() == "USER")
                type = HatchType.kUserDefined;
            else
                type = HatchType.kPattern;

            return (Int16)type;
        }

        //From control to application
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            object[] returns = new object[2];
            // The value must be a boxed Int16. Gradient sets the flag to 1 and leaves the name
            // untouched. Solid and user set fixed names, and pattern restores HPLASTPATTERN.
            // kVarious and any unknown code throw NotSupportedException.
            switch ((HatchType)(Int16)value)
            {
                case HatchType.kGradient:
                    returns[0] = (short)1;
                    returns[1] = System.Windows.Data.Binding.DoNothing;
                    break;
                case HatchType.kSolid:
                    returns[0] = (short)0;
                    returns[1] = "SOLID";
                    break;
                case HatchType.kUserDefined:
                    returns[0] = (short)0;
                    returns[1] = "USER";
                    break;
                case HatchType.kPattern:
                    returns[0] = (short)0;
                    returns[1] = (string)Application.GetSystemVariable("HPLASTPATTERN");
                    break;

                default:
                    throw new NotSupportedException();
            }
            return returns;
        }
        #endregion
    }
}
