/*
 * Produces a gallery image for a database ObjectId. GetImage hands the id, the current ImageWidth
 * and ImageHeight, and the BackgroundColor to the subclass's CreateImage and returns its result.
 * As an IImageCache, it looks images up by id rather than by name, and it holds no store of images
 * of its own, so every call goes back to CreateImage. BackgroundColor follows the COLORTHEME
 * system variable through a binding that the constructor makes with ColorThemeConverter.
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
    public abstract class GalleryNonCacheableImage : DependencyObject, IImageCache
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource",
                typeof(IList<ICustomTypeDescriptor>), typeof(GalleryNonCacheableImage));
        public IList<ICustomTypeDescriptor> ItemsSource
        {
            get { return (IList<ICustomTypeDescriptor>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }



        public static readonly DependencyProperty BackgroundColorProperty =
                    DependencyProperty.Register("BackgroundColor", typeof(Color),
                    typeof(GalleryNonCacheableImage));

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

        public GalleryNonCacheableImage()
        {
            // Binding to the variable's Value lets the color follow the theme without any event
            // handling here; if the variable is missing, no binding is made and BackgroundColor
            // must be set directly.
            SystemVariable systemVariable = (SystemVariable)Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["COLORTHEME"];
            if (systemVariable != null)
            {
                Binding binding = new Binding("Value");
                binding.Source = systemVariable;
                binding.Converter = new ColorThemeConverter();
                BindingOperations.SetBinding(this, GalleryNonCacheableImage.BackgroundColorProperty, binding);
            }
        }

        public ImageSource GetImage(Autodesk.AutoCAD.DatabaseServices.ObjectId id)
        {
            // Width, height and color are read on each call, so changes to ImageWidth, ImageHeight
            // or the theme apply to the next image created.
            return CreateImage(id, mImageWidth, mImageHeight, BackgroundColor);
        }

        protected abstract ImageSource CreateImage(
                        Autodesk.AutoCAD.DatabaseServices.ObjectId id, 
                        int width, int height,
                        Color backgroundColor);

	    /// <summary>
	    /// Both sizes start at 48 and are not validated before being passed to CreateImage.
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
