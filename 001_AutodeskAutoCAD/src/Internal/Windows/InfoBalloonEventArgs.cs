using System;
using System.Windows.Media;

namespace Autodesk.AutoCAD.Internal.Windows
{
  /// <summary>
  /// Representation of event args to subscribe to the ShowInfoBalloon event.
  /// </summary>
  public class InfoBalloonEventArgs
  {
    /// <summary>
    /// Only one content form is filled per instance: the Uri image, the ImageSource image or the
    /// XAML fragment. Fields of the unused forms stay null.
    /// </summary>
    private string mMessageId;
    private string mAppName;
    private string mTitle;
    private string mMainMessage;
    private string mDetailMessage;
    private string mXamlFragment;
    private Uri mImage;
    private ImageSource mImageSource;
    /// <summary>
    /// Set to true only by the XAML constructor; consumers should check it before choosing between
    /// the message and image fields and XamlFragment.
    /// </summary>
    private bool mUseXaml;

    /// <summary>
    /// Create the event args object for subscribers to ShowInfoBalloon
    /// </summary>
    /// <param name="messageId">The message id</param>
    /// <param name="appName">The application name</param>
    /// <param name="title">The title of the info balloon</param>
    /// <param name="mainMessage">The main message string</param>
    /// <param name="detailMessage">The detail message string</param>
    /// <param name="image">A reference to an image</param>
    public InfoBalloonEventArgs(string messageId, string appName, string title, string mainMessage, string detailMessage, Uri image)
    {
      mMessageId = messageId;
      mAppName = appName;
      mTitle = title;
      mMainMessage = mainMessage;
      mDetailMessage = detailMessage;
      // ImageSource stays null here, so a consumer falls back to this Uri.
      mImage = image;
      mUseXaml = false;
    }

    /// <summary>
    /// Create the event args object for subscribers to ShowInfoBalloon
    /// </summary>
    /// <param name="messageId">The message id</param>
    /// <param name="appName">The application name</param>
    /// <param name="title">The title of the info balloon</param>
    /// <param name="mainMessage">The main message string</param>
    /// <param name="detailMessage">The detail message string</param>
    /// <param name="image">A reference to an image</param>
    public InfoBalloonEventArgs(string messageId, string appName, string title, string mainMessage, string detailMessage, ImageSource image)
    {
      mMessageId = messageId;
      mAppName = appName;
      mTitle = title;
      mMainMessage = mainMessage;
      mDetailMessage = detailMessage;
      // Image (the Uri) stays null here, so a consumer reads ImageSource.
      mImageSource = image;
      mUseXaml = false;
    }

    /// <summary>
    /// Create the event args object for subscribers to ShowInfoBalloon
    /// </summary>
    /// <param name="messageId">The message id</param>
    /// <param name="appName">The application name</param>
    /// <param name="title">The title of the info balloon</param>
    /// <param name="xaml">Xaml string fragment containing a Panel object</param>
    public InfoBalloonEventArgs(string messageId, string appName, string title, string xaml)
    {
      mMessageId = messageId;
      mAppName = appName;
      mTitle = title;
      // MainMessage, DetailMessage and both image fields stay null on this path.
      mXamlFragment = xaml;
      mUseXaml = true;
    }

    /// <summary>
    /// A string representing the message ID
    /// </summary>
    public string MessageID
    {
      get { return mMessageId; }
    }

    /// <summary>
    /// A string representing the Application Name
    /// </summary>
    public string AppName
    {
      get { return mAppName; }
    }

    /// <summary>
    /// A string representing the title.
    /// </summary>
    public string Title
    {
      get { return mTitle; }
    }

    /// <summary>
    /// A string representing the main message
    /// </summary>
    public string MainMessage
    {
      get { return mMainMessage; }
    }

    /// <summary>
    /// A string representing the detail message
    /// </summary>
    public string DetailMessage
    {
      get { return mDetailMessage; }
    }

    /// <summary>
    /// A string representing a xaml fragment containing a panel object
    /// </summary>
    public string XamlFragment
    {
      // Non-null only when UseXaml is true.
      get { return mXamlFragment; }
    }

    /// <summary>
    /// A reference to an image.
    /// </summary>
    public Uri Image
    {
      // Null unless the Uri constructor was used.
      get { return mImage; }
    }

    /// <summary>
    /// Returns true if the xaml flag is used.
    /// </summary>
    public bool UseXaml
    {
      get { return mUseXaml; }
    }

    /// <summary>
    /// A reference to an ImageSource.
    /// </summary>
    public ImageSource ImageSource
    {
      // Null unless the ImageSource constructor was used.
      get { return mImageSource; }
    }
  }
}
