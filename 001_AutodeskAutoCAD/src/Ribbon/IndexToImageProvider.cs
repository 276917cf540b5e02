/*
 * Selects one of four images by a numeric index and exposes the choice as CurrentImage for
 * binding. Changing Index runs OnIndexChanged, which calls UpdateCurrentImage to copy Image0
 * through Image3 into CurrentImage, or null for any other index. The constructor also subscribes
 * UpdateCurrentImage to PropertyChanged of the COLORTHEME system variable, so a theme change
 * repeats the selection and picks up whatever the four image properties hold at that moment.
 * Setting an image property alone does not refresh CurrentImage; a later Index change or theme
 * change is needed.
 */
using System;

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Converts an integer index into one of 4 images.
    /// </summary>
    class IndexToImageProvider : DependencyObject
    {
        /// <summary>
        /// Typed as object so bindings can supply numbers of different types or strings; the value
        /// must be something Convert.ToInt32 accepts.
        /// </summary>
        public object Index { get { return GetValue(IndexProperty); } set { SetValue(IndexProperty, value); } }
        public ImageSource CurrentImage { get { return (ImageSource)GetValue(CurrentImageProperty); } set { SetValue(CurrentImageProperty, value); } }
        public ImageSource Image0 { get { return (ImageSource)GetValue(Image0Property); } set { SetValue(Image0Property, value); } }
        public ImageSource Image1 { get { return (ImageSource)GetValue(Image1Property); } set { SetValue(Image1Property, value); } }
        public ImageSource Image2 { get { return (ImageSource)GetValue(Image2Property); } set { SetValue(Image2Property, value); } }
        public ImageSource Image3 { get { return (ImageSource)GetValue(Image3Property); } set { SetValue(Image3Property, value); } }

        // Using a DependencyProperty as the backing store for IndexProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IndexProperty =
          DependencyProperty.Register("Index", typeof(object), typeof(IndexToImageProvider), new PropertyMetadata(-1, new PropertyChangedCallback(OnIndexChanged)));
        /// <summary>
        /// Within this class, CurrentImage is written only by UpdateCurrentImage, so a value set
        /// from outside is replaced at the next update.
        /// </summary>
        public static readonly DependencyProperty CurrentImageProperty =
          DependencyProperty.Register("CurrentImage", typeof(ImageSource), typeof(IndexToImageProvider), new PropertyMetadata(null));
        public static readonly DependencyProperty Image0Property =
          DependencyProperty.Register("Image0", typeof(ImageSource), typeof(IndexToImageProvider), new PropertyMetadata(null));
        public static readonly DependencyProperty Image1Property =
          DependencyProperty.Register("Image1", typeof(ImageSource), typeof(IndexToImageProvider), new PropertyMetadata(null));
        public static readonly DependencyProperty Image2Property =
          DependencyProperty.Register("Image2", typeof(ImageSource), typeof(IndexToImageProvider), new PropertyMetadata(null));
        public static readonly DependencyProperty Image3Property =
          DependencyProperty.Register("Image3", typeof(ImageSource), typeof(IndexToImageProvider), new PropertyMetadata(null));

        /// <summary>
        /// Static because property-changed callbacks are registered in metadata; it routes back to
        /// the instance whose Index changed. The default of -1 never raises it, so CurrentImage
        /// stays null until Index is first given a different value.
        /// </summary>
        private static void OnIndexChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Call our classes method to react to a Change in the value
            (sender as IndexToImageProvider).UpdateCurrentImage();
        }

        /// <summary>
        /// Creates a new provider object, and hooks the PropertyChanged event of the
        /// Color Theme System Variable so that it will update its chosen images.
        /// </summary>
        public IndexToImageProvider()
        {
            SystemVariable systemVariable = (SystemVariable)Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["COLORTHEME"];
            if (systemVariable != null)
            {
                // Any PropertyChanged raised by the variable triggers reselection, not only a
                // change of its Value.
                systemVariable.PropertyChanged += new PropertyChangedEventHandler(this.UpdateCurrentImage);
            }
        }

        /// <summary>
        /// The optional parameters let this method serve both as the PropertyChanged handler and as
        /// a plain call from OnIndexChanged.
        /// </summary>
        private void UpdateCurrentImage(object sender = null, PropertyChangedEventArgs e = null)
        {
            // Convert.ToInt32 returns 0 for null, so a null Index shows Image0. A string such as
            // "2" becomes 2 and selects Image2, while a value that cannot be converted throws.
            int index = Convert.ToInt32(Index);
            switch (index)
            {
                case (0):
                    this.CurrentImage = this.Image0;
                    break;
                case (1):
                    this.CurrentImage = this.Image1;
                    break;
                case (2):
                    this.CurrentImage = this.Image2;
                    break;
                case (3):
                    this.CurrentImage = this.Image3;
                    break;
                // Any index outside 0 to 3, such as the default -1 or 7, clears CurrentImage.
                default:
                    this.CurrentImage = null;
                    break;
            }
        }
    }
}
