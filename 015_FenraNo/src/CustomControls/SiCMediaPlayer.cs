/*
 * Templated player control that wraps a SiCMediaElement and a SiCSlider taken from its template,
 * and offers a Save command that copies the source file to a place the user picks. While the
 * slider is pressed, playing media is paused; on release it resumes only if this press paused it.
 * Mouse moves over the control set IsMouseOverMediaItem when the pointer is inside the media part.
 * The template parts are looked up in OnApplyTemplate, and the Loaded and Unloaded handlers detach
 * and reattach the slider handlers.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    [TemplatePart(Name = TemplatePartNameMediaContent, Type = typeof(SiCMediaElement))]
    [TemplatePart(Name = TemplatePartNameMediaSlider, Type = typeof(SiCSlider))]
    public class SiCMediaPlayer : Control
    {
        #region properties
        /// <summary>
        /// Names the template must give its parts; a missing or wrongly typed part leaves the
        /// matching field null.
        /// </summary>
        private const string TemplatePartNameMediaContent = "PART_MediaContent";
        private const string TemplatePartNameMediaSlider = "PART_MediaSlider";
        public static readonly DependencyProperty ToolBarBackgroundProperty;
        public static readonly DependencyProperty SourceProperty;
        public static readonly DependencyProperty IsMouseOverMediaItemProperty;
        public static readonly DependencyProperty ShowToolBarProperty;
        /// <summary>
        /// Set when a slider press paused playing media, so the release resumes only in that case
        /// and media the user had paused stays paused.
        /// </summary>
        private bool _pausingFromSlider;
        private SiCMediaElement _mediaContent;
        private SiCSlider _mediaSlider;


        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Background der Toolbar.")]
        public Brush ToolBarBackground
        {
            get { return (Brush)GetValue(ToolBarBackgroundProperty); }
            set { SetValue(ToolBarBackgroundProperty, value); }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt oder setzt die Medienquell-Datei.")]
        public Uri Source
        {
            // Only Save reads it here, and Save is allowed only while it is not null.
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt oder setzt einen Wert, der festlegt, ob die Maus über dem MediaItem ist.")]
        public bool IsMouseOverMediaItem
        {
            get { return (bool)GetValue(IsMouseOverMediaItemProperty); }
            set { SetValue(IsMouseOverMediaItemProperty, value); }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt ob die entsprechende ToolBar angezeigt werden soll. Der Default ist True.")]
        public bool ShowToolBar
        {
            get { return (bool)GetValue(ShowToolBarProperty); }
            set { SetValue(ShowToolBarProperty, value); }
        }
        #endregion properties

        #region constructor

        public SiCMediaPlayer()
        {
            Unloaded += SiCMediaPlayer_Unloaded;
            Loaded += SiCMediaPlayer_Loaded;
        }

        static SiCMediaPlayer()
        {
            ToolBarBackgroundProperty = DependencyProperty.Register("ToolBarBackground", typeof(Brush),
               typeof(SiCMediaPlayer), new FrameworkPropertyMetadata(Brushes.Transparent));

            // Source is registered without metadata, so it starts as null.
            SourceProperty = DependencyProperty.Register("Source", typeof(Uri),
                typeof(SiCMediaPlayer));

            IsMouseOverMediaItemProperty = DependencyProperty.Register("IsMouseOverMediaItem", typeof(bool),
                typeof(SiCMediaPlayer), new FrameworkPropertyMetadata(false));

            ShowToolBarProperty = DependencyProperty.Register("ShowToolBar", typeof(bool),
                typeof(SiCMediaPlayer), new FrameworkPropertyMetadata(true));

            // Makes the control take its default style and template from the theme style keyed by
            // this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCMediaPlayer), new FrameworkPropertyMetadata(typeof(SiCMediaPlayer)));

            // Command-Bindings registrieren
            CommandManager.RegisterClassCommandBinding(typeof(SiCMediaPlayer), new CommandBinding(ApplicationCommands.Save, new ExecutedRoutedEventHandler(CommandExecuted), new CanExecuteRoutedEventHandler(CommandCanExecute)));
        }

        #endregion constructor

        #region command methods

        /// <summary>
        /// Zoom commands are always reported as unavailable; Save needs a Source.
        /// </summary>
        private void CommandCanExecute(CanExecuteRoutedEventArgs args)
        {
            if (args.Command == NavigationCommands.IncreaseZoom)
            {
                args.CanExecute = false;
            }
            else if (args.Command == NavigationCommands.DecreaseZoom)
            {
                args.CanExecute = false;
            }
            else if (args.Command == ApplicationCommands.Save)
            {
                args.CanExecute = Source != null;
            }
        }

        private void CommandExecuted(ExecutedRoutedEventArgs args)
        {
            if (args.Command == ApplicationCommands.Save)
            {
                Save();
            }
        }

        #endregion command methods

        #region control methods

        /// <summary>
        /// Proposes the source's file name and a filter built from its extension: for intro.mp4 the
        /// filter is MP4 (*.mp4) | *.mp4. A relative Source is resolved against the current working
        /// directory. An absolute URI that is not a file gives no path, so File.Exists is false and
        /// nothing is copied. An existing target file is overwritten.
        /// </summary>
        private void Save()
        {
            string ext = System.IO.Path.GetExtension(Source.OriginalString);
            string filename = System.IO.Path.GetFileName(Source.OriginalString);
            string currentPath = Source.IsAbsoluteUri
                ? (Source.IsFile ? Source.LocalPath : null)
                : System.IO.Path.GetFullPath(Source.OriginalString);
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                DefaultExt = string.Format("{0}", ext),
                Filter = string.Format("{0} (*{1}) | *{1}", ext.ToUpper(), ext.ToLower()),
                FileName = filename
            };

            bool? result = saveFileDialog.ShowDialog();

            if (result == true && File.Exists(currentPath) && !string.IsNullOrEmpty(saveFileDialog.FileName))
            {
                File.Copy(currentPath, saveFileDialog.FileName, true);
            }
        }
        #endregion control methods

        #region overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as casts give null for a missing or wrongly typed part.
            _mediaContent = GetTemplateChild(TemplatePartNameMediaContent) as SiCMediaElement;
            _mediaSlider = GetTemplateChild(TemplatePartNameMediaSlider) as SiCSlider;

            if (_mediaSlider != null)
            {
                // Tunnelling preview events reach these handlers before the slider deals with the
                // press itself.
                _mediaSlider.PreviewMouseDown += new MouseButtonEventHandler(MediaSlider_PreviewMouseDown);
                _mediaSlider.PreviewMouseUp += new MouseButtonEventHandler(MediaSlider_PreviewMouseUp);
            }
        }

        /// <summary>
        /// The pointer counts as over the media part anywhere within its bounds, edges included,
        /// from 0 to ActualWidth and from 0 to ActualHeight.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            Point mouseRelativePosition = Mouse.GetPosition(_mediaContent);

            if (_mediaContent != null && mouseRelativePosition.X >= 0 && mouseRelativePosition.Y >= 0
                && mouseRelativePosition.X <= _mediaContent.ActualWidth && mouseRelativePosition.Y <= _mediaContent.ActualHeight)
            {
                IsMouseOverMediaItem = true;
            }
            else
            {
                IsMouseOverMediaItem = false;
            }
        }
        #endregion overrides

        #region static methods for event handler
        /// <summary>
        /// Removes before adding, so the slider handlers attached in OnApplyTemplate are not
        /// doubled when the control loads, or loads again after Unloaded. Removing a new delegate
        /// works because delegates for the same method and instance compare equal.
        /// </summary>
        private void SiCMediaPlayer_Loaded(object sender, RoutedEventArgs e)
        {
            if (_mediaSlider != null)
            {
                _mediaSlider.PreviewMouseDown -= new MouseButtonEventHandler(MediaSlider_PreviewMouseDown);
                _mediaSlider.PreviewMouseUp -= new MouseButtonEventHandler(MediaSlider_PreviewMouseUp);
                _mediaSlider.PreviewMouseDown += new MouseButtonEventHandler(MediaSlider_PreviewMouseDown);
                _mediaSlider.PreviewMouseUp += new MouseButtonEventHandler(MediaSlider_PreviewMouseUp);
            }
        }

        /// <summary>
        /// Detaches the slider handlers; Loaded adds them back.
        /// </summary>
        private void SiCMediaPlayer_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_mediaSlider != null)
            {
                _mediaSlider.PreviewMouseDown -= new MouseButtonEventHandler(MediaSlider_PreviewMouseDown);
                _mediaSlider.PreviewMouseUp -= new MouseButtonEventHandler(MediaSlider_PreviewMouseUp);
            }
        }

        /// <summary>
        /// Resumes only if the press paused the media, clearing the flag first.
        /// </summary>
        private void MediaSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_mediaContent != null)
            {
                if (_pausingFromSlider)
                {
                    _pausingFromSlider = false;
                    _mediaContent.Play();
                }
            }
        }

        /// <summary>
        /// Pauses only media that is playing, so a clip that was already paused stays paused after
        /// the release.
        /// </summary>
        private void MediaSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_mediaContent != null && _mediaContent.IsPlaying)
            {
                _pausingFromSlider = true;
                _mediaContent.Pause();
            }
        }

        /// <summary>
        /// Passes class-bound commands on to the control that received them; other senders are
        /// ignored.
        /// </summary>
        private static void CommandCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            SiCMediaPlayer control = sender as SiCMediaPlayer;

            if (control != null)
            {
                control.CommandCanExecute(args);
            }
        }

        private static void CommandExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            SiCMediaPlayer control = sender as SiCMediaPlayer;

            if (control != null)
            {
                control.CommandExecuted(args);
            }
        }

        #endregion static methods for event handler
    }
}
