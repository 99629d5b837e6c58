/*
 * Turns a storyboard from something that plays into something positioned by a number, for example
 * a value bound to a slider. Assigning Storyboard begins it on this element and pauses it
 * immediately. Afterwards, every change of Value, MinValue or MaxValue runs UpdateTimeSpan. That
 * method maps Value linearly from the MinValue to MaxValue range onto the storyboard's duration,
 * seeks there and leaves it paused.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace FenraNo.Animation
{
    /// <summary>
    /// Erweitert das FrameworkElement um StoryBoard-Handling.
    /// </summary>
    public class SiCStoryBoardController : FrameworkElement
    {
        #region Dependency Properties

        /// <summary>
        /// The default is one Storyboard instance created once for the metadata, so every
        /// controller that never sets Storyboard sees that same object. The change callback does
        /// not run for this default.
        /// </summary>
        public static readonly DependencyProperty StoryboardProperty = DependencyProperty.Register("Storyboard",
            typeof(Storyboard), typeof(SiCStoryBoardController), new FrameworkPropertyMetadata(new Storyboard(),
                StoryboardPropertyChanged));

        [Browsable(true), Category("Evvovik"),
     Description("Gibt zurück oder setzt die zu steuernde Animation.")]
        public Storyboard Storyboard
        {
            get { return (Storyboard)GetValue(StoryboardProperty); }
            set { SetValue(StoryboardProperty, value); }
        }

        /// <summary>
        /// Beginning with isControllable true on this element is what lets the later Seek and Pause
        /// calls, which pass this element, reach the same clock. A null storyboard skips this step,
        /// and UpdateTimeSpan then does nothing.
        /// </summary>
        private static void StoryboardPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var storyboard = e.NewValue as Storyboard;
            if (storyboard != null)
            {
                storyboard.Begin(((SiCStoryBoardController)d), true);
                storyboard.Pause();
            }

            ((SiCStoryBoardController)d).UpdateTimeSpan();
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
           typeof(double), typeof(SiCStoryBoardController), new FrameworkPropertyMetadata(0.0, ValuePropertyChanged));

        [Browsable(true), Category("Evvovik"),
     Description("Gibt zurück oder setzt aktuellen Wert, der den aktuellen Zeitpunkt der Animation repräsentiert.")]
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Shared by Value, MinValue and MaxValue, so a change to any of them re-seeks.
        /// </summary>
        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SiCStoryBoardController)d).UpdateTimeSpan();

        }

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue",
          typeof(double), typeof(SiCStoryBoardController), new FrameworkPropertyMetadata(0.0, ValuePropertyChanged));

        [Browsable(true), Category("Evvovik"),
     Description("Gibt zurück oder setzt maximal möglichen Wert, also das Ende der Animation.")]
        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue",
           typeof(double), typeof(SiCStoryBoardController), new FrameworkPropertyMetadata(0.0, ValuePropertyChanged));

        [Browsable(true), Category("Evvovik"),
     Description("Gibt zurück oder setzt minimal möglichen Wert, also den Anfang der Animation.")]
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        #endregion

        /// <summary>
        /// Example: MinValue 0, MaxValue 10, Value 2.5 and a 4 s duration give a factor of 0.25, so
        /// the seek goes to 1 s. Seeking is skipped when MaxValue equals MinValue (both default to
        /// 0), when the duration is Automatic or Forever, or when the factor is negative. A factor
        /// above 1 is passed on without clamping. The storyboard is paused in every case.
        /// </summary>
        private void UpdateTimeSpan()
        {
            double diffVal = this.MaxValue - this.MinValue;

            if (Storyboard != null)
            {
                if (diffVal != 0)
                {
                    if (Storyboard.Duration.HasTimeSpan)
                    {
                        double factor = (this.Value - this.MinValue) / diffVal;
                        if (factor >= 0)
                        {
                            TimeSpan position = TimeSpan.FromTicks((long)(Storyboard.Duration.TimeSpan.Ticks * factor));

                            Storyboard.Seek(this, position, TimeSeekOrigin.BeginTime);
                        }
                    }
                }

                Storyboard.Pause(this);
            }
        }
    }
}
