/*
 * Collects elapsed-tick samples and turns them into periodic min, average and max snapshots.
 * Samples are added under the collection lock. The owning group's timer calls CalcSnapShot and
 * then OnSnapShot each interval. Every snapshot covers only the samples since the previous one,
 * because CalcSnapShot resets the totals. SiCTimeDiffEventArgs holds a snapshot and converts its
 * Stopwatch ticks to TimeSpans.
 */
namespace FenraNo.Diagnostics {

  using System;
  using System.Diagnostics;

  public class SiCTimeDiffCollection : SiCSampleCollection {

    private long _sumTicks;
    private int _sampleCount;
    private long _maxTicks;
    /// <summary>
    /// Starts at long.MaxValue so the first sample always becomes the minimum; CalcSnapShot reports
    /// it as 0 when no sample arrived.
    /// </summary>
    private long _minTicks = long.MaxValue;
    private bool _isChanged;

    /// <summary>
    /// Gets the measured result.
    /// </summary>
    public SiCTimeDiffEventArgs Result { get; private set; }

    public void AddStopwatch(Stopwatch stopwatch) {
      AddElapsedTicksSample(stopwatch.ElapsedTicks);
    }

    public void AddElapsedTicksSample(long ticks) {
      lock (LockObject) {
        _sumTicks += ticks;
        _sampleCount++;
        if (ticks > _maxTicks) {
          _maxTicks = ticks;
        }
        if (ticks < _minTicks) {
          _minTicks = ticks;
        }
      }
    }

    internal override void CalcSnapShot(double timeFactor) {
      lock (LockObject) {
        // Decimal division keeps fractions, so a sum of 7 over 2 samples averages 3.5. An empty
        // period yields 0 for the average and minimum.
        SiCTimeDiffEventArgs newResult = new SiCTimeDiffEventArgs(_maxTicks, _minTicks == long.MaxValue ? 0 : _minTicks, _sampleCount > 0 ? (decimal)_sumTicks / _sampleCount : 0m);
        // A null Result never equals the new one, so the first snapshot always counts as a change.
        _isChanged = !newResult.Equals(Result);
        if (_isChanged) {
          Result = newResult;
        }
        // The time factor is not used here; the reset makes the next snapshot cover only the next
        // period.
        Reset();
      }
    }

    /// <summary>
    /// Called when a new snapshot of the measure result was calculated.
    /// </summary>
    public event EventHandler<SiCTimeDiffEventArgs> NewSnapShot;

    /// <summary>
    /// The event fires on every timer tick, even when the result is unchanged. Property
    /// notifications are raised only when CalcSnapShot saw a change.
    /// </summary>
    internal override void OnSnapShot(bool fireNewSnapshot) {
      if (fireNewSnapshot && NewSnapShot != null) {
        NewSnapShot(this, this.Result);
      }
      if (_isChanged) {
        OnAllPropertyChanged();
      }
    }

    /// <summary>
    /// Result and _isChanged are left untouched, so the last snapshot stays visible after a reset.
    /// </summary>
    internal override void Reset() {
      _sampleCount = 0;
      _sumTicks = 0;
      _maxTicks = 0;
      _minTicks = long.MaxValue;
    }

    public override string ToString() {
      return Name + "=" + (Result != null ? Result.ToString() : "-");
    }

  }

  public class SiCTimeDiffEventArgs : EventArgs {
    public SiCTimeDiffEventArgs(long maxTicks, long minTicks, decimal avgTicks) {
      this.MaxTicks = maxTicks;
      this.MinTicks = minTicks;
      this.AvgTicks = avgTicks;
    }

    public long MaxTicks { get; private set; }

    public long MinTicks { get; private set; }

    public decimal AvgTicks { get; private set; }

    public TimeSpan MaxTime { get { return ToTimeSpan(MaxTicks); } }
    public TimeSpan MinTime { get { return ToTimeSpan(MinTicks); } }
    public TimeSpan AvgTime { get { return ToTimeSpan(AvgTicks); } }

    private static TimeSpan ToTimeSpan(decimal ticks) {
      // Stopwatch ticks divided by Stopwatch.Frequency give seconds, and times 10,000,000 give
      // TimeSpan ticks. At a frequency of 10,000,000, 25,000 ticks become 2.5 ms.
      return new TimeSpan((long)(ticks / Stopwatch.Frequency * 10000000m));
    }

    public override bool Equals(object obj) {
      SiCTimeDiffEventArgs o = obj as SiCTimeDiffEventArgs;
      if (o == null) {
        return false;
      }
      if (MaxTicks != o.MaxTicks) {
        return false;
      }
      if (MinTicks != o.MinTicks) {
        return false;
      }
      if (AvgTicks != o.AvgTicks) {
        return false;
      }
      return true;
    }

    public override int GetHashCode() {
      // Hashing only AvgTicks stays consistent with Equals, since equal instances always share
      // AvgTicks.
      return AvgTicks.GetHashCode();
    }

    public override string ToString() {
      // Formatted as min/avg/max in milliseconds.
      return string.Format("{0}/{1}/{2}", MinTime.TotalMilliseconds, AvgTime.TotalMilliseconds, MaxTime.TotalMilliseconds);
    }

  }
}
