/*
 * Plays a list of bitmaps as a frame animation in an Image. SiCSceneFrames only carries the
 * bitmaps. Assigning one to SiCSceneImages rebuilds the control's single storyboard with one
 * discrete key frame per bitmap on the Image Source, each Delay seconds after the previous one.
 * Changing Delay re-times those key frames, and changing CurrentRepeatBehavior swaps the repeat
 * setting. All three callbacks stop and restart the same storyboard, which the constructor
 * creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.Animation
{
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// The list starts empty. Adding bitmaps after the holder has been assigned to SiCSceneImages
    /// does not rebuild the animation, because that only happens when the property itself changes.
    /// </summary>
    public class SiCSceneFrames
    {
        #region public Properties
        public List<BitmapImage> Frames { get; set; }
        #endregion 

        #region Constructor
        public SiCSceneFrames()
        {
            Frames = new List<BitmapImage>();
        }

        #endregion  
    }


    public class SiCSceneControl : Image
    {

        #region Fields


        /// <summary>
        /// One storyboard per control, shared by all three change callbacks and restarted by each
        /// of them.
        /// </summary>
        private readonly Storyboard _imageChangeStoryBoard;

        #endregion

        #region Dependency Properties


        /// <summary>
        /// Defaults to Forever. The change callback does not run for this default;
        /// SceneImagesPropertyChanged copies the current value into the storyboard when it builds
        /// the animation.
        /// </summary>
        public static readonly DependencyProperty CurrentRepeatBehaviorProperty = DependencyProperty.Register(
           "CurrentRepeatBehavior",
           typeof(RepeatBehavior),
           typeof(SiCSceneControl),
           new FrameworkPropertyMetadata(RepeatBehavior.Forever,
           RepeatBehaviorProperyChanged));

        [Browsable(true), Category("Evvovik"),
 Description("Gibt zurück oder setzt das Repeat-Verhalten für den Wechsel der Bilder. Default ist Forever.")]
        public RepeatBehavior CurrentRepeatBehavior
        {
            get { return (RepeatBehavior)(GetValue(CurrentRepeatBehaviorProperty)); }
            set { SetValue(CurrentRepeatBehaviorProperty, value); }
        }

        /// <summary>
        /// Stops the running storyboard, sets the new repeat behaviour and begins it again as
        /// controllable on this control, so playback restarts from the first frame.
        /// </summary>
        private static void RepeatBehaviorProperyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sceneControl = d as SiCSceneControl;

            if (sceneControl != null && e.NewValue is RepeatBehavior)
            {
                var sb = sceneControl._imageChangeStoryBoard;
                sb.Stop();
                sb.RepeatBehavior = (RepeatBehavior) e.NewValue;
                sb.Begin(sceneControl, true);
                    }
        }


        /// <summary>
        /// Delay is in seconds with a default of 1.0. It sets the gap between consecutive frames.
        /// </summary>
        public static readonly DependencyProperty DelayProperty = DependencyProperty.Register(
            "Delay",
            typeof(double),
            typeof(SiCSceneControl),
            new FrameworkPropertyMetadata(1.0, DelayPropertyChanged));

        [Browsable(true), Category("Evvovik"),
 Description("Gibt zurück oder setzt die Verzögerung (Delay) für den Wechsel der Bilder in s. Default ist 1.")]
        public double Delay
        {
            get { return (double)(GetValue(DelayProperty)); }
            set { SetValue(DelayProperty, value); }
        }

        /// <summary>
        /// When this runs, sceneControl.Delay already holds the new value. Key frame i moves to i *
        /// Delay, and the storyboard duration becomes frame count * Delay, so the last frame stays
        /// up for one Delay before the end or the next repeat. Example: 3 frames and Delay 0.5 give
        /// key times 0, 0.5 and 1.0 and a duration of 1.5 s.
        /// </summary>
        private static void DelayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sceneControl = d as SiCSceneControl;

            if (sceneControl != null && e.NewValue is double)
            {
                var sb = sceneControl._imageChangeStoryBoard;
                sb.Stop();
                foreach (Timeline t in sb.Children)
                {
                    if (t is ObjectAnimationUsingKeyFrames)
                    {
                        ObjectAnimationUsingKeyFrames oa = (ObjectAnimationUsingKeyFrames)t;
                        var i = 0;
                        foreach (Object o in oa.KeyFrames)
                        {
                            if (o is DiscreteObjectKeyFrame)
                            {
                                ((DiscreteObjectKeyFrame)o).KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(i++ * sceneControl.Delay));
                            }
                        }
                        sb.Duration = new Duration(TimeSpan.FromSeconds(i * sceneControl.Delay));
                    }
                }
                sb.Begin(sceneControl, true);
            }
        }

        // Using a DependencyProperty as the backing store for SceneImages.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SceneImagesProperty =
            DependencyProperty.Register("SiCSceneImages", typeof(SiCSceneFrames),
            typeof(SiCSceneControl), new FrameworkPropertyMetadata(null, SceneImagesPropertyChanged));

        [Browsable(true), Category("Evvovik"),
 Description("Gibt zurück oder setzt Bilder, die abwechselnd animiert dargestellt werden sollen.")]
        public SiCSceneFrames SiCSceneImages
        {
            get { return (SiCSceneFrames)(GetValue(SceneImagesProperty)); }
            set { SetValue(SceneImagesProperty, value); }
        }

        /// <summary>
        /// A null value fails the type check, so the previous animation keeps running. Otherwise
        /// the old children are cleared and a single ObjectAnimationUsingKeyFrames replaces them.
        /// With an empty frame list, the storyboard gets no key frames and a zero duration.
        /// </summary>
        private static void SceneImagesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sceneControl = d as SiCSceneControl;

            if (sceneControl != null && e.NewValue is SiCSceneFrames)
            {
                var sb = sceneControl._imageChangeStoryBoard;

                sb.Children.Clear();

                var oa = new ObjectAnimationUsingKeyFrames();

                // The animation is targeted through the control's Name, which is resolved when the
                // storyboard begins on this control. The animated property is the Source inherited
                // from Image.
                Storyboard.SetTargetName(oa, sceneControl.Name);
                Storyboard.SetTargetProperty(oa, new PropertyPath(SiCSceneControl.SourceProperty));

                int i = 0;
                // Key times use the same i * Delay rule as DelayPropertyChanged. After the loop, i
                // equals the frame count, which gives the total duration on the next statement.
                foreach (BitmapImage cs in ((SiCSceneFrames)e.NewValue).Frames)
                {
                    oa.KeyFrames.Add(new DiscreteObjectKeyFrame
                    {
                        Value = cs,
                        KeyTime = KeyTime.FromTimeSpan(
                        TimeSpan.FromSeconds(i++ * sceneControl.Delay))
                    });
                }
                sb.Duration = new Duration(
                   TimeSpan.FromSeconds(i * sceneControl.Delay));

                sb.Children.Add(oa);

                // The repeat callback only fires on changes, so the current repeat behaviour is
                // copied in here for every rebuilt animation.
                sb.RepeatBehavior = sceneControl.CurrentRepeatBehavior;

                sb.Begin(sceneControl, true);
            }
        }

        #endregion
        #region Constructor
        /// <summary>
        /// The storyboard starts empty; nothing plays until SiCSceneImages is assigned.
        /// </summary>
        public SiCSceneControl()
            : base()
        {
            _imageChangeStoryBoard = new Storyboard();
        }

        #endregion        
    }
}
