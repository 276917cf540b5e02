/*
 * Holds the display state of one Quick View thumbnail as WPF dependency properties, so bound
 * templates can read its image, name, tooltips, button images and the Active and Current flags.
 * Each CLR property wraps GetValue and SetValue on one registered property, and the defaults are
 * those of the type (false, 0.0 or null) because no metadata is given. The ImageWidth setter also
 * derives TextBoxMaxWidth from the file-type icon, so FileTypeIcon must be set first for the icon
 * width to be taken off. Level and Index are plain fields fixed by the public constructor, and
 * each change of Active's value raises ActiveChanged once base handling is done.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;


namespace Autodesk.AutoCAD.Windows
{
  /// <summary>
  /// Animatable is a Freezable, which is why CreateInstanceCore has to be overridden below.
  /// </summary>
  internal class QuickViewData: Animatable
  {
    #region DP fields
    /// <summary>
    /// Fields carry an m prefix but are registered under the bare names, and those registered names
    /// are what bindings and OnPropertyChanged see.
    /// </summary>
    public static readonly DependencyProperty mHasChildProperty =
      DependencyProperty.RegisterAttached("HasChild", typeof (bool), typeof(QuickViewData));
    public static readonly DependencyProperty mImageProperty =
      DependencyProperty.RegisterAttached("Image", typeof (BitmapSource), typeof(QuickViewData));
    public static readonly DependencyProperty mImageToolTipProperty =
      DependencyProperty.RegisterAttached("ImageToolTip", typeof (string), typeof(QuickViewData));
    /// <summary>
    /// The registered name "Active" is the string OnPropertyChanged compares against, so renaming
    /// it here silently stops ActiveChanged from firing.
    /// </summary>
    public static readonly DependencyProperty mActive =
      DependencyProperty.RegisterAttached("Active", typeof (bool), typeof(QuickViewData));
    public static readonly DependencyProperty mCurrent =
      DependencyProperty.RegisterAttached("Current", typeof (bool), typeof(QuickViewData));
    public static readonly DependencyProperty mLeftButtonImageProperty =
      DependencyProperty.RegisterAttached("LeftButtonImage", typeof (BitmapImage), typeof(QuickViewData));
    public static readonly DependencyProperty mRightButtonImageProperty =
      DependencyProperty.RegisterAttached("RightButtonImage", typeof (BitmapImage), typeof(QuickViewData));
    public static readonly DependencyProperty mFileTypeIconProperty =
      DependencyProperty.RegisterAttached("FileTypeIcon", typeof (BitmapImage), typeof(QuickViewData));
    public static readonly DependencyProperty mImageNameProperty =
      DependencyProperty.RegisterAttached("ImageName", typeof(string), typeof(QuickViewData));
    public static readonly DependencyProperty mIsImageNameEditableProperty =
      DependencyProperty.RegisterAttached("IsImageNameEditable", typeof (bool), typeof(QuickViewData));
    /// <summary>
    /// Untyped slot for the owner's object; the documents control expects a Document here and
    /// treats anything else as no document.
    /// </summary>
    public static readonly DependencyProperty mCustomDataProperty =
      DependencyProperty.RegisterAttached("CustomData", typeof (object), typeof(QuickViewData));

    public static readonly DependencyProperty mLeftButtonToolTipProperty =
      DependencyProperty.RegisterAttached("LeftButtonToolTip", typeof(string), typeof(QuickViewData));
    public static readonly DependencyProperty mRightButtonToolTipProperty =
      DependencyProperty.RegisterAttached("RightButtonToolTip", typeof(string), typeof(QuickViewData));
    public static readonly DependencyProperty mImageWidthProperty =
      DependencyProperty.RegisterAttached("ImageWidth", typeof(double), typeof(QuickViewData));
    /// <summary>
    /// Normally written only through the ImageWidth setter, which derives it.
    /// </summary>
    public static readonly DependencyProperty mTextBoxMaxWidthProperty =
      DependencyProperty.RegisterAttached("TextBoxMaxWidth", typeof(double), typeof(QuickViewData));
    #endregion

    #region public DP accessor
    public bool HasChild
    {
      get
      {
        return ((bool) GetValue(mHasChildProperty));
      }
      set
      {
        SetValue(mHasChildProperty, value);
      }
    }

    public BitmapSource Image
    {
      get
      {
        return ((BitmapSource) (GetValue(mImageProperty)));
      }
      set
      {
        SetValue(mImageProperty, value);
      }
    }

    public string ImageToolTip
    {
      get
      {
        return ((string) GetValue(mImageToolTipProperty));
      }
      set
      {
        SetValue(mImageToolTipProperty, value);
      }
    }

    public bool Active
    {
      get
      {
        return ((bool) GetValue(mActive));
      }
      set
      {
        SetValue(mActive, value);
      }
    }

    public bool Current
    {
      get
      {
        return ((bool)GetValue(mCurrent));
      }
      set
      {
        SetValue(mCurrent, value);
      }
    }

    public BitmapImage LeftButtonImage
    {
      get
      {
        return ((BitmapImage)GetValue(mLeftButtonImageProperty));
      }
      set
      {
        SetValue(mLeftButtonImageProperty, value);
      }
    }

    public BitmapImage RightButtonImage
    {
      get
      {
        return ((BitmapImage)GetValue(mRightButtonImageProperty));
      }
      set
      {
        SetValue(mRightButtonImageProperty, value);
      }
    }

    public BitmapImage FileTypeIcon
    {
      get
      {
        return ((BitmapImage)GetValue(mFileTypeIconProperty));
      }
      set
      {
        SetValue(mFileTypeIconProperty, value);
      }
    }

    public string ImageName
    {
      get 
      {
        return ((string) GetValue(mImageNameProperty));
      }
      set 
      {
        SetValue(mImageNameProperty, value);
      }
    }

    public bool IsImageNameEditable
    {
      get
      {
        return ((bool)GetValue(mIsImageNameEditableProperty));
      }
      set
      {
        SetValue(mIsImageNameEditableProperty, value);
      }
    }

    public object CustomData
    {
      get
      {
        return (GetValue(mCustomDataProperty));
      }
      set
      {
        SetValue(mCustomDataProperty, value);
      }
    }

    public string LeftButtonToolTip
    {
      get
      {
        return ((string)GetValue(mLeftButtonToolTipProperty));
      }
      set
      {
        SetValue(mLeftButtonToolTipProperty, value);
      }
    }

    public string RightButtonToolTip
    {
      get
      {
        return ((string)GetValue(mRightButtonToolTipProperty));
      }
      set
      {
        SetValue(mRightButtonToolTipProperty, value);
      }
    }

    public double ImageWidth
    {
      get
      {
        return ( (double) GetValue(mImageWidthProperty) );
      }
      set
      {
        // The width is stored first so that the reads of ImageWidth below see the new value.
        SetValue(mImageWidthProperty, value);
        // Example: ImageWidth 200 with a 16-wide icon gives TextBoxMaxWidth 184, and with no icon
        // it gives 200; setting FileTypeIcon later does not recompute it.
        if(FileTypeIcon == null)
        {
          TextBoxMaxWidth = ImageWidth;
        }
        else
        {
          TextBoxMaxWidth = ImageWidth - FileTypeIcon.Width;
        }
      }
    }

    public double TextBoxMaxWidth
    {
      get
      {
        return ( (double) GetValue(mTextBoxMaxWidthProperty) );
      }
      set
      {
        SetValue(mTextBoxMaxWidthProperty, value);
      }
    }

    #endregion

    public delegate void ActiveChangedEventHandler(object sender, EventArgs e);
    /// <summary>
    /// Raised from OnPropertyChanged with empty EventArgs and this item as sender.
    /// </summary>
    public event ActiveChangedEventHandler ActiveChanged;

    /// <summary>
    /// Stays -1 on instances built by the private constructor, such as Freezable clones, because
    /// cloning copies dependency property values and not plain fields.
    /// </summary>
    private int mLevel = -1;
    public int Level {get {return (mLevel);}}

    private int mIndex = -1;
    public int Index {get {return (mIndex);}}

    /// <summary>
    /// Used only by CreateInstanceCore, so Level and Index keep their -1 defaults.
    /// </summary>
    private QuickViewData() : base()
    {}

    public QuickViewData(int level, int index) : base()
    {
      mLevel = level;
      mIndex = index;
    }

    /// <summary>
    /// Freezable cloning calls this to get a blank instance and then copies the registered property
    /// values onto it.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      return (new QuickViewData());
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);

      // WPF calls OnPropertyChanged only when the effective value changes, so setting Active to
      // the value it already has raises nothing.
      if(e.Property.Name == "Active")
        if(ActiveChanged != null)
          ActiveChanged(this, new EventArgs()); // call delegate to our subscriber
    }
  }
}
