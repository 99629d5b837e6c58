/*
 * Provides one process-wide static event for announcing that the application is really closing.
 * Any part of the program can subscribe, and InvokeNotifyApplicationClosing raises the event for
 * all subscribers with a null sender.
 */
using System;

namespace FenraNo
{
  /// <summary>
  /// Helper zum Verteilen von wichtigen Events an alle Anwendungsteile.
  /// </summary>
  public class SiCEventHelper
  {
    /// <summary>
    /// Event, welches benutzt wird um die Anwendung offiziell zu schließen, also nicht minimieren, welches ebensfalls eine Option darstellt. (Behebt Probleme beim Schließen! SDS-211)
    /// </summary>
    public static event EventHandler NotifyApplicationClosing;

    /// <summary>
    /// Löst <see cref="NotifyApplicationClosing"/> aus.
    /// </summary>
    public static void InvokeNotifyApplicationClosing()
    {
      // With no subscribers, the call does nothing.
      if (NotifyApplicationClosing != null)
      {
        // Subscribers get a null sender, so they must not rely on it.
        NotifyApplicationClosing(null, EventArgs.Empty);
      }
    }
  }
}
