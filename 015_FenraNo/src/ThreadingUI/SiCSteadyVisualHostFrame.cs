/*
 * Host frame whose loading differs only under the Fluent control style; any other style uses the
 * base frame's loading. With Fluent, lock-loop content is recreated on the first load, and later
 * loads use the base behaviour. Other content subscribes to dispatcher shutdown and waits for the
 * first layout pass before handling visibility.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace FenraNo.ThreadingUI
{
    public class SiCSteadyVisualHostFrame : SiCVisualHostFrame
    {
        #region Construction

        public SiCSteadyVisualHostFrame()
        {
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Selects which Fluent path OnLoaded takes; it defaults to false.
        /// </summary>
        public static readonly DependencyProperty ContainsLockLoopProperty =
            DependencyProperty.Register("ContainsLockLoop", typeof(bool), typeof(SiCSteadyVisualHostFrame),
                new PropertyMetadata(false));

        /// <summary>
        ///     Gibt an, ob der Content ein LockLoop ist.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt an, ob der Content ein LockLoop ist.")]
        public bool ContainsLockLoop
        {
            get => (bool)GetValue(ContainsLockLoopProperty);
            set => SetValue(ContainsLockLoopProperty, value);
        }

        #endregion

        #region Event overrides

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (SiCThemeSettings.CurrentControlStyle != EControlStyle.Fluent)
            {
                base.OnLoaded(sender, e);
                return;
            }

            if (ContainsLockLoop)
            {
                // _firstTime starts true and is cleared after the recreate, so the base load is
                // skipped only on that first Fluent load.
                if (_firstTime)
                {
                    ReCreateContent();
                    _firstTime = false;
                }
                else
                {
                    base.OnLoaded(sender, e);
                }
            }
            else
            {
                Dispatcher.CurrentDispatcher.ShutdownStarted += OnShutdownStarted;
                LayoutUpdated += OnLayoutUpdated;
            }
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            // Removing the handler makes it run once. It then subscribes to visibility changes and
            // calls that handler right away with default arguments, so the current visibility is
            // handled without waiting for a change.
            LayoutUpdated -= OnLayoutUpdated;
            IsVisibleChanged += OnIsVisibleChanged;
            OnIsVisibleChanged(this, new DependencyPropertyChangedEventArgs());
        }

        private bool _firstTime = true;

        #endregion
    }
}
