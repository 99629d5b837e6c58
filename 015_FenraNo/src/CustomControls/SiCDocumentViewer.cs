/*
 * Displays XPS documents through a WPF DocumentViewer subclass that adds toolbar styling, tooltip
 * texts, a zoom applied on load, and switches that gate Save and Print. Setting Source opens the
 * file as an XpsDocument, pushes its FixedDocumentSequence into the inherited Document property,
 * and keeps that XpsDocument in a field until the next Source replaces it. Each later change of
 * Document reaches OnPropertyChanged, which applies the zoom chosen by
 * CurrentDocumentLoadBehavior. The static constructor registers the dependency properties and a
 * class-wide Save binding whose static handlers forward to the instance, where Save writes the
 * current document to a user-chosen .xps file.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// SiCDocumentViewer-Control zur Darstellung von XPS-Dokumenten. Leitet sich vom DocumentViewer ab
    /// </summary>
    public class SiCDocumentViewer : DocumentViewer
    {
        /// <summary>
        /// The twelve property identifiers are readonly and get their values in the static
        /// constructor, which also sets each default value and the Source change callback.
        /// </summary>
        public static readonly DependencyProperty ToolBarBackgroundProperty;
        public static readonly DependencyProperty ShowToolBarProperty;
        public static readonly DependencyProperty CurrentDocumentLoadBehaviorProperty;
        public static readonly DependencyProperty SourceProperty;
        public static readonly DependencyProperty PrintToolTipTextProperty;
        public static readonly DependencyProperty SaveToolTipTextProperty;
        public static readonly DependencyProperty IncreaseZoomToolTipTextProperty;
        public static readonly DependencyProperty DecreaseZoomToolTipTextProperty;
        public static readonly DependencyProperty FitToWidthToolTipTextProperty;
        public static readonly DependencyProperty FitToMaxPagesAcrossToolTipTextProperty;
        public static readonly DependencyProperty AllowSaveProperty;
        public static readonly DependencyProperty AllowPrintProperty;

        /// <summary>
        /// Holds the XpsDocument whose sequence was last put into Document through Source, so it
        /// can be closed when another Source replaces it; it stays null while Document is only set
        /// directly.
        /// </summary>
        private XpsDocument loadedXpsDocument;

        #region DependencyProperties

        /// <summary>
        /// Der Background der ToolBar
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Background der Toolbar.")]
        public Brush ToolBarBackground
        {
            get { return (Brush)GetValue(ToolBarBackgroundProperty); }
            set { SetValue(ToolBarBackgroundProperty, value); }
        }

        /// <summary>
        /// Ein Wert, der festlegt ob die ToolBar angezeigt werden soll. Der Default ist True
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt ob die entsprechende ToolBar angezeigt werden soll. Der Default ist True.")]
        public bool ShowToolBar
        {
            get { return (bool)GetValue(ShowToolBarProperty); }
            set { SetValue(ShowToolBarProperty, value); }
        }

        /// <summary>
        /// Der Zustand der DocumentViewer angezeigt werden soll, wenn ein neues Dokument geladen wurde. Der Default ist FitToPage
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Zustand der angezeigt werden soll, wenn ein neues Dokument geladen wurde. Der Default ist SiEDocumentLoadBehavior.FitToPage.")]
        public SiEDocumentLoadBehavior CurrentDocumentLoadBehavior
        {
            get { return (SiEDocumentLoadBehavior)GetValue(CurrentDocumentLoadBehaviorProperty); }
            set { SetValue(CurrentDocumentLoadBehaviorProperty, value); }
        }

        /// <summary>
        /// Die Source einer XPS-Datei
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt ein XPS-Dokument als Datei.")]
        public Uri Source
        {
            // Setting this does more than store a value: SourcePropertyChanged opens the file and
            // replaces Document.
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Wenn die Source Eigenschaft geändert wird, dann wird das FixedDocumentSequenz gesetzt
        /// </summary>
        private static void SourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCDocumentViewer documentViewer = sender as SiCDocumentViewer;
            Uri newUri = args.NewValue as Uri;

            // A null new value, such as clearing Source, does nothing here, so the previous
            // Document and the open XpsDocument both stay in place.
            if (documentViewer != null && newUri != null)
            {
                XpsDocument xpsDocument = new XpsDocument(newUri.IsAbsoluteUri ? newUri.LocalPath : newUri.OriginalString, FileAccess.Read);
                // SetCurrentValue changes the value without removing a binding or local value the
                // caller set on Document.
                documentViewer.SetCurrentValue(DocumentProperty, xpsDocument.GetFixedDocumentSequence());

                // The old document is closed only after the new one has opened and been shown, so
                // if opening throws, the previous document stays open and displayed.
                if (documentViewer.loadedXpsDocument != null)
                {
                    documentViewer.loadedXpsDocument.Close();
                }
                documentViewer.loadedXpsDocument = xpsDocument;
            }
        }

        /// <summary>
        /// Der Text für den Print-ToolTip. Der Default wird über das entsprechende Command geholt
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Text für den Print-ToolTip. Der Default wird über das entsprechende Command geholt.")]
        public string PrintToolTipText
        {
            get { return (string)GetValue(PrintToolTipTextProperty); }
            set { SetValue(PrintToolTipTextProperty, value); }
        }

        /// <summary>
        /// Der Text für den Save-ToolTip. Der Default wird über das entsprechende Command geholt
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Text für den Save-ToolTip. Der Default wird über das entsprechende Command geholt.")]
        public string SaveToolTipText
        {
            get { return (string)GetValue(SaveToolTipTextProperty); }
            set { SetValue(SaveToolTipTextProperty, value); }
        }

        /// <summary>
        /// Der Text für den IncreaseZoom-ToolTip. Der Default wird über das entsprechende Command geholt
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Text für den IncreaseZoom-ToolTip. Der Default wird über das entsprechende Command geholt.")]
        public string IncreaseZoomToolTipText
        {
            get { return (string)GetValue(IncreaseZoomToolTipTextProperty); }
            set { SetValue(IncreaseZoomToolTipTextProperty, value); }
        }

        /// <summary>
        /// Der Text für den DecreaseZoom-ToolTip. Der Default wird über das entsprechende Command geholt
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Text für den DecreaseZoom-ToolTip. Der Default wird über das entsprechende Command geholt.")]
        public string DecreaseZoomToolTipText
        {
            get { return (string)GetValue(DecreaseZoomToolTipTextProperty); }
            set { SetValue(DecreaseZoomToolTipTextProperty, value); }
        }

        /// <summary>
        /// Der Text für den FitToWidth-ToolTip. Der Default wird über das entsprechende Command geholt
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Text für den FitToWidth-ToolTip. Der Default wird über das entsprechende Command geholt.")]
        public string FitToWidthToolTipText
        {
            get { return (string)GetValue(FitToWidthToolTipTextProperty); }
            set { SetValue(FitToWidthToolTipTextProperty, value); }
        }

        /// <summary>
        /// Der Text für den FitToMaxPagesAcrossCommand-ToolTip. Der Default wird über das entsprechende Command geholt
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Text für den FitToMaxPagesAcrossCommand-ToolTip. Der Default wird über das entsprechende Command geholt.")]
        public string FitToMaxPagesAcrossToolTipText
        {
            get { return (string)GetValue(FitToMaxPagesAcrossToolTipTextProperty); }
            set { SetValue(FitToMaxPagesAcrossToolTipTextProperty, value); }
        }

        /// <summary>
        /// Ein Wert, der festlegt ob der Save Button aktiv sein soll. Der Default ist True
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt ob der Save Button aktiv sein soll. Der Default ist True.")]
        public bool AllowSave
        {
            get { return (bool)GetValue(AllowSaveProperty); }
            set { SetValue(AllowSaveProperty, value); }
        }

        /// <summary>
        /// Ein Wert, der festlegt ob der Print Button aktiv sein soll. Der Default ist True
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt ob der Print Button aktiv sein soll. Der Default ist True.")]
        public bool AllowPrint
        {
            get { return (bool)GetValue(AllowPrintProperty); }
            set { SetValue(AllowPrintProperty, value); }
        }

        #endregion //DependencyProperties

        /// <summary>
        /// Runs once before any instance exists; every identifier must be assigned here, because
        /// the CLR wrappers and the Save binding depend on them.
        /// </summary>
        static SiCDocumentViewer()
        {
            ToolBarBackgroundProperty = DependencyProperty.Register("ToolBarBackground", typeof(Brush), typeof(SiCDocumentViewer), new FrameworkPropertyMetadata(Brushes.Transparent));
            ShowToolBarProperty = DependencyProperty.Register("ShowToolBar", typeof(bool), typeof(SiCDocumentViewer), new FrameworkPropertyMetadata(true));
            CurrentDocumentLoadBehaviorProperty = DependencyProperty.Register("CurrentDocumentLoadBehavior", typeof(SiEDocumentLoadBehavior), typeof(SiCDocumentViewer), new FrameworkPropertyMetadata(SiEDocumentLoadBehavior.FitToPage));
            SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(SiCDocumentViewer), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(SourcePropertyChanged)));
            // Each tooltip default is read from the matching command's Text once, when this type
            // is initialized, so later changes to a command's Text do not reach these defaults.
            PrintToolTipTextProperty = DependencyProperty.Register("PrintToolTipText", typeof(string), typeof(SiCDocumentViewer), new FrameworkPropertyMetadata(ApplicationCommands.Print.Text));
            SaveToolTipTextProperty = DependencyProperty.Register("SaveToolTipText", typeof(string), typeof(SiCDocumentViewer), new FrameworkPropertyMetadata(ApplicationCommands.Save.Text));
            IncreaseZoomToolTipTextProperty = DependencyProperty.Register("IncreaseZoomToolTipText", typeof(string), typeof(SiCDocumentViewer), new FrameworkPropertyMetadata(NavigationCommands.IncreaseZoom.Text));
            DecreaseZoomToolTipTextProperty = DependencyProperty.Register("DecreaseZoomToolTipText", typeof(string), typeof(SiCDocumentViewer), new FrameworkPropertyMetadata(NavigationCommands.DecreaseZoom.Text));
            FitToWidthToolTipTextProperty = DependencyProperty.Register("FitToWidthToolTipText", typeof(string), typeof(SiCDocumentViewer), new FrameworkPropertyMetadata(DocumentViewer.FitToWidthCommand.Text));
            FitToMaxPagesAcrossToolTipTextProperty = DependencyProperty.Register("FitToMaxPagesAcrossToolTipText", typeof(string), typeof(SiCDocumentViewer), new FrameworkPropertyMetadata(DocumentViewer.FitToMaxPagesAcrossCommand.Text));
            AllowSaveProperty = DependencyProperty.Register("AllowSave", typeof(bool), typeof(SiCDocumentViewer), new FrameworkPropertyMetadata(true));
            AllowPrintProperty = DependencyProperty.Register("AllowPrint", typeof(bool), typeof(SiCDocumentViewer), new FrameworkPropertyMetadata(true));

            // Makes WPF look up the default style keyed by this type rather than by
            // DocumentViewer, so the control takes its template from that style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCDocumentViewer), new FrameworkPropertyMetadata(typeof(SiCDocumentViewer)));
            // Only ApplicationCommands.Save gets a binding at class level; its handlers are the
            // static overloads below, which pass the call on to the instance that raised the
            // event.
            CommandManager.RegisterClassCommandBinding(typeof(SiCDocumentViewer), new CommandBinding(ApplicationCommands.Save, new ExecutedRoutedEventHandler(CommandExecuted), new CanExecuteRoutedEventHandler(CommandCanExecute)));
        }

        /// <summary>
        /// Decides whether a routed command may run for this viewer; a command no branch matches
        /// leaves CanExecute unchanged.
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
                // Save is offered only when a document is loaded and AllowSave is true; with
                // AllowSave false the Save button stays disabled even with a document shown.
                args.CanExecute = Document != null && AllowSave;
            }
            else if (args.Command == ApplicationCommands.Print)
            {
                // Same rule for Print, which depends on a loaded document and on AllowPrint.
                args.CanExecute = Document != null && AllowPrint;
            }
        }

        /// <summary>
        /// Of the commands that reach this handler, only ApplicationCommands.Save leads to any
        /// action.
        /// </summary>
        private void CommandExecuted(ExecutedRoutedEventArgs args)
        {
            // The condition holds only when the command is Save, because Save is neither zoom
            // command, so the two inequality checks never change the result.
            if (args.Command != NavigationCommands.IncreaseZoom && args.Command != NavigationCommands.DecreaseZoom && args.Command == ApplicationCommands.Save)
            {
                Save();
            }
        }

        /// <summary>
        /// Writes the displayed Document, whatever its source, to a new XPS file the user picks in
        /// a dialog.
        /// </summary>
        private void Save()
        {
            string fileExtension = ".xps";
            // With the extension .xps the filter becomes ".XPS (*.xps) | *.xps", and DefaultExt is
            // added when the user types a name without an extension.
            SaveFileDialog dialog = new SaveFileDialog
            {
                DefaultExt = $"{fileExtension}",
                Filter = $"{fileExtension.ToUpper()} (*{fileExtension}) | *{fileExtension.ToLower()}"
            };
            // ShowDialog returns a nullable bool, so the comparison with true treats both cancel
            // (false) and null as no save.
            if (dialog.ShowDialog() == true && !string.IsNullOrEmpty(dialog.FileName))
            {
                // FileMode.Create overwrites an existing file of the same name; the dialog, not
                // this code, is where the user confirms that overwrite.
                FileStream fileStream = new FileStream(dialog.FileName, FileMode.Create);
                try
                {
                    // The package is opened on the stream just created, so the XPS parts are
                    // written straight into the chosen file.
                    Package package = Package.Open(fileStream, FileMode.Create);
                    XpsDocument xpsDocument = new XpsDocument(package, CompressionOption.Normal);
                    // Forces pagination to finish first, so the serializer works from a complete
                    // page count rather than one still being computed in the background.
                    Document.DocumentPaginator.ComputePageCount();
                    // With batchMode false the serializer writes the whole paginator in the single
                    // SaveAsXaml call that follows.
                    XpsSerializationManager xpsSerializationManager = new XpsSerializationManager(new XpsPackagingPolicy(xpsDocument), batchMode: false);
                    xpsSerializationManager.SaveAsXaml(Document.DocumentPaginator);
                    // The XpsDocument is closed before the package and the package before the
                    // stream, so each layer flushes its data into the one below it.
                    xpsDocument.Close();
                    package.Close();
                }
                finally
                {
                    // Runs even when serialization throws, so the file handle is released in every
                    // case.
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Applies the zoom on load whenever Document gets a new non-null value, whether that value
        /// came from Source or was set directly.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base call runs first, so the inherited viewer has already taken the new document
            // before the zoom is changed.
            base.OnPropertyChanged(e);

            // Prüft ob das Document-Property verändert wurde, wenn ja, dann wird je nach Einstellung die entsprechende Option aufgerufen
            if (e.Property == DocumentViewer.DocumentProperty && Document != null)
            {
                // For example, with the default FitToPage each newly loaded document is scaled so
                // exactly one whole page fits in the view.
                switch (CurrentDocumentLoadBehavior)
                {
                    case SiEDocumentLoadBehavior.FitToWidth:
                        OnFitToWidthCommand();
                        break;
                    case SiEDocumentLoadBehavior.FitToPage:
                        OnFitToMaxPagesAcrossCommand(1);
                        break;
                    // Any other load behavior leaves the zoom exactly as it was before the
                    // document changed.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Static handler required by the class binding; a sender that is not this type is ignored,
        /// so CanExecute keeps its default value.
        /// </summary>
        private static void CommandCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            SiCDocumentViewer documentViewer = sender as SiCDocumentViewer;

            if (documentViewer != null)
            {
                documentViewer.CommandCanExecute(args);
            }
        }

        /// <summary>
        /// Static counterpart for Executed; like the CanExecute handler, it does nothing for
        /// senders of another type.
        /// </summary>
        private static void CommandExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            SiCDocumentViewer documentViewer = sender as SiCDocumentViewer;

            if (documentViewer != null)
            {
                documentViewer.CommandExecuted(args);
            }
        }
    }
}
