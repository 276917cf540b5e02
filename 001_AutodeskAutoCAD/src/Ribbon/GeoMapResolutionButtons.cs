using System;
using System.Windows;
using AcRGE = Autodesk.AutoCAD.Ribbon;


namespace Autodesk.AutoCAD.Ribbon
{
    #region SystemVariableToggleButtons

    class GeoMapResolutionFineToggleButtonConverter : SystemVariableToggleButtonConverter
    {
        protected override bool IsChecked(object value)
        {
            // The sign of the system variable value chooses the button: positive is fine, zero is
            // optimal, negative is coarse, so exactly one of the three is checked.
            return (short)value > 0;
        }
    }

    class GeoMapResolutionOptimalToggleButtonConverter : SystemVariableToggleButtonConverter
    {
        protected override bool IsChecked(object value)
        {
            // The unboxing cast requires the variable to arrive as a short; any other boxed
            // numeric type throws.
            return (short)value == 0;
        }
    }

    class GeoMapResolutionCoarseToggleButtonConverter : SystemVariableToggleButtonConverter
    {
        protected override bool IsChecked(object value)
        {
            return (short)value < 0;
        }
    }
    #endregion

    /// <summary>
    /// Represents a RibbonDataBoundDropDown used by the Geomap tools
    /// </summary>
    public class GeomapRibbonDataBoundDropDown : RibbonDataBoundDropDown
    {
        /// <summary>
        /// Constructor default for the DataBoundDropDown
        /// </summary>
        public GeomapRibbonDataBoundDropDown() : base()
        {

        }

        /// <summary>
        /// Needed to override this method to prevent the initialization
        /// of the ItemsSource in the XAML file
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">EventArgs for the event</param>
        protected override void OnInitialized(Object sender, EventArgs e)
        {

        }


    }
}
