/*
 * Times a scope through IDisposable: the constructor records the start, and Dispose writes the end
 * text and releases the stopwatch. WriteCurrentTimeText can report intermediate points in between.
 * The options flags choose which measurements are included. The PerformanceCounter flag is
 * rejected in the constructor, so _counter is never created.
 */
namespace FenraNo.Diagnostics {

  using System;
  using System.Diagnostics;

  public class SiCPerformanceCounter : IDisposable {

    private PerformanceCounter _counter;
    private DateTime _startTime;
    private Stopwatch _stopWatch;
    private string _sourceName;
    private string _methodName;
    private EPerformanceOptions _options;


    public SiCPerformanceCounter(object sourceObject, string methodName, EPerformanceOptions options = EPerformanceOptions.Time) {
      // The source is reduced to its identity string once, so the object itself is not held.
      _sourceName = SiCDebugHelper.IndentifyObject(sourceObject).ToString();
      _methodName = methodName;
      _options = options;
      // Options are validated before any timing starts.
      if ((options & EPerformanceOptions.PerformanceCounter) != 0) {
        throw new ArgumentException("PerformanceCounter is not Supportet yet.");
      }
      if ((options & EPerformanceOptions.Stopwatch) != 0) {
        _stopWatch = new Stopwatch();
      }

      WriteStartText();

      // The start time is taken after WriteStartText, so the start message is not part of the
      // measured time.
      _startTime = DateTime.UtcNow;
      if (_stopWatch != null) {
        _stopWatch.Start();
      }
    }

    public void Dispose() {
      // The end text is written before the stopwatch is stopped and released, because the text
      // reads its Elapsed value.
      WriteEndText();
      if (_counter != null) {
        _counter.Dispose();
        _counter = null;
      }
      if (_stopWatch != null) {
        _stopWatch.Stop();
        _stopWatch = null;
      }
    }

    private void WriteStartText() {
    }

    private void WriteEndText() {
      WriteCurrentTimeTextInternal("End of");
    }

    public void WriteCurrentTimeText(string text) {
      WriteCurrentTimeTextInternal(text + " in");
    }

    private void WriteCurrentTimeTextInternal(string markText) {
      string extraInfo = string.Empty;
      if ((_options & EPerformanceOptions.PerformanceCounter) != 0) {
        extraInfo += ", TimeCount = " + _counter.NextValue();
      }
      if ((_options & EPerformanceOptions.Stopwatch) != 0) {
        extraInfo += ", StopwatchTime = " + _stopWatch.Elapsed;
      }
      if ((_options & EPerformanceOptions.Time) != 0) {
        extraInfo += ", Time = " + (DateTime.UtcNow - _startTime);
      }
    }
  }
}
