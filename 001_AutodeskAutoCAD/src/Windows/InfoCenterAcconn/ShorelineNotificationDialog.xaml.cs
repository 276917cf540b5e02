using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Internal.InfoCenter;
using Autodesk.Windows;
using System;
using System.Windows;
using System.Windows.Input;
using ResxResource = Autodesk.AutoCAD.Windows.InfoCenter.Resx;

namespace Autodesk.AutoCAD.Windows.InfoCenterAcconn
{
  /// <summary>
  /// Interaction logic for  ShorelineNotificationDialog.xaml
  /// </summary>
  public partial class ShorelineNotificationDialog : System.Windows.Window
  {
    /// <summary>
    /// DependencyProperty as the backing store for WindowTitle.
    /// This enables animation, styling, binding, etc...
    /// </summary>
    public static readonly DependencyProperty WindowTitleProperty =
        DependencyProperty.Register("WindowTitle", typeof(string), typeof(ShorelineNotificationDialog), new PropertyMetadata(string.Empty));

    /// <summary>
    /// DependencyProperty as the backing store for DisplayUrl.
    /// This enables animation, styling, binding, etc...
    /// </summary>
    public static readonly DependencyProperty DisplayUrlProperty =
        DependencyProperty.Register("DisplayUrl", typeof(string), typeof(ShorelineNotificationDialog), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty CloseButtonProperty =
        DependencyProperty.Register("CloseButton", typeof(string), typeof(ShorelineNotificationDialog), new PropertyMetadata(string.Empty));

    public ShorelineNotificationDialog()
    {
      InitializeComponent();
      // PreviewKeyDown tunnels from the window, so Escape is seen before the hosted browser or
      // button can consume it.
      PreviewKeyDown += new KeyEventHandler(HideOnEscape);
      // The close button text comes from resources; the XAML binds to this property, so it must be
      // set here to show a caption.
      CloseButton = ResxResource.GetString("RibbonMenuClose");
    }

    /// <summary>
    /// Gets or sets the window title.
    /// </summary>
    public string WindowTitle {
      get {
        return (string)GetValue(WindowTitleProperty);
      }
      set {
        SetValue(WindowTitleProperty, value);
      }
    }

    public string DisplayUrl {
      get {
        return (string)GetValue(DisplayUrlProperty);
      }
      set {
        SetValue(DisplayUrlProperty, value);
        // Setting the property navigates at once, so webBrowser1 must already exist; assigning
        // before InitializeComponent would fail.
        webBrowser1.Navigate(DisplayUrl);
      }
    }

    public string CloseButton {
      get {
        return (string)GetValue(CloseButtonProperty);
      }
      set {
        SetValue(CloseButtonProperty, value);
      }
    }

    /// <summary>
    /// Removes the window icon and the size context menu once
    /// the window source has been initialized.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
      // The native window handle exists only after the base call, so icon and menu removal must
      // follow it.
      base.OnSourceInitialized(e);
      Autodesk.AutoCAD.Win32.RemoveIcon(this);
      Autodesk.AutoCAD.Win32.RemoveSizeContextMenu(this);
    }

    private void HideOnEscape(object sender, KeyEventArgs e)
    {
      // User hit escape to dismiss this dialog. Hide the dialog.
      if (e.Key == Key.Escape)
        Hide();
    }

    private void webBrowser1_MouseUp(object sender, MouseButtonEventArgs e)
    {
    }

    /// <summary>
    /// The button hides rather than closes, matching Escape and the title bar close.
    /// </summary>
    private void OnClose(object sender, RoutedEventArgs e)
    {
      this.Hide();
    }

    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Cancelling the close keeps the window alive so the same instance can be shown again;
      // closing a WPF window disposes it and a later Show would throw.
      e.Cancel = true;
      this.Hide();
    }

  }
}
