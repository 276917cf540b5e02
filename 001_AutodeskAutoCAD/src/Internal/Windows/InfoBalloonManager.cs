using System.Collections.Generic;


namespace Autodesk.AutoCAD.Internal.Windows
{
  /// <summary>
  /// The delegate to use to subscribe to the show info balloon event
  /// </summary>
  /// <param name="sender">Reference to the balloon manager</param>
  /// <param name="args">Reference to event arguments</param>
  public delegate void ShowInfoBalloonDelegate(InfoBalloonManager sender, InfoBalloonEventArgs args);

  /// <summary>
  /// The manager for info balloons.
  /// </summary>
  public class InfoBalloonManager
  {
    /// <summary>
    /// Both statics are created together on the first GetManager call, and there is no lock.
    /// ShowInfoBalloon and FlushQueue rely on mQueue, so the manager must be obtained through
    /// GetManager.
    /// </summary>
    private static InfoBalloonManager mInstance;
    private static Queue<InfoBalloonEventArgs> mQueue;

    /// <summary>
    /// Private constructor for singleton
    /// </summary>
    private InfoBalloonManager()
    {
    }

    /// <summary>
    /// Returns the singleton instance of the manager.
    /// </summary>
    /// <returns>The singleton</returns>
    public static InfoBalloonManager GetManager()
    {
      if (mInstance == null)
      {
        mInstance = new InfoBalloonManager();
        mQueue = new Queue<InfoBalloonEventArgs>();
      }
      return mInstance;
    }


    /// <summary>
    /// Show an info balloon
    /// </summary>
    /// <param name="args">Reference to information to show</param>
    public void ShowInfoBalloon(InfoBalloonEventArgs args)
    {
      // With no subscriber the request is queued rather than dropped. Calling FlushQueue after
      // subscribing replays it in arrival order.
      if (OnShowInfoBalloon != null)
      {
        OnShowInfoBalloon(this, args);
      }
      else
      {
        // since nobody is subscribed to OnShowInfoBalloon, queue the event args to show later
        // when a subscriber has been added
        mQueue.Enqueue(args);
      }
    }

    /// <summary>
    /// Trigger all balloons that have been queued in the balloon manager.  Usually called by a subscriber
    /// to the OnShowInfoBalloon event right when the subscriber is initialized/added so that it can purge any
    /// events that were previously queued.
    /// </summary>
    public void FlushQueue()
    {
      // The handler is rechecked on every pass. If the last subscriber detaches mid-flush, the
      // loop stops and the remaining items stay queued. Without the check, ShowInfoBalloon would
      // re-enqueue each dequeued item and this loop would never end.
      while (mQueue.Count > 0 && OnShowInfoBalloon != null)
      {
        InfoBalloonEventArgs args = mQueue.Dequeue();
        // Routed through ShowInfoBalloon, so an item whose subscriber vanished goes back to the
        // tail of the queue instead of being lost.
        ShowInfoBalloon(args);
      }
    }

    /// <summary>
    /// Event for external subscribers to use
    /// </summary>
    public event ShowInfoBalloonDelegate OnShowInfoBalloon;

  }
}
