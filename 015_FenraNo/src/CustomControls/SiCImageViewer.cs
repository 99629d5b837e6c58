/*
 * Shows an image and lets the user save the shown picture back to disk through the standard Save
 * command. The static constructor registers the properties and binds IncreaseZoom, DecreaseZoom
 * and Save at class level. Every instance therefore routes these commands through the static
 * CommandCanExecute and CommandExecuted handlers, which cast the sender and forward to the
 * instance methods. Zoom is always disabled. Save is enabled only when Source is a BitmapImage
 * with a UriSource; it then decodes that image and writes all of its frames, in the same container
 * format, to a file the user picks.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Mit dieser Klasse kann ein Befund angesehen werden. Getestet mit Chrome JPEG (.jpg) und PNG (.png).
    /// </summary>
    [TemplatePart(Name = TemplatePartNameImageContent, Type = typeof(SiCImage))]
    public class SiCImageViewer : Control
    {
        #region TemplateParts
        /// <summary>
        /// Name the control template must give its image element; OnApplyTemplate looks the part up
        /// by this exact string.
        /// </summary>
        private const string TemplatePartNameImageContent = "PART_ImageContent";
        #endregion

        #region TemplateParts
        /// <summary>
        /// Image element found in the applied template. It stays null before OnApplyTemplate runs,
        /// and also when the template has no part of that name or the part is not a SiCImage.
        /// </summary>
        private SiCImage _imageContent;
        #endregion

        /// <summary>
        /// Initialisiert eine neue Instanz der SiCImageViewer-Klasse.
        /// </summary>
        public SiCImageViewer()
        {
        }

        static SiCImageViewer()
        {
            // Defaults: a Transparent toolbar background, no Source, the toolbar shown, and the
            // image stretched Uniform.
            ToolBarBackgroundProperty = DependencyProperty.Register(nameof(ToolBarBackground), typeof(Brush), typeof(SiCImageViewer), new FrameworkPropertyMetadata(Brushes.Transparent));
            SourceProperty = DependencyProperty.Register(nameof(Source), typeof(ImageSource), typeof(SiCImageViewer));
            ShowToolBarProperty = DependencyProperty.Register(nameof(ShowToolBar), typeof(bool), typeof(SiCImageViewer), new FrameworkPropertyMetadata(true));
            ImageStretchProperty = DependencyProperty.Register(nameof(ImageStretch), typeof(Stretch), typeof(SiCImageViewer), new FrameworkPropertyMetadata(Stretch.Uniform));

            // Points the default style lookup at this type, so the theme template for
            // SiCImageViewer is used instead of the plain Control one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCImageViewer), new FrameworkPropertyMetadata(typeof(SiCImageViewer)));
            // Class-level bindings apply to every instance; the static handlers receive that
            // instance as the sender.
            CommandManager.RegisterClassCommandBinding(typeof(SiCImageViewer), new CommandBinding(NavigationCommands.IncreaseZoom, CommandExecuted, CommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(SiCImageViewer), new CommandBinding(NavigationCommands.DecreaseZoom, CommandExecuted, CommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(SiCImageViewer), new CommandBinding(ApplicationCommands.Save, CommandExecuted, CommandCanExecute));
        }

        #region Dependency Properties
        /// <summary>
        /// Gibt zurück oder setzt den Background der Toolbar.
        /// </summary>
        [Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Gibt zurück oder setzt den Background der Toolbar.")]
        public Brush ToolBarBackground
        {
            get { return (Brush)GetValue(ToolBarBackgroundProperty); }
            set { SetValue(ToolBarBackgroundProperty, value); }
        }
        /// <summary>
        /// Wird als Dependency Property für die Eigenschaft ToolBarBackground verwendet. Dient als DependencyProperty Backing Store für ToolBarBackground.
        /// </summary>
        public static readonly DependencyProperty ToolBarBackgroundProperty;

        /// <summary>
        /// Gibt oder setzt die Bild-Source.
        /// </summary>
        [Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Gibt oder setzt die Bild-Source.")]
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        /// <summary>
        /// Wird als Dependency Property für die Eigenschaft Source verwendet. Dient als DependencyProperty Backing Store für Source.
        /// </summary>
        public static readonly DependencyProperty SourceProperty;

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der festlegt ob die entsprechende ToolBar angezeigt werden soll. Der Default ist True.
        /// </summary>
        [Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Gibt zurück oder setzt einen Wert, der festlegt ob die entsprechende ToolBar angezeigt werden soll. Der Default ist True.")]
        public bool ShowToolBar
        {
            get { return (bool)GetValue(ShowToolBarProperty); }
            set { SetValue(ShowToolBarProperty, value); }
        }
        /// <summary>
        /// Wird als Dependency Property für die Eigenschaft ShowToolBar verwendet. Dient als DependencyProperty Backing Store für ShowToolBar.
        /// </summary>
        public static readonly DependencyProperty ShowToolBarProperty;

        /// <summary>
        /// Gibt zurück oder setzt den Stretch für das zugrunde liegende Image.. Der Default ist Uniform.
        /// </summary>
        [Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Gibt zurück oder setzt den Stretch für das zugrunde liegende Image.. Der Default ist Uniform.")]
        public Stretch ImageStretch
        {
            get { return (Stretch)GetValue(ImageStretchProperty); }
            set { SetValue(ImageStretchProperty, value); }
        }
        /// <summary>
        /// Wird als Dependency Property für die Eigenschaft ImageStretch verwendet. Dient als DependencyProperty Backing Store für ImageStretch.
        /// </summary>
        public static readonly DependencyProperty ImageStretchProperty;
        #endregion

        #region Overridables
        /// <summary>
        /// Behandelt die Ausführung einer SiCImageViewer-Command.
        /// </summary>
        private void CommandCanExecute(CanExecuteRoutedEventArgs args)
        {
            // The zoom commands are bound so they can be routed here, but they are always reported
            // as not executable, which disables anything bound to them.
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
                // Save is allowed only for a BitmapImage that has a UriSource, because Save takes
                // the file name and extension from that URI. Any other image source keeps the
                // command disabled.
                args.CanExecute = Source is BitmapImage
                    && (Source as BitmapImage).UriSource != null;
            }
        }

        /// <summary>
        /// Behandelt die Ausführung einer SiCImageViewer-Command.
        /// </summary>
        private void CommandExecuted(ExecutedRoutedEventArgs args)
        {
            if (args.Command == NavigationCommands.IncreaseZoom)
            {
            }
            else if (args.Command == NavigationCommands.DecreaseZoom)
            {
            }
            else if (args.Command == ApplicationCommands.Save)
            {
                // The zoom branches above do nothing, so Save is the only command with an effect.
                Save();
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Speichert die aktuelle Grafik.
        /// </summary>
        private void Save()
        {
            // Returns without doing anything when Source is not a BitmapImage, for example when
            // Execute is invoked without a prior CanExecute check.
            var imgSource = (Source as BitmapImage);
            if (imgSource == null)
            {
                return;
            }

            // The extension includes the dot. For a UriSource whose OriginalString ends in
            // "scan.png" this is ".png", and the dialog suggests the file name "scan.png".
            string extension = System.IO.Path.GetExtension(imgSource.UriSource.OriginalString);

            // With extension ".png" the filter becomes ".PNG (*.png) | *.png" and DefaultExt
            // becomes ".png", so the dialog offers only the source's own file type.
            SaveFileDialog saveFileDialog = new SaveFileDialog()
            {
                DefaultExt = string.Format("{0}", extension),
                Filter = string.Format("{0} (*{1}) | *{1}", extension.ToUpper(), extension.ToLower()),
                FileName = System.IO.Path.GetFileName(imgSource.UriSource.OriginalString),
            };

            // ShowDialog returns a nullable bool. Only an explicit true continues; cancelling or
            // closing the dialog gives false and nothing is written.
            if (saveFileDialog.ShowDialog() == true)
            {
                // FileMode.Create creates the target file, or truncates an existing file of that
                // name, before anything is encoded.
                FileStream fileStream = new FileStream(saveFileDialog.FileName, FileMode.Create);
                try
                {

                BitmapDecoder decoder = null;

                // StreamSource is checked first, so when both are set the stream is decoded; the
                // URI is used only when there is no stream.
                if (imgSource.StreamSource != null)
                {
                    decoder = BitmapDecoder.Create(imgSource.StreamSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                }
                else if (imgSource.UriSource != null)
                {
                    decoder = BitmapDecoder.Create(imgSource.UriSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                }

                // CodecInfo supplies the container format that selects the matching encoder.
                // Without a decoder or codec info nothing is encoded and the file is only closed.
                if (decoder != null && decoder.CodecInfo != null)
                {
                    // The encoder uses the same container format as the source, so a PNG is
                    // written as PNG and a JPEG as JPEG.
                    BitmapEncoder encoder = BitmapEncoder.Create(decoder.CodecInfo.ContainerFormat);

                    // Every frame is copied, so a multi-frame source keeps all of its frames.
                    // PreservePixelFormat on the decoder keeps each frame's pixel format.
                    foreach (var item in decoder.Frames)
                    {
                        encoder.Frames.Add(BitmapFrame.Create(item));
                    }

                    encoder.Save(fileStream);
                }

                }
                finally
                {
                    fileStream.Close();
                }
            }
        }
        #endregion
        /// <summary>
        /// Wird aufgerufen, wenn ein Verweis auf eine erweiterte Vorlage zur Anwendung erstellt wird. Überschreibende Elemente behandeln die interne Logik oder verwenden ein Erweiterungsvorlage.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Get custom TemplatePart(s).
            _imageContent = GetTemplateChild(TemplatePartNameImageContent) as SiCImage;
        }

        #region Static (Commands)
        /// <summary>
        /// Behandelt die Ausführung einer SiCImageViewer-Command.
        /// </summary>
        private static void CommandCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // The as-cast together with ?. makes this handler do nothing for any sender that is
            // not a SiCImageViewer.
            var siCImageViewer = sender as SiCImageViewer;
            siCImageViewer?.CommandCanExecute(args);
        }

        /// <summary>
        /// Behandelt die Ausführung einer SiCImageViewer-Command.
        /// </summary>
        private static void CommandExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            var siCImageViewer = sender as SiCImageViewer;
            siCImageViewer?.CommandExecuted(args);
        }
        #endregion
    }
}
