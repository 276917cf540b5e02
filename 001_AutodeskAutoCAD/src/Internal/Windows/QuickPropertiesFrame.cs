using System;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using System.Windows.Interop;

namespace Autodesk.AutoCAD.Internal.Windows
{
  /// <summary> Event arguments which include the ID of the main command button of the Quick Properties window.</summary>
  public class QuickPropertiesFrameEventArgs : EventArgs
  {
    private string mId;

    /// <summary>
    /// Id is the RibbonCommandItem.Id of the clicked button.
    /// </summary>
    internal QuickPropertiesFrameEventArgs(string id) { mId = id; }
    public string Id { get { return mId; } }
  }

  /// <summary> Freezable floating frame for the Quick Properties window. Its buttons are the
  /// QuickPropertiesFrameButtons resource; their ids are the host's handler's, and no code of this
  /// assembly names one, so the resource holds none.</summary>
  public class QuickPropertiesFrame : FloatingFrame
  {
    /// <summary>
    /// Event triggered whenever a command button is clicked
    /// </summary>
    public event EventHandler<QuickPropertiesFrameEventArgs> ButtonClicked;

    /// <summary>
    /// Event triggered whenever the floating frame is expanded back.
    /// </summary>
    public event EventHandler<EventArgs> Expanded;

    /// <summary>
    /// Event triggered whenever the floating frame is contracted/collapsed.
    /// </summary>
    public event EventHandler<EventArgs> Collapsed;

    /// <summary> Create a freezable floating frame for Quick Properties window.</summary>
    /// <param name="element">Content which will be hosted in the freezable floating window.</param>
    ///<exclude/>
    public QuickPropertiesFrame(System.Windows.FrameworkElement element)
    {
      // The window is not activated when shown, so focus stays on the main window.
      ShowActivated = false;
      AllowsTransparency = false;

      // get the buttons from the resources
      RibbonCommandItemCollection buttonItems = Module.Resources["QuickPropertiesFrameButtons"] as RibbonCommandItemCollection;

      // A missing or wrongly typed resource makes buttonItems null, and this foreach then throws
      // NullReferenceException.
      foreach (RibbonCommandItem item in buttonItems)
      {
        if (item != null)
        {
          // Each button is cloned so this frame gets its own item instances, separate from the
          // shared resource collection.
          FrameButtons.Add((RibbonCommandItem)((ICloneable)item).Clone());
        }
      }

      WindowInteropHelper helper = new WindowInteropHelper(this);
      // Owning the window to the main application window keeps it above that window and ties it to
      // the main window's minimize and close.
      helper.Owner = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle;

      ContextMenu = new ContextMenu();
      Content = element;
      VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;

      // create a 1 pixel margin around our dialog's border
      element.Margin = new System.Windows.Thickness(1.0);
    }

    /// <summary>
    /// Override the command button handling to raise the button click event.
    /// </summary>
    /// <param name="parameter">parameter passed with command.  This should always be
    /// a RibbonCommandItem</param>
    protected override void OnFrameButtonCommand(object parameter)
    {
      // Any parameter other than a RibbonCommandItem, including null, is rejected with an
      // exception rather than being ignored.
      RibbonCommandItem item = (parameter as RibbonCommandItem);
      if (item == null)
      {
        throw new System.InvalidOperationException(
            "Unexpected. Command parameter must be RibbonCommandItem.");
      }

      // The delegate is copied to a local so a handler detaching between the null check and the
      // call cannot cause a null invocation.
      EventHandler<QuickPropertiesFrameEventArgs> buttonClicked = ButtonClicked;
      if (buttonClicked != null)
      {
        buttonClicked(this, new QuickPropertiesFrameEventArgs(item.Id));
      }
    }

    protected override void Expand()
    {
      // The base expand runs first, so handlers see the frame already expanded.
      base.Expand();

      EventHandler<EventArgs> expanded = Expanded;
      if (expanded != null)
      {
        expanded(this, new EventArgs());
      }
    }

    protected override void Contract()
    {
      // The base contract runs first, so handlers of Collapsed see the frame already contracted.
      base.Contract();

      EventHandler<EventArgs> collapsed = Collapsed;
      if (collapsed != null)
      {
        collapsed(this, new EventArgs());
      }
    }
  }
}
