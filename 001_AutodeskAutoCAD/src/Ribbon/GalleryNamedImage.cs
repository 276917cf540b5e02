/*
 * Supplies gallery images by object name. A caller asks GetNamedImage for a name, and the request
 * is forwarded to the subclass's CreateImage together with the current ImageWidth, ImageHeight and
 * BackgroundColor. BackgroundColor is a dependency property that the constructor binds, through
 * ColorThemeConverter, to the Value of the COLORTHEME system variable, so images created after a
 * theme change receive the converted color. Subclasses decide how each image is drawn, and this
 * base class gathers the size and color inputs for them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.ApplicationServices;


namespace Autodesk.AutoCAD.Ribbon
{
    public abstract class GalleryNamedImage : DependencyObject, INamedImageProvider
    {
        /// <summary>
        /// Registered as a dependency property so the item list can be supplied through WPF binding
        /// or styling.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource",
                typeof(IList<ICustomTypeDescriptor>), typeof(GalleryNamedImage));
        public IList<ICustomTypeDescriptor> ItemsSource
        {
            get { return (IList<ICustomTypeDescriptor>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }


        /// <summary>
        /// Defines the BackgroundColor property
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty =
                    DependencyProperty.Register("BackgroundColor", typeof(Color),
                    typeof(GalleryNamedImage));

        /// <summary>
        /// Gets or sets the BackgroundColor property. This property represents the 
        /// background color of the blocks drawn.  An opaque color value is the best 
        /// option.
        /// </summary>
        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public GalleryNamedImage()
        {
            // If the COLORTHEME variable is not found, no binding is made and BackgroundColor
            // keeps its default until it is set directly.
            SystemVariable systemVariable = (SystemVariable)Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["COLORTHEME"];
            if (systemVariable != null)
            {
                Binding binding = new Binding("Value");
                binding.Source = systemVariable;
                binding.Converter = new ColorThemeConverter();
                BindingOperations.SetBinding(this, GalleryNamedImage.BackgroundColorProperty, binding);
            }
        }

        /// <summary>
        /// BackgroundColor is read at call time, so each image uses the theme color in effect when
        /// it is requested; images already returned keep the color they were made with.
        /// </summary>
        public ImageSource GetNamedImage(string objectName)
        {
            return
                CreateImage(objectName,
                    mImageWidth, mImageHeight,
                    BackgroundColor);
        }

        protected abstract ImageSource CreateImage(
            string objectName, 
            int width, int height,
            Color backgroundColor);

	    /// <summary>
	    /// Width and height both start at 48 and are passed to CreateImage unchecked, so zero or
	    /// negative sizes reach the subclass as given.
	    /// </summary>
	    int mImageWidth = 48;
	    public int ImageWidth
	    {
		    get { return mImageWidth;}
		    set { mImageWidth = value;}
	    }
	    int mImageHeight = 48;
	    public int ImageHeight
	    {
		    get { return mImageHeight;}
		    set { mImageHeight = value;}
	    }
    }
}
