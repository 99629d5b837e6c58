/*
 * Named groups of sample collections with timer-driven snapshots. Groups live in a static
 * registry: the static GetCounter creates them on demand, and they are closed and removed by
 * RemoveGroup or when the static RemoveCounter empties them. Setting Enabled creates a
 * System.Timers.Timer whose Elapsed handler runs MesureTimes every MeasureInterval. Under the
 * group lock, MesureTimes asks each counter to compute a snapshot scaled by
 * CalcInterval/MeasureInterval. Snapshot notifications are then raised on a copied list outside
 * the lock.
 */
namespace FenraNo.Diagnostics {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Timers;
  using System.Windows;
  using FenraNo.Collections;
  using FenraNo.Helpers;

  public class SiCEventCounterGroup : INotifyPropertyChanged, IListSource {
    /// <summary>
    /// The static methods that change it lock on this collection itself; GetGroup reads it without
    /// taking that lock.
    /// </summary>
    private static ObservableCollection<SiCEventCounterGroup> s_groups = new ObservableCollection<SiCEventCounterGroup>();
    private ReadOnlyObservableCollection<SiCSampleCollection> _roCounters = null;
    private readonly ObservableCollection<SiCSampleCollection> _counters = new ObservableCollection<SiCSampleCollection>();

    private readonly object _lockObject = new object();
    private TimeSpan _calcInterval = TimeSpan.FromSeconds(1);
    private TimeSpan _measureInterval = TimeSpan.FromSeconds(1);
    /// <summary>
    /// Ratio of calculation to measurement period in milliseconds; for example, calc 1000 ms and
    /// measure 250 ms give 4.
    /// </summary>
    private double _timeFactor;
    private System.Timers.Timer _timer;
    /// <summary>
    /// Set by Close, after which the interval and Enabled setters throw ObjectDisposedException.
    /// </summary>
    private bool _disposed = false;
    private static ReadOnlyObservableCollection<SiCEventCounterGroup> s_roGroups;
    private static SiCObservableListSourcesReadOnlyWrapper<SiCSampleCollection, SiCEventCounterGroup> s_roAllCounters;

    private SiCEventCounterGroup(string name) {
      this.Name = name;
    }

    /// <summary>
    /// Get's the <see cref="SiCEventCounterGroup"/>'s name.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Get's an objec which is used for locking.
    /// </summary>
    public object LockObject {
      get { return _lockObject; }
    }

    bool IListSource.ContainsListCollection {
      get { return true; }
    }

    /// <summary>
    /// Exposing the counters through IListSource lets a binding to a group show its counter list.
    /// </summary>
    IList IListSource.GetList() {
      return (IList)this.Counters;
    }

    /// <summary>
    /// Get's a collection with all <see cref="SiCSampleCollection"/> in this group/>
    /// </summary>
    public IList<SiCSampleCollection> Counters {
      // Created on first access over the same backing collection, so later adds and removes show
      // through it.
      get { return _roCounters ?? (_roCounters = new ReadOnlyObservableCollection<SiCSampleCollection>(_counters)); }
    }

    /// <summary>
    /// Get's a T by a known name.
    /// </summary>
    /// <typeparam name="T">names must unique in one groupe</typeparam>
    public T GetCounter<T>(string name, bool create = true) where T : SiCSampleCollection, new() {
      // Linear search by name under the group lock. A name that exists with another type throws
      // instead of creating a second counter with the same name. With create false, an unknown
      // name returns null.
      lock (_lockObject) {
        for (int i = 0; i < _counters.Count; i++) {
          if (_counters[i].Name == name) {
            SiCSampleCollection counter = _counters[i];
            if (counter is T) {
              return (T)counter;
            } else {
              throw new InvalidCastException(string.Format("Object is not {0}, but a {1}", typeof(T).FullName, counter.GetType().FullName));
            }
          }
        }
        if (create) {
          T counter = new T();
          // Init runs before Add so the counter already knows its group and name when collection
          // observers see it.
          counter.Init(this, name);
          _counters.Add(counter);
          return counter;
        }
      }
      return null;
    }

    /// <summary>
    /// Removes a counter
    /// </summary>
    public bool RemoveCounter(string name) {
      lock (_lockObject) {
        for (int i = 0; i < _counters.Count; i++) {
          if (_counters[i].Name == name) {
            // Each counter is closed before it is dropped from the list.
            _counters[i].Close();
            _counters.RemoveAt(i);
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Removes a counter
    /// </summary>
    public bool RemoveCounter(SiCSampleCollection counter) {
      lock (_lockObject) {
        int i = _counters.IndexOf(counter);
        if (i >= 0) {
          _counters[i].Close();
          _counters.RemoveAt(i);
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Get's or sets the calculating interval
    /// </summary>
    public TimeSpan CalcInterval {
      get { return _calcInterval; }
      set {
        CheckDisposed();
        if (_calcInterval != value) {
          // Zero or negative spans are rejected. A new value takes effect at the next tick,
          // because MesureTimes recomputes the factor each time.
          if (value <= TimeSpan.Zero) {
            throw new ArgumentException("Argument must be greater than 0");
          }
          _calcInterval = value;
          OnPropertyChanged("CalcInterval");
        }
      }
    }

    /// <summary>
    /// Get's or sets the measuring interval
    /// <remarks>
    /// If measuring interval is greater calc interval is will be "faster"
    /// </remarks>
    /// </summary>
    public TimeSpan MeasureInterval {
      get { return _measureInterval; }
      set {
        CheckDisposed();
        if (_measureInterval != value) {
          if (value <= TimeSpan.Zero) {
            throw new ArgumentException("Argument must be greater than 0");
          }
          _measureInterval = value;
          OnPropertyChanged("MeasureInterval");
        }
      }
    }

    /// <summary>
    /// Get's or sets if counter is measureing or not
    /// </summary>
    public bool Enabled {
      // Stays false until the first enable creates the timer.
      get { return (_timer != null) && _timer.Enabled; }
      set {
        CheckDisposed();
        if (Enabled == value) {
          return;
        }

        if (value) {
          lock (_lockObject) {
            InitTimer();
            for (int i = 0; i < _counters.Count; i++) {
              // Counters are reset both on enable and on disable, so the first snapshot after
              // enabling only covers samples taken after that point.
              _counters[i].Reset();
            }
            _timer.Enabled = true;
          }
        } else {
          if (_timer != null) {
            lock (_lockObject) {
              _timer.Enabled = false;
              for (int i = 0; i < _counters.Count; i++) {
                _counters[i].Reset();
              }
            }
          }
        }
        OnPropertyChanged("Enabled");
        // Runs outside the lock with false, letting counters raise property notifications for the
        // state change without firing their snapshot event.
        for (int i = 0; i < _counters.Count; i++) {
          _counters[i].OnSnapShot(false);
        }
      }
    }

    private void InitTimer() {
      if (_timer == null) {
        _timer = new System.Timers.Timer();
        _timer.Elapsed += delegate (object s, ElapsedEventArgs a) { MesureTimes(); };
      }
      // Sets the timer interval and the factor in one expression: measure 500 ms and calc 1000 ms
      // give an interval of 500 and a factor of 2.
      _timeFactor = _calcInterval.TotalMilliseconds / (_timer.Interval = _measureInterval.TotalMilliseconds);
    }

    private void MesureTimes() {
      SiCSampleCollection[] counters;
      lock (_lockObject) {
        // Timer callbacks can still arrive after Close has nulled the timer under this lock; such
        // a late tick does nothing.
        if (_timer == null) {
          return;
        }
        double measurTotalMilliseconds = _measureInterval.TotalMilliseconds;
        // The period that just ended was timed with the old interval, so its snapshot uses the old
        // factor. If MeasureInterval changed from 1 s to 500 ms with calc 1 s, this tick uses 1
        // and the next uses 2.
        double oldTimeFactor = _timeFactor;
        _timeFactor = _calcInterval.TotalMilliseconds / measurTotalMilliseconds;
        if (_timer.Interval != measurTotalMilliseconds) {
          _timer.Interval = measurTotalMilliseconds;
        }
        for (int i = 0; i < _counters.Count; i++) {
          _counters[i].CalcSnapShot(oldTimeFactor);
        }
        // The copy lets OnSnapShot handlers run without holding the group lock.
        counters = new SiCSampleCollection[_counters.Count];
        _counters.CopyTo(counters, 0);
      }
      for (int i = 0; i < counters.Length; i++) {
        counters[i].OnSnapShot(true);
      }
      OnMeasure();
    }

    private void OnMeasure() { }

    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName) {
      if (this.PropertyChanged != null) {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    private void Close() {
      // Enabled is turned off before _disposed is set, because the Enabled setter calls
      // CheckDisposed and would otherwise throw.
      this.Enabled = false;
      this._disposed = true;
      lock (_lockObject) {
        if (_timer != null) {
          _timer.Dispose();
        }
        _timer = null;
      }
      // Removing all subscribers means a closed group raises no further notifications.
      PropertyChanged = null;
    }

    private void CheckDisposed() {
      if (_disposed) {
        throw new ObjectDisposedException(Name);
      }
    }

    /// <summary>
    /// Gets a list with all groups.
    /// </summary>
    public  static IList<SiCEventCounterGroup> Groups {
      get {
        if (s_roGroups == null) {
          s_roGroups = new ReadOnlyObservableCollection<SiCEventCounterGroup>(s_groups);
        }
        return s_roGroups;
      }
    }

    /// <summary>
    /// Gets a list with all counters from all groups.
    /// </summary>
    public static IList<SiCSampleCollection> AllCounters {
      get {
        if (s_roAllCounters == null) {
          // Built once over s_groups, whose elements expose their counters through IListSource.
          s_roAllCounters = new SiCObservableListSourcesReadOnlyWrapper<SiCSampleCollection, SiCEventCounterGroup>(s_groups);
        }
        return s_roAllCounters;
      }
    }

    /// <summary>
    /// Get's a <see cref="SiCEventCounterGroup"/> by its name.
    /// </summary>
    public static SiCEventCounterGroup GetGroup(string name) {
      // Name comparison uses string ==, which is ordinal and case-sensitive.
      for (int i = 0; i < s_groups.Count; i++) {
        if (s_groups[i].Name == name) {
          return s_groups[i];
        }
      }
      return null;
    }

    /// <summary>
    /// Returns a counter of desired type and name from desired group.
    /// </summary>
    /// <typeparam name="T">need to be derived from <see cref="SiCSampleCollection"/></typeparam>
    public static T GetCounter<T>(string groupName, string counterName, bool create = true) where T : SiCSampleCollection, new() {
      // Holding the registry lock across lookup and Add keeps two callers from creating two groups
      // with the same name.
      lock (s_groups) {
        SiCEventCounterGroup group = GetGroup(groupName);
        if (group == null) {
          if (!create) {
            return null;
          }
          s_groups.Add(group = new SiCEventCounterGroup(groupName));
        }
        return group.GetCounter<T>(counterName, create);
      }
    }

    /// <summary>
    /// Removes a counter
    /// </summary>
    public static bool RemoveCounter(string groupName, string counterName) {
      lock (s_groups) {
        SiCEventCounterGroup group = GetGroup(groupName);
        if (group == null) {
          return false;
        }
        bool result = group.RemoveCounter(counterName);
        // The group is closed and removed whenever it ends up empty, even when the named counter
        // was not found.
        if (group.Counters.Count == 0) {
          group.Close();
          s_groups.Remove(group);
        }
        return result;
      }
    }

    /// <summary>
    /// Removes a group
    /// </summary>
    public static bool RemoveGroup(string groupName) {
      lock (s_groups) {
        SiCEventCounterGroup group = GetGroup(groupName);
        if (group == null) {
          return false;
        }
        group.Close();
        return s_groups.Remove(group);
      }
    }

  }
}
