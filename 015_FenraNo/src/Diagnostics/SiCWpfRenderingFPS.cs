/*
 * Counts distinct WPF rendering frames into an event counter named after the calling thread, in
 * the counter group "WPF". Init creates one instance per thread and enables that group.
 */
namespace FenraNo.Diagnostics {

  using System;
  using System.Threading;
  using System.Windows.Media;
  using FenraNo.Helpers;

  public class SiCWpfRenderingFPS {
    
    /// <summary>
    /// Being ThreadStatic gives each UI thread its own instance, so Init is a no-op only for a
    /// repeat call on the same thread.
    /// </summary>
    [ThreadStatic]
    private static SiCWpfRenderingFPS _wpfRenderingFPS;
    private SiCEventCounter _onRenderingFpsCounter;

    private TimeSpan _lastRenderTime;

    private void OnRendering(object sender, EventArgs e) {
      var re = (RenderingEventArgs)e;
      // Rendering can be raised more than once for the same frame; comparing RenderingTime counts
      // each frame once.
      if (_lastRenderTime == re.RenderingTime) {
        return;
      }
      _lastRenderTime = re.RenderingTime;
      _onRenderingFpsCounter++;
    }

    private SiCWpfRenderingFPS(string name) {
      Thread thread = Thread.CurrentThread;
      if (string.IsNullOrEmpty(name)) {
        // Without a name, an unnamed thread with id 1 becomes "T1", giving the counter
        // "T1.Render".
        name = (thread.Name ?? "T") + thread.ManagedThreadId;
      }
      this._onRenderingFpsCounter = SiCEventCounterGroup.GetCounter<SiCEventCounter>("WPF", name + ".Render");
      CompositionTarget.Rendering += this.OnRendering;
      // The group exists at this point, because GetCounter with its default create argument has
      // just created it if needed.
      SiCEventCounterGroup.GetGroup("WPF").Enabled = true;
    }

    public static void Init(string name = null) {
      if (_wpfRenderingFPS != null) {
        return;
      }
      _wpfRenderingFPS = new SiCWpfRenderingFPS(name);
    }
  }
}
