/*
 * Shows a flow document as a scrollable list of per-page items, one SiCFlowDocumentViewerItem per
 * paginated page, with zoom, fit-to-width, edit-panel toggling, printing and saving to XPS. When
 * Document is set, the viewer subscribes to its paginator's PaginationCompleted event, and each
 * completion grows or shrinks Items to match the new page count. The template supplies a
 * ScrollViewer and an ItemsPresenter, which are handed to a SiCFlowDocumentViewerHelper together
 * with the viewer. Command bindings are added on Loaded and all removed on Unloaded, and the
 * helper is rebuilt whenever the template is applied or the control is loaded again.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Windows.Threading;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Items is filled only by InvalidateItems, and each entry is a SiCFlowDocumentViewerItem whose
    /// PageNumber is its zero-based index and whose Document is the viewer's Document.
    /// </summary>
    [TemplatePart(Name = "PART_ScrollContent", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_ViewportContent", Type = typeof(ItemsPresenter))]
    public class SiCFlowDocumentViewer : ItemsControl
    {
        #region Attributes

        /// <summary>
        /// Taken from the template in OnApplyTemplate and stays null if the template has no
        /// ScrollViewer with that name. Every use checks it for null first.
        /// </summary>
        private ScrollViewer _scrollContent;
        /// <summary>
        /// Created in OnApplyTemplate or on Loaded, and detached and nulled on Unloaded, so at most
        /// one attached instance exists at a time.
        /// </summary>
        private SiCFlowDocumentViewerHelper _flowDocumentViewerHelper;

        #endregion

        #region Properties

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the <see cref="Zoomfactor"/> property.
        /// </summary>
        public static readonly DependencyProperty ZoomfactorProperty;

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the <see cref="MaxZoomfactor"/> property.
        /// </summary>
        public static readonly DependencyProperty MaxZoomfactorProperty;

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the <see cref="MinZoomfactor"/> property.
        /// </summary>
        public static readonly DependencyProperty MinZoomfactorProperty;

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the <see cref="Document"/> property.
        /// </summary>
        public static readonly DependencyProperty DocumentProperty;

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the <see cref="EditInput"/> property.
        /// </summary>
        public static readonly DependencyProperty EditInputProperty;

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the <see cref="IsEditable"/> property.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty;

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the <see cref="EditInputVisibility"/> property.
        /// </summary>
        public static readonly DependencyProperty EditInputVisibilityProperty;

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the <see cref="DefaultFilename"/> property.
        /// </summary>
        public static readonly DependencyProperty DefaultFilenameProperty;

        /// <summary>
        /// Gibt einen Wert der angibt ob das Dokument gedruckt werden kann.
        /// </summary>
        public bool CanPrint
        {
            // Printing goes through the first item, so printing is offered only once pagination
            // has produced at least one page item.
            get
            {
                var canPrint = false;

                if (Items != null && Items.Count > 0 && Items[0] is SiCFlowDocumentViewerItem)
                {
                    canPrint = true;
                }

                return canPrint;
            }
        }

        /// <summary>
        /// Nothing in the setter clamps the value. Only the zoom commands keep it between
        /// MinZoomfactor and MaxZoomfactor, so a binding can still set a value outside that range.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den aktuellen Zoomfactor mit dem das Dokument angezeigt wird.")]
        public double Zoomfactor
        {
            get => (double)GetValue(ZoomfactorProperty);
            set => SetValue(ZoomfactorProperty, value);
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den maximalen Zoomfactor mit dem das Dokument angezeigt werden soll.")]
        public double MaxZoomfactor
        {
            get => (double)GetValue(MaxZoomfactorProperty);
            set => SetValue(MaxZoomfactorProperty, value);
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den minimalen Zoomfactor mit dem das Dokument angezeigt werden soll.")]
        public double MinZoomfactor
        {
            get => (double)GetValue(MinZoomfactorProperty);
            set => SetValue(MinZoomfactorProperty, value);
        }

        /// <summary>
        /// Changes are handled by DocumentPropertyChanged, which moves the PaginationCompleted
        /// subscription from the old document to the new one.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt ein änderbares FlowDocument, dass in diesem Control entsprechend visuell seitenweise präsentiert wird.")]
        public FlowDocument Document
        {
            get => (FlowDocument)GetValue(DocumentProperty);
            set => SetValue(DocumentProperty, value);
        }

        /// <summary>
        /// Runs on every Document change. It may reset the scroll position, then unhooks the old
        /// paginator and hooks the new one. If the new document is already paginated, it rebuilds
        /// the items at once instead of waiting for the next PaginationCompleted.
        /// </summary>
        private static void DocumentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is SiCFlowDocumentViewer documentViewer)
            {
                // The scroll check needs the template's ScrollViewer and a first page item to
                // measure, and it runs only when more than one page item exists.
                if (documentViewer._scrollContent != null && documentViewer.Items != null && documentViewer.Items.Count > 1 && documentViewer.Items[0] is SiCFlowDocumentViewerItem)
                {
                    var item = (SiCFlowDocumentViewerItem)documentViewer.Items[0];
                    // Scrolls to the top when the offset lies beyond the zoomed height of one
                    // page. For example, with ActualHeight 1000, zoom 1 and offset 500, 1000 <
                    // 1500 holds, so the view jumps to the top. With zoom 2, 2000 < 1500 fails and
                    // the position is kept.
                    if (item.ActualHeight * documentViewer.Zoomfactor < documentViewer._scrollContent.VerticalOffset + item.ActualHeight)
                    {
                        documentViewer._scrollContent.ScrollToTop();
                    }
                }

                // Unsubscribing from the old paginator stops a replaced document from still
                // rebuilding this viewer's items when it repaginates.
                if (args.OldValue is IDocumentPaginatorSource)
                {
                    IDocumentPaginatorSource documentPaginatorSource = args.OldValue as IDocumentPaginatorSource;
                    if (documentPaginatorSource.DocumentPaginator is DynamicDocumentPaginator)
                    {
                        (documentPaginatorSource.DocumentPaginator as DynamicDocumentPaginator).PaginationCompleted -= documentViewer.CurrentDocumentPaginator_PaginationCompleted;
                    }
                }

                // Only a DynamicDocumentPaginator raises PaginationCompleted, so any other
                // paginator is neither subscribed nor counted.
                if (args.NewValue is IDocumentPaginatorSource)
                {
                    IDocumentPaginatorSource documentPaginatorSource = args.NewValue as IDocumentPaginatorSource;
                    if (documentPaginatorSource.DocumentPaginator is DynamicDocumentPaginator)
                    {
                        DynamicDocumentPaginator documentPaginator = documentPaginatorSource.DocumentPaginator as DynamicDocumentPaginator;
                        documentPaginator.PaginationCompleted += documentViewer.CurrentDocumentPaginator_PaginationCompleted;
                        // A page count that is not yet valid is skipped here. The items are then
                        // built once pagination finishes and raises the subscribed event.
                        if (documentPaginatorSource.DocumentPaginator.IsPageCountValid)
                        {
                            documentViewer.InvalidateItems(documentPaginator.PageCount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registered to bind two-way by default, so edits written to it flow back to the bound
        /// source without an explicit Mode.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Text, der durch editieren gesetzt werden soll.")]
        public string EditInput
        {
            get => (string)GetValue(EditInputProperty);
            set => SetValue(EditInputProperty, value);
        }

        [Browsable(false)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert der angibt, ob der Inhalt des Dokumentes mit Hilfe eines Zusatzfensters editiert werden kann oder nicht.")]
        public bool IsEditable
        {
            get => (bool)GetValue(IsEditableProperty);
            set => SetValue(IsEditableProperty, value);
        }

        /// <summary>
        /// Flipped between Visible and Collapsed by the edit command, and starts out Collapsed.
        /// </summary>
        [Browsable(false)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt (privat) die Sichtbarkeit des Eingabefensters.")]
        public Visibility EditInputVisibility
        {
            get => (Visibility)GetValue(EditInputVisibilityProperty);
            set => SetValue(EditInputVisibilityProperty, value);
        }

        /// <summary>
        /// Offered as the initial file name in the save dialog, and starts out empty.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Defaultnamen für das Speichern des Dokuments.")]
        public string DefaultFilename
        {
            get => (string)GetValue(DefaultFilenameProperty);
            set => SetValue(DefaultFilenameProperty, value);
        }

        /// <summary>
        /// The <see cref="RoutedCommand"/> for the SaveCommand.
        /// </summary>
        public static RoutedCommand SaveCommand { get; private set; }

        /// <summary>
        /// The <see cref="RoutedCommand"/> for the EditCommand.
        /// </summary>
        public static RoutedCommand EditCommand { get; private set; }

        /// <summary>
        /// The <see cref="RoutedCommand"/> for the PrintCommand.
        /// </summary>
        public static RoutedCommand PrintCommand { get; private set; }

        /// <summary>
        /// The <see cref="RoutedCommand"/> for the FitToWidthCommand.
        /// </summary>
        public static RoutedCommand FitToWidthCommand { get; private set; }

        #endregion

        #region Events

        /// <summary>
        /// Ein Event welches auftritt wenn das Drucken des Dokuments fehlgeschlagen ist.
        /// </summary>
        public event UnhandledExceptionEventHandler PrintFailed;

        #endregion

        #region Constructors

        /// <summary>
        /// Ein <see cref="SiCFlowDocumentViewer"/> wird erstellt.
        /// </summary>
        public SiCFlowDocumentViewer()
        {
            // Per-instance setup is deferred to these handlers, so command bindings exist only
            // while the control is loaded.
            Loaded += SiCFlowDocumentViewer_Loaded;
            Unloaded += SiCFlowDocumentViewer_Unloaded;
        }

        /// <summary>
        /// Runs once per type before any instance exists, so the dependency properties and the
        /// static commands are ready when the first viewer's Loaded handler binds them.
        /// </summary>
        static SiCFlowDocumentViewer()
        {
            // Defaults are zoom 1.0, maximum 10.0 and minimum 0.1.
            ZoomfactorProperty = DependencyProperty.Register(nameof(Zoomfactor), typeof(double), typeof(SiCFlowDocumentViewer), new FrameworkPropertyMetadata(1.0));
            MaxZoomfactorProperty = DependencyProperty.Register(nameof(MaxZoomfactor), typeof(double), typeof(SiCFlowDocumentViewer), new FrameworkPropertyMetadata(10.0));
            MinZoomfactorProperty = DependencyProperty.Register(nameof(MinZoomfactor), typeof(double), typeof(SiCFlowDocumentViewer), new FrameworkPropertyMetadata(0.1));
            DocumentProperty = DependencyProperty.Register(nameof(Document), typeof(FlowDocument), typeof(SiCFlowDocumentViewer), new FrameworkPropertyMetadata(null, DocumentPropertyChanged));
            EditInputProperty = DependencyProperty.Register(nameof(EditInput), typeof(string), typeof(SiCFlowDocumentViewer), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            IsEditableProperty = DependencyProperty.Register(nameof(IsEditable), typeof(bool), typeof(SiCFlowDocumentViewer), new FrameworkPropertyMetadata(false));
            EditInputVisibilityProperty = DependencyProperty.Register(nameof(EditInputVisibility), typeof(Visibility), typeof(SiCFlowDocumentViewer), new FrameworkPropertyMetadata(Visibility.Collapsed));
            DefaultFilenameProperty = DependencyProperty.Register(nameof(DefaultFilename), typeof(string), typeof(SiCFlowDocumentViewer), new FrameworkPropertyMetadata(string.Empty));

            // Makes WPF look up the default style keyed by this type instead of the ItemsControl
            // style, which supplies the PART_ template parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCFlowDocumentViewer), new FrameworkPropertyMetadata(typeof(SiCFlowDocumentViewer)));
            InitializeCommands();
        }

        /// <summary>
        /// Initialisiert die Commands des Controls.
        /// </summary>
        private static void InitializeCommands()
        {
            // The names and the owner type identify the commands. Execution logic is attached per
            // instance through the CommandBindings added on Loaded.
            SaveCommand = new RoutedCommand("SaveCommand", typeof(SiCFlowDocumentViewer));
            EditCommand = new RoutedCommand("EditCommand", typeof(SiCFlowDocumentViewer));
            PrintCommand = new RoutedCommand("PrintCommand", typeof(SiCFlowDocumentViewer));
            FitToWidthCommand = new RoutedCommand("FitToWidthCommand", typeof(SiCFlowDocumentViewer));
        }

        #endregion

        #region Methods

        #region Commands Methods

        /// <summary>
        /// CanExecute starts as false and is only ever set to true here, so fit-to-width is
        /// disabled while the zoom is exactly 1.0.
        /// </summary>
        private void OnFitToWidthCommandCanExecuted(object sender, CanExecuteRoutedEventArgs args)
        {
            if (!Zoomfactor.Equals(1.0))
                args.CanExecute = true;
        }

        private void OnFitToWidthCommandExecute(object sender, ExecutedRoutedEventArgs args)
        {
            // Fit-to-width is a reset of the zoom factor to 1.
            Zoomfactor = 1;
        }

        private void OnIncreaseZoomCommandCanExecuted(object sender, CanExecuteRoutedEventArgs args)
        {
            // Zooming in is enabled while the factor is below the maximum. The execute handler
            // then clamps the result.
            if (Zoomfactor < MaxZoomfactor)
                args.CanExecute = true;
        }

        /// <summary>
        /// Divides the zoom by 1.5 and clamps it at the minimum. For example, 0.12 / 1.5 = 0.08,
        /// which is raised to the default minimum 0.1.
        /// </summary>
        private void OnDecreaseZoomCommandExecute(object sender, ExecutedRoutedEventArgs args)
        {
            double zoomfactor = Zoomfactor / 1.5;
            if (zoomfactor < MinZoomfactor)
                zoomfactor = MinZoomfactor;

            // The helper is told to update its mouse coordinates before the new zoom is assigned,
            // so this call sees the factor as it was before the change.
            if (_flowDocumentViewerHelper != null)
            {
                _flowDocumentViewerHelper.UpdateMouseCoords();
            }

            Zoomfactor = zoomfactor;
        }

        /// <summary>
        /// Zooming out is enabled only while the factor is strictly above the minimum, so once the
        /// clamp reaches MinZoomfactor the command disables itself.
        /// </summary>
        private void OnDecreaseZoomCommandCanExecuted(object sender, CanExecuteRoutedEventArgs args)
        {
            if (Zoomfactor > MinZoomfactor)
                args.CanExecute = true;
        }

        private void OnIncreaseZoomCommandExecute(object sender, ExecutedRoutedEventArgs args)
        {
            // Each step multiplies the zoom by 1.5, for example 1.0 → 1.5 → 2.25. From 6.75 the
            // next step gives 10.125, which is clamped to the default maximum 10.
            double zoomfactor = Zoomfactor * 1.5;
            if (zoomfactor > MaxZoomfactor)
                zoomfactor = MaxZoomfactor;

            if (_flowDocumentViewerHelper != null)
            {
                _flowDocumentViewerHelper.UpdateMouseCoords();
            }

            Zoomfactor = zoomfactor;
        }

        private void OnSaveCommandCanExecuted(object sender, CanExecuteRoutedEventArgs args)
        {
            // Saving needs a document and at least one page item, meaning pagination has produced
            // pages.
            if (Items != null && Items.Count > 0 && Document != null)
                args.CanExecute = true;
        }

        /// <summary>
        /// Asks for a file name and writes the whole Document as an XPS package. Nothing is written
        /// if the dialog is cancelled.
        /// </summary>
        private void OnSaveCommandExecute(object sender, ExecutedRoutedEventArgs args)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog()
            {
                DefaultExt = ".xps",
                Filter = "XPS (*.xps) | *.xps",
                FileName = this.DefaultFilename
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                // FileMode.Create replaces an existing file of the same name, which the save
                // dialog has already let the user choose.
                var stream = new FileStream(saveFileDialog.FileName, FileMode.Create);
                try
                {
                    var package = Package.Open(stream, FileMode.Create);
                    var xpsOut = new XpsDocument(package, CompressionOption.Normal);

                    ((IDocumentPaginatorSource)Document).DocumentPaginator.ComputePageCount();
                    // ComputePageCount is called just before this so the paginator has laid out
                    // every page before serialization. The false argument selects non-batch
                    // serialization.
                    XpsSerializationManager rsm = new XpsSerializationManager(new XpsPackagingPolicy(xpsOut), false);
                    rsm.SaveAsXaml(((IDocumentPaginatorSource)Document).DocumentPaginator);

                    // The XPS document is closed before the package, and the file stream is closed
                    // last in the finally block, so the stream is released even if serialization
                    // throws.
                    xpsOut.Close();
                    package.Close();
                }
                finally
                {
                    stream.Close();
                }
            }
        }

        private void OnPrintCommandCanExecuted(object sender, CanExecuteRoutedEventArgs args)
        {
            // Mirrors CanPrint, so Print is enabled only when a first page item exists.
            args.CanExecute = this.CanPrint;
        }

        private void OnPrintCommandExecute(object sender, ExecutedRoutedEventArgs args)
        {
            Print();
        }

        private void OnEditCommandCanExecuted(object sender, CanExecuteRoutedEventArgs args)
        {
            if (Items != null && Items.Count > 0)
                args.CanExecute = true;
        }

        private void OnEditCommandExecute(object sender, ExecutedRoutedEventArgs args)
        {
            // SetCurrentValue changes the value without replacing a binding or a local value on
            // EditInputVisibility, so a bound source is not cut off by the toggle.
            if (this.EditInputVisibility == Visibility.Visible)
                this.SetCurrentValue(EditInputVisibilityProperty, Visibility.Collapsed);
            else
                this.SetCurrentValue(EditInputVisibilityProperty, Visibility.Visible);
        }

        #endregion

        /// <summary>
        /// Druckt das aktuelle <see cref="Document"/> über die erste Seite des Viewers.
        /// </summary>
        public void Print()
        {
            // Delegates to the first page item, whose Document is the viewer's whole document.
            // With no items, the index or cast fails and that exception is reported through
            // PrintFailed.
            try
            {
                ((SiCFlowDocumentViewerItem)Items[0]).Print();
            }
            catch (Exception caughtException)
            {
                // Every exception is caught and passed on with IsTerminating set to false, so
                // Print itself never throws.
                RaisePrintFailedEvent(caughtException);
            }
        }

        /// <summary>
        /// Löst wenn das Template von <see cref="SiCFlowDocumentViewer"/> angewendet wird.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as casts yield null when a part is missing or of another type. Both values are
            // passed to the helper unchecked.
            _scrollContent = GetTemplateChild("PART_ScrollContent") as ScrollViewer;
            FrameworkElement viewPortContent = GetTemplateChild("PART_ViewportContent") as FrameworkElement;

            // A template can be applied more than once, so any helper bound to the old parts is
            // detached before a new one is attached to the current parts.
            if (_flowDocumentViewerHelper != null)
            {
                _flowDocumentViewerHelper.Detach();
                _flowDocumentViewerHelper = null;
            }

            if (_flowDocumentViewerHelper == null)
            {
                _flowDocumentViewerHelper = new SiCFlowDocumentViewerHelper();
                _flowDocumentViewerHelper.Attach(this, _scrollContent, viewPortContent);
            }
        }

        /// <summary>
        /// Löst wenn die Ursprungsdaten neu eingelesen werden müssen.
        /// </summary>
        private void InvalidateItemsDataContext()
        {
            // Reassigns the viewer's Document to every existing item. The foreach cast assumes
            // each entry in Items is a SiCFlowDocumentViewerItem.
            if (Items != null)
                foreach (SiCFlowDocumentViewerItem child in Items)
                {
                    child.Document = this.Document;
                }
        }

        /// <summary>
        /// Löst wenn die Ursprungsdaten neu aufbereitet werden müssen.
        /// </summary>
        private void InvalidateItems(int pagecount)
        {
            // Existing items get the current Document first, so after a document swap the pages
            // kept by the resize below show the new document.
            InvalidateItemsDataContext();

            // Grows or shrinks Items to match pagecount. For example, with 3 items and pagecount
            // 5, items with PageNumber 3 and 4 are appended. With 5 items and pagecount 2, indices
            // 4, 3 and 2 are removed.
            if (Items != null && pagecount > Items.Count)
            {
                for (int i = Items.Count; i < pagecount; i++)
                {
                    // PageNumber equals the item's index in Items, so page numbers stay zero-based
                    // and contiguous.
                    var item = new SiCFlowDocumentViewerItem()
                    {
                        PageNumber = i,
                        Document = this.Document
                    };
                    Items.Add(item);
                }
            }
            else if (Items != null && pagecount < Items.Count)
            {
                // Walking downward removes the highest indices first, so RemoveAt never shifts an
                // entry that has not yet been visited.
                for (int i = Items.Count - 1; i >= 0; i--)
                {
                    if (i >= pagecount)
                    {
                        Items.RemoveAt(i);
                    }
                }
            }

            // After the page set changes, the helper's mouse coordinates are refreshed before
            // listeners are told.
            if (_flowDocumentViewerHelper != null)
            {
                _flowDocumentViewerHelper.UpdateMouseCoords();
            }

            // Raised after every rebuild, even when the page count was unchanged and only the
            // documents were reassigned.
            RaiseItemsInvalidated();
        }

        /// <summary>
        /// Löst wenn die <see cref="Items"/>-Collection aktualisiert wurde.
        /// </summary>
        public event EventHandler ItemsInvalidated;

        private void RaiseItemsInvalidated()
        {
            ItemsInvalidated?.Invoke(this, EventArgs.Empty);
        }

        private void RaisePrintFailedEvent(Exception currentException)
        {
            // The false flag marks the print failure as non-terminating for handlers.
            PrintFailed?.Invoke(this, new UnhandledExceptionEventArgs(currentException, false));
        }

        #region Eventhandler
        private void SiCFlowDocumentViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // The zoom bindings reuse the built-in NavigationCommands, so standard zoom inputs and
            // controls that issue those commands reach this viewer.
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.IncreaseZoom, OnIncreaseZoomCommandExecute, OnIncreaseZoomCommandCanExecuted));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.DecreaseZoom, OnDecreaseZoomCommandExecute, OnDecreaseZoomCommandCanExecuted));
            this.CommandBindings.Add(new CommandBinding(EditCommand, OnEditCommandExecute, OnEditCommandCanExecuted));
            this.CommandBindings.Add(new CommandBinding(PrintCommand, OnPrintCommandExecute, OnPrintCommandCanExecuted));
            this.CommandBindings.Add(new CommandBinding(SaveCommand, OnSaveCommandExecute, OnSaveCommandCanExecuted));
            this.CommandBindings.Add(new CommandBinding(FitToWidthCommand, OnFitToWidthCommandExecute, OnFitToWidthCommandCanExecuted));

            // After Unloaded has nulled the helper, a later Loaded re-creates it, provided the
            // template's ScrollViewer was found.
            if (_flowDocumentViewerHelper == null && _scrollContent != null)
            {
                _flowDocumentViewerHelper = new SiCFlowDocumentViewerHelper();
                _flowDocumentViewerHelper.Attach(this, _scrollContent, GetTemplateChild("PART_ViewportContent") as FrameworkElement);
            }
        }

        private void SiCFlowDocumentViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching on Unloaded and rebuilding on Loaded keeps a single helper per load cycle.
            if (_flowDocumentViewerHelper != null)
            {
                _flowDocumentViewerHelper.Detach();
                _flowDocumentViewerHelper = null;
            }

            // Removes every binding on this control, so the six bindings added on the next Loaded
            // are not duplicated.
            this.CommandBindings.Clear();
        }

        /// <summary>
        /// Eventhandler der immer aufgerufen wird wenn <see cref="Document"/> seine Paginierung aktualisiert hat.
        /// </summary>
        /// <param name="sender">Das bezogene Objekt das als Quelle für das Event dient.</param>
        /// <param name="e">Ein eventbezogenes Objekt das die möglichen Übergabeparameter des <see cref="EventHandler"/> enthält.</param>
        private void CurrentDocumentPaginator_PaginationCompleted(object sender, EventArgs e)
        {
            // The current Document is read instead of the sender, so a completion can only ever
            // resize the items for the document that is set now.
            IDocumentPaginatorSource currentDocumentPaginatorSource = this.Document;

            if (currentDocumentPaginatorSource == null)
                return;

            if (currentDocumentPaginatorSource.DocumentPaginator is DynamicDocumentPaginator)
            {
                // The page count is captured now, so the deferred rebuild uses this pagination's
                // count even if it runs later.
                var currentPageCount = currentDocumentPaginatorSource.DocumentPaginator.PageCount;
                // The rebuild is queued at Loaded priority instead of running inside the
                // paginator's event, so Items is changed after the current dispatcher work rather
                // than in the middle of it.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(delegate
                {
                    InvalidateItems(currentPageCount);
                }));
            }
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Ein Element das ein Dokumentelement als Seite darstellen kann.
    /// </summary>
    public class SiCFlowDocumentViewerItem : DocumentViewerBase
    {
        #region Constructors

        /// <summary>
        /// Darstellung die ein Informationsstoff als Seite visuell visualisiert.
        /// </summary>
        public SiCFlowDocumentViewerItem()
        {
        }

        /// <summary>
        /// A single page of the viewer's document, rendered through DocumentViewerBase. The viewer
        /// assigns its Document, and PageNumber selects the zero-based page, which defaults to 0
        /// because no metadata is given.
        /// </summary>
        static SiCFlowDocumentViewerItem()
        {
            PageNumberProperty = DependencyProperty.Register(nameof(PageNumber), typeof(int), typeof(SiCFlowDocumentViewerItem));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCFlowDocumentViewerItem), new FrameworkPropertyMetadata(typeof(SiCFlowDocumentViewerItem)));
        }

        #endregion

        #region Properties

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the <see cref="PageNumber"/> property.
        /// </summary>
        public static readonly DependencyProperty PageNumberProperty;

        /// <summary>
        /// Set once by the viewer when the item is created, and equal to the item's index in the
        /// viewer's Items.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Seitenzahl, die aus dem FlowDocument angezeigt werden soll.")]
        public int PageNumber
        {
            get => (int)GetValue(PageNumberProperty);
            set => SetValue(PageNumberProperty, value);
        }
        #endregion
    }
}
