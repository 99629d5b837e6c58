/*
 * Extends the WPF media element with play state flags, a position given as a fraction of the
 * duration that can be bound two-way, and the standard media commands. A dispatcher timer created
 * on Loaded reads the playback position and writes it into CurrentPosition. Writes from outside
 * flow the other way, through a property callback that seeks the media, and a lock flag keeps the
 * timer's own writes from seeking. Play and Pause only act between Loaded and Unloaded, because
 * they need the timer. Commands go from class-level bindings through static handlers to instance
 * methods, which raise the matching events after acting.
 */
using FenraNo.Manager;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace FenraNo.CustomControls
{
    public class SiCMediaElement : MediaElement
    {
        #region properties

        /// <summary>
        /// Step used by Forward, as a fraction of the total duration: 0.05 is five percent.
        /// </summary>
        private const double ForwardValue = 0.05;
        /// <summary>
        /// Step used by Rewind, as a fraction of the total duration: 0.05 is five percent.
        /// </summary>
        private const double RewindValue = 0.05;
        /// <summary>
        /// Created in Loaded and set to null in Unloaded; Play and Pause do nothing while it is
        /// null, and it only runs while media is playing.
        /// </summary>
        private DispatcherTimer _positionRefreshTimer;
        public static readonly DependencyProperty RefreshTimeProperty;
        public static readonly DependencyProperty CurrentPositionProperty;
        public static readonly DependencyProperty IsPlayingProperty;
        public static readonly DependencyProperty IsPausingProperty;
        public static readonly DependencyProperty ShowFirstFrameProperty;
        public static readonly DependencyProperty IsMouseOverMediaElementProperty;
        public static readonly DependencyProperty IsAutoPlayActiveProperty;
        /// <summary>
        /// True while the timer writes CurrentPosition, so that CurrentPositionChanged does not
        /// seek back to the value just read from the media.
        /// </summary>
        private bool _lockCurrentPositionChanged;
        /// <summary>
        /// Window whose mouse moves drive IsMouseOverMediaElement; it is kept so that Unloaded can
        /// detach the handler from the same window.
        /// </summary>
        private WeakReference<Window> _parentWindow;

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Bestimmt die Zeit in Millisekunden in der Werte wie z.B. die Position aktualisiert werden sollen. Der Default ist 500ms.")]
        public int RefreshTime
        {
            // Read only once, in the Loaded handler, to build the timer interval, so a later
            // change takes effect at the next Loaded.
            get { return (int)GetValue(RefreshTimeProperty); }
            set { SetValue(RefreshTimeProperty, value); }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Setzt oder gibt die aktuelle prozentuale Position bei einer Wiedergabe zurück.")]
        public double CurrentPosition
        {
            // A fraction from 0 to 1 of NaturalDuration, not a time; setting it from outside seeks
            // the media.
            get { return (double)GetValue(CurrentPositionProperty); }
            set { SetValue(CurrentPositionProperty, value); }
        }

        /// <summary>
        /// Turns a new fraction into a seek: with a duration of 200 seconds, a value of 0.25 sets
        /// Position to 50 seconds. Nothing happens while the timer holds the lock or while the
        /// duration is not yet known, for example before MediaOpened.
        /// </summary>
        private static void CurrentPositionChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var obj = sender as SiCMediaElement;

            if (obj._lockCurrentPositionChanged) { return; }

            TimeSpan mediaTimeSpan = obj.NaturalDuration.HasTimeSpan ? obj.NaturalDuration.TimeSpan : new TimeSpan();
            if (obj.NaturalDuration.HasTimeSpan)
            {
                obj.Position = new TimeSpan((long)((double)args.NewValue * (double)(mediaTimeSpan.Ticks)));
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Setzt oder gibt einen Wert zurück, der angibt, ob gerade eine Media-Datei abgespielt wird oder nicht.")]
        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            // Only this class sets it: Play, Pause, Stop and the MediaOpened handler keep it in
            // step with IsPausing.
            private set { SetValue(IsPlayingProperty, value); }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Setzt oder gibt einen Wert zurück, der angibt, ob gerade eine Media-Datei pausiert wird oder nicht.")]
        public bool IsPausing
        {
            get { return (bool)GetValue(IsPausingProperty); }
            set { SetValue(IsPausingProperty, value); }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt oder setzt einen Wert, der festlegt, ob beim Laden einer Medien-Datei das erste Bild direkt angezeigt werden soll.")]
        public bool ShowFirstFrame
        {
            // Read by SetFirstFrame; the first frame is only shown when ScrubbingEnabled is also
            // true.
            get { return (bool)GetValue(ShowFirstFrameProperty); }
            set { SetValue(ShowFirstFrameProperty, value); }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt oder setzt einen Wert, der festlegt, ob die Maus über dem MediaItem ist.")]
        public bool IsMouseOverMediaElement
        {
            get { return (bool)GetValue(IsMouseOverMediaElementProperty); }
            // Written by ParentWindow_MouseMove each time the mouse moves over the parent window.
            set { SetValue(IsMouseOverMediaElementProperty, value); }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Zur Nachrichten-gesteuerten Aktivierung der AutoPlayBehavior (SiCMediaElementAutoPlayBehavior.cs)")]
        public bool IsAutoPlayActive
        {
            get { return (bool)GetValue(IsAutoPlayActiveProperty); }
            // Gates AutoPlay; when it is false, AutoPlay does nothing.
            set { SetValue(IsAutoPlayActiveProperty, value); }
        }

        #endregion properties

        #region routed events

        /// <summary>
        /// Raised after the matching control method has acted, not when the command fires;
        /// StopExecuted is only raised if media was playing or paused and the caller asked for the
        /// event.
        /// </summary>
        public event EventHandler PlayExecuted;
        public event EventHandler PauseExecuted;
        public event EventHandler StopExecuted;
        public event EventHandler RewindExecuted;
        public event EventHandler ForwardExecuted;

        #endregion routed events

        #region constructor

        /// <summary>
        /// Handlers are attached per instance; the timer and the window hook are only set up later
        /// in Loaded, since the parent window is not known before then.
        /// </summary>
        public SiCMediaElement()
        {
            Loaded += SiCMediaElement_Loaded;
            Unloaded += SiCMediaElement_Unloaded;
            MediaOpened += SiCMediaElement_MediaOpened;
            MediaFailed += SiCMediaElement_MediaFailed;
        }

        static SiCMediaElement()
        {
            // The refresh interval defaults to 500 ms and cannot be data-bound.
            RefreshTimeProperty = DependencyProperty.Register("RefreshTime", typeof(int),
                typeof(SiCMediaElement), new FrameworkPropertyMetadata(500, FrameworkPropertyMetadataOptions.NotDataBindable));

            // Binds two-way by default, so a binding target receives the timer updates and can
            // also seek by writing a value back.
            CurrentPositionProperty = DependencyProperty.Register("CurrentPosition", typeof(double),
                typeof(SiCMediaElement), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(CurrentPositionChanged)));

            IsPlayingProperty = DependencyProperty.Register("IsPlaying", typeof(bool),
                typeof(SiCMediaElement), new FrameworkPropertyMetadata(false));

            IsPausingProperty = DependencyProperty.Register("IsPausing", typeof(bool),
                typeof(SiCMediaElement), new FrameworkPropertyMetadata(false));

            // ShowFirstFrame defaults to true, so a still frame appears after loading whenever
            // scrubbing is enabled.
            ShowFirstFrameProperty = DependencyProperty.Register("ShowFirstFrame", typeof(bool),
                typeof(SiCMediaElement), new FrameworkPropertyMetadata(true));

            IsMouseOverMediaElementProperty = DependencyProperty.Register("IsMouseOverMediaElement", typeof(bool),
                typeof(SiCMediaElement), new FrameworkPropertyMetadata(false));

            IsAutoPlayActiveProperty = DependencyProperty.Register("IsAutoPlayActive", typeof(bool),
                typeof(SiCMediaElement), new FrameworkPropertyMetadata(false));

            // Command-Bindings registrieren
            CommandManager.RegisterClassCommandBinding(typeof(SiCMediaElement), new CommandBinding(MediaCommands.Play, new ExecutedRoutedEventHandler(CommandExecuted), new CanExecuteRoutedEventHandler(CommandCanExecute)));
            // All five media commands go to the same pair of static handlers, which pass the
            // command on to the instance that received it.
            CommandManager.RegisterClassCommandBinding(typeof(SiCMediaElement), new CommandBinding(MediaCommands.Stop, new ExecutedRoutedEventHandler(CommandExecuted), new CanExecuteRoutedEventHandler(CommandCanExecute)));
            CommandManager.RegisterClassCommandBinding(typeof(SiCMediaElement), new CommandBinding(MediaCommands.Pause, new ExecutedRoutedEventHandler(CommandExecuted), new CanExecuteRoutedEventHandler(CommandCanExecute)));
            CommandManager.RegisterClassCommandBinding(typeof(SiCMediaElement), new CommandBinding(MediaCommands.Rewind, new ExecutedRoutedEventHandler(CommandExecuted), new CanExecuteRoutedEventHandler(CommandCanExecute)));
            CommandManager.RegisterClassCommandBinding(typeof(SiCMediaElement), new CommandBinding(MediaCommands.FastForward, new ExecutedRoutedEventHandler(CommandExecuted), new CanExecuteRoutedEventHandler(CommandCanExecute)));
        }

        #endregion constructor

        #region command methods

        /// <summary>
        /// Play needs media that is not playing. Stop needs IsPlaying, so a paused clip cannot be
        /// stopped by command. Pause also needs CanPause. Rewind and FastForward need only a
        /// Source, and their methods then check the duration themselves.
        /// </summary>
        private void CommandCanExecute(CanExecuteRoutedEventArgs args)
        {
            if (args.Command == MediaCommands.Play)
            {
                args.CanExecute = !IsPlaying && Source != null;
            }
            else if (args.Command == MediaCommands.Stop)
            {
                args.CanExecute = IsPlaying && Source != null;
            }
            else if (args.Command == MediaCommands.Pause)
            {
                args.CanExecute = IsPlaying && Source != null ? CanPause : false;
            }
            else if (args.Command == MediaCommands.Rewind || args.Command == MediaCommands.FastForward)
            {
                args.CanExecute = Source != null;
            }
        }

        /// <summary>
        /// FastForward maps to Forward; commands not listed here are ignored.
        /// </summary>
        private void CommandExecuted(ExecutedRoutedEventArgs args)
        {
            if (args.Command == MediaCommands.Play)
            {
                Play();
            }
            else if (args.Command == MediaCommands.Stop)
            {
                Stop();
            }
            else if (args.Command == MediaCommands.Pause)
            {
                Pause();
            }
            else if (args.Command == MediaCommands.Rewind)
            {
                Rewind();
            }
            else if (args.Command == MediaCommands.FastForward)
            {
                Forward();
            }
        }

        #endregion command methods

        #region control methods

        /// <summary>
        /// Play followed directly by Pause makes the element render its first frame and leaves it
        /// paused, so IsPausing becomes true. It only acts on an idle element; before Loaded the
        /// timer is null and Play and Pause do nothing, which is why Loaded calls this again.
        /// </summary>
        private void SetFirstFrame()
        {
            if (ShowFirstFrame && ScrubbingEnabled && Source != null && !IsPlaying && !IsPausing)
            {
                Play();
                Pause();
            }
        }

        public void Play()
        {
            // Without the timer, that is before Loaded or after Unloaded, the call is ignored and
            // no event is raised.
            if (_positionRefreshTimer != null)
            {
                IsPlaying = true;
                IsPausing = false;
                // The timer runs only during playback, keeping CurrentPosition in step with the
                // media.
                _positionRefreshTimer.Start();
                base.Play();

                EventHandler handler = PlayExecuted;

                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public void AutoPlay()
        {
            if (IsAutoPlayActive) { Play(); }
        }

        public void Pause()
        {
            if (_positionRefreshTimer != null)
            {
                IsPlaying = false;
                IsPausing = true;
                // Stopping the timer freezes CurrentPosition at the point where playback paused.
                _positionRefreshTimer.Stop();
                base.Pause();

                EventHandler handler = PauseExecuted;

                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Moves back by five percent of the duration and stops at the start. Example: with a
        /// duration of 200 s and Position at 30 s, the fraction is 0.15, minus 0.05 gives 0.10, so
        /// the media seeks to 20 s; at 5 s the result -0.025 becomes 0. An unknown or zero duration
        /// does nothing and raises no event.
        /// </summary>
        public void Rewind()
        {
            TimeSpan mediaTimeSpan = NaturalDuration.HasTimeSpan ? NaturalDuration.TimeSpan : new TimeSpan();

            if (NaturalDuration.HasTimeSpan)
            {
                if (mediaTimeSpan.Ticks != 0)
                {
                    bool wasPlaying = IsPlaying;

                    // Pausing the media and the timer first keeps a timer tick from overwriting
                    // the new position before the seek is applied; IsPlaying stays true
                    // throughout.
                    if (wasPlaying)
                    {
                        _positionRefreshTimer.Stop();
                        base.Pause();
                    }

                    double position = (double)Position.Ticks / (double)(mediaTimeSpan.Ticks);
                    position = position - RewindValue;
                    position = position < 0 ? 0 : position;
                    // Written without the lock, so CurrentPositionChanged performs the actual
                    // seek.
                    CurrentPosition = position;

                    if (wasPlaying)
                    {
                        _positionRefreshTimer.Start();
                        base.Play();
                    }

                    EventHandler handler = RewindExecuted;

                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Moves ahead by five percent of the duration. Example: with a duration of 200 s and
        /// Position at 30 s, 0.15 plus 0.05 seeks to 40 s; at 195 s the result 1.025 is at or past
        /// the end, so the position becomes 0, the start of the media.
        /// </summary>
        public void Forward()
        {
            TimeSpan mediaTimeSpan = NaturalDuration.HasTimeSpan ? NaturalDuration.TimeSpan : new TimeSpan();

            if (NaturalDuration.HasTimeSpan)
            {
                if (mediaTimeSpan.Ticks != 0)
                {
                    // Uses the same pause, seek and resume order as Rewind.
                    bool wasPlaying = IsPlaying;

                    if (wasPlaying)
                    {
                        _positionRefreshTimer.Stop();
                        base.Pause();
                    }

                    double position = (double)Position.Ticks / (double)(mediaTimeSpan.Ticks);
                    position = position + ForwardValue;
                    position = position >= 1.0 ? 0 : position;
                    CurrentPosition = position;

                    if (wasPlaying)
                    {
                        _positionRefreshTimer.Start();
                        base.Play();
                    }

                    EventHandler handler = ForwardExecuted;

                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        /// <summary>
        /// Resets the flags, the timer and the position even if nothing was playing, but only calls
        /// base.Stop and raises StopExecuted when media was playing or paused. Passing false stops
        /// quietly, without the event.
        /// </summary>
        public void Stop(bool sendEvent)
        {
            bool wasPlaying = IsPlaying;
            bool wasPausing = IsPausing;
            IsPlaying = false;
            IsPausing = false;

            if (_positionRefreshTimer != null)
            {
                _positionRefreshTimer.Stop();
            }

            // Written without a lock of its own, so when the duration is known the callback also
            // seeks to the start. When Stop is reached from a timer tick, that tick holds the lock
            // and no seek happens here.
            CurrentPosition = 0;

            if (wasPlaying || wasPausing)
            {
                base.Stop();
                EventHandler handler = StopExecuted;

                if (handler != null && sendEvent)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        #endregion control methods

        #region overrides

        /// <summary>
        /// A new Source or a change of ScrubbingEnabled may allow the first frame to be shown, so
        /// SetFirstFrame is tried again.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == MediaElement.SourceProperty || e.Property == ScrubbingEnabledProperty)
            {
                SetFirstFrame();
            }
        }

        #endregion overrides

        #region static methods for event handler

        /// <summary>
        /// Static entry point for the class command bindings; senders of any other type are
        /// ignored.
        /// </summary>
        private static void CommandCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            SiCMediaElement control = sender as SiCMediaElement;

            if (control != null)
            {
                control.CommandCanExecute(args);
            }
        }

        private static void CommandExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            SiCMediaElement control = sender as SiCMediaElement;

            if (control != null)
            {
                control.CommandExecuted(args);
            }
        }

        #endregion static methods for event handler

        #region event handler
        private void SiCMediaElement_Loaded(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow can return null when the element is not in a window; the
            // TryGetTarget check then skips the mouse hook.
            _parentWindow = new WeakReference<Window>(Window.GetWindow(this));

            if ((_parentWindow != null) && _parentWindow.TryGetTarget(out Window myParentWindow))
            {
                myParentWindow.MouseMove += ParentWindow_MouseMove;
            }

            // This DispatcherTimer constructor starts the timer at once, so it is stopped right
            // away and only started by Play, or by MediaOpened when LoadedBehavior is Play. The
            // interval is RefreshTime in milliseconds.
            this._positionRefreshTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, RefreshTime),
                DispatcherPriority.Send, new EventHandler(PositionRefreshTimerTick), Dispatcher);
            this._positionRefreshTimer.Stop();
            // Removing before adding leaves exactly one MediaFailed handler, even though the
            // constructor already attached one and the failure handler detaches itself.
            this.MediaFailed -= SiCMediaElement_MediaFailed;
            this.MediaFailed += SiCMediaElement_MediaFailed;
            SetFirstFrame();
        }

        /// <summary>
        /// Undoes Loaded: detaches the window hook and drops the timer, after which Play and Pause
        /// are ignored until the next Loaded.
        /// </summary>
        private void SiCMediaElement_Unloaded(object sender, RoutedEventArgs e)
        {
            if ((_parentWindow != null) && _parentWindow.TryGetTarget(out Window myParentWindow))
            {
                myParentWindow.MouseMove -= ParentWindow_MouseMove;
            }

            _parentWindow = null;
            _positionRefreshTimer.Stop();
            _positionRefreshTimer = null;
            this.MediaFailed -= SiCMediaElement_MediaFailed;
        }

        /// <summary>
        /// Runs every RefreshTime milliseconds during playback and writes Position divided by the
        /// duration into CurrentPosition, so 45 s of 180 s gives 0.25. At 1.0 or more the media
        /// counts as finished and is stopped; a missing or zero duration also stops it.
        /// InvalidateRequerySuggested makes WPF query the command states again, so Play becomes
        /// available.
        /// </summary>
        private void PositionRefreshTimerTick(object sender, EventArgs args)
        {
            TimeSpan mediaTimeSpan = NaturalDuration.HasTimeSpan ? NaturalDuration.TimeSpan : new TimeSpan();

            if (NaturalDuration.HasTimeSpan)
            {
                if (mediaTimeSpan.TotalMilliseconds != 0)
                {
                    // The lock keeps the callback from seeking to the value just read, and it also
                    // covers the reset to 0 inside Stop.
                    _lockCurrentPositionChanged = true;
                    CurrentPosition = Position.TotalMilliseconds / mediaTimeSpan.TotalMilliseconds;

                    if ((CurrentPosition) >= 1.0)
                    {
                        Stop();
                        CommandManager.InvalidateRequerySuggested();
                    }

                    _lockCurrentPositionChanged = false;
                }
                else
                {
                    Stop();
                    CommandManager.InvalidateRequerySuggested();
                }
            }
            else
            {
                Stop();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Brings the flags in line with LoadedBehavior once the media opens; any other
        /// LoadedBehavior, such as Manual, leaves them as they are. The timer can still be null if
        /// media opens before Loaded, hence the null-conditional start.
        /// </summary>
        private void SiCMediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            if (this.LoadedBehavior == MediaState.Pause)
            {
                IsPlaying = false;
                IsPausing = true;
            }
            else if (this.LoadedBehavior == MediaState.Play)
            {
                IsPlaying = true;
                IsPausing = false;
                _positionRefreshTimer?.Start();
            }
            else if (LoadedBehavior == MediaState.Close || LoadedBehavior == MediaState.Stop)
            {
                IsPlaying = false;
                IsPausing = false;
            }
        }

        /// <summary>
        /// Tracks the pointer over the whole parent window, so moves over other elements still
        /// update the flag. The pointer only counts as inside with a one-pixel inset from each
        /// edge: for a width of 300, X must be from 1 to 299.
        /// </summary>
        private void ParentWindow_MouseMove(object sender, MouseEventArgs e)
        {
            Point mouseRelativePosition = Mouse.GetPosition(this);

            if (mouseRelativePosition.X >= 1 && mouseRelativePosition.Y >= 1 &&
                mouseRelativePosition.X <= (this.ActualWidth - 1) && mouseRelativePosition.Y <= (this.ActualHeight - 1))
            {
                IsMouseOverMediaElement = true;
            }
            else
            {
                IsMouseOverMediaElement = false;
            }
        }

        /// <summary>
        /// Event für nicht geladene Media-Datei.
        /// </summary>
        /// <param name="sender">SiCMediaElement Objekt.</param>
        /// <param name="e">ExceptionRoutedEventArgs Objekt.</param>
        private void SiCMediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // The handler removes itself, so after one failure no further failure shows a message
            // until Loaded attaches it again.
            this.MediaFailed -= SiCMediaElement_MediaFailed;

            // Only a failure whose inner exception message contains this marker shows the dialog;
            // all other failures are ignored here. The title, text and link come from
            // SiCLanguageManager and fall back to empty strings.
            if (e.ErrorException != null && e.ErrorException.InnerException != null && e.ErrorException.InnerException.Message != null && e.ErrorException.InnerException.Message.Contains("MILAVERR_INVALIDWMPVERSION"))
            {
                string title = SiCLanguageManager.TranslateString("IDS_Error", "") ?? string.Empty;
                string message = SiCLanguageManager.TranslateString("IDS_WindowsMediaPlayerMissingText", "") ?? string.Empty;
                string url = SiCLanguageManager.TranslateString("IDS_WindowsMediaPlayerMissingLink", "") ?? string.Empty;

                // The link is opened only when the user answers Yes and the translated link is not
                // empty.
                if (MessageBox.Show(message + "\r\n" + url, title, MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes && !string.IsNullOrEmpty(url))
                {
                    Process.Start(url);
                }
            }
        }
        #endregion event handler
    }
}
