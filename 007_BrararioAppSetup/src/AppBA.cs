/*
 * Hosts the WiX bootstrapper's WPF interface. Run registers the shared model and view model with
 * MvvmLight's SimpleIoc, then waits for the model to report that detection has finished. With full
 * or passive display it shows a window and pumps its dispatcher until a CloseView message shuts
 * the dispatcher down, and then the engine quits. With any other display mode it starts the engine
 * plan directly. RichTextBoxHelper separately lets a RichTextBox bind its content as an RTF
 * string.
 */
using System;
using System.Windows.Threading;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Brarario.AppSetup.resources;
using Brarario.AppSetup.models;
using Brarario.AppSetup.viewmodels;

namespace Brarario.AppSetup
{
    public class AppBA : BootstrapperApplication
    {
        #region Properties

        /// <summary>
        /// Captured in Run so closeView can shut down that thread's message loop.
        /// </summary>
        public static Dispatcher BADispatcher
        {
            get;
            private set;
        }
        private AppBAModel appBAModel
        {
            get;
            set;
        }

        private AppBAViewModel appBAViewModel
        {
            get;
            set;
        }

        private System.Windows.Window appBAView
        {
            get;
            set;
        }

        /// <summary>
        /// Set once the UI shows; the setup launchers wait for it by this name.
        /// </summary>
        private System.Threading.EventWaitHandle visibilityEvent;

        #endregion
        #region Methods

        protected override void Run()
        {
            BADispatcher = Dispatcher.CurrentDispatcher;
            Engine.Log(LogLevel.Standard, "Running the SiBootstrapperApplication.");
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // Registered before the view model is resolved because the view model's constructor
            // fetches the model from the locator; SimpleIoc caches one instance, so Run and the
            // view model share it.
            SimpleIoc.Default.Register<AppBAModel>(() => new AppBAModel(this));
            SimpleIoc.Default.Register<AppBAViewModel>();
            // Receives every NotificationMessage on the default messenger, not only close
            // requests; closeView filters them by text.
            Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessage>(this, closeView);

            appBAModel = ServiceLocator.Current.GetInstance<AppBAModel>();
            appBAViewModel = ServiceLocator.Current.GetInstance<AppBAViewModel>();

            // Blocks this thread, polling every 100 ms, until the model reports that detection has
            // finished.
            while (!appBAModel.DetectFinished)
            {
                System.Threading.Thread.Sleep(100);
            }

            if (Command.Display == Display.Full || Command.Display == Display.Passive)
            {
                appBAView = new views.inLabAppWindow();

                if (appBAView != null)
                {
                    // Creates the native handle before the window is shown; handlePlanComplete
                    // later passes it to Engine.Apply.
                    appBAModel.WindowHandle = new System.Windows.Interop.WindowInteropHelper(appBAView).EnsureHandle();
                    appBAView.DataContext = appBAViewModel;
                    appBAView.Show();
                    // Created already signalled and manual-reset, so it stays set for any process
                    // that opens it later by name.
                    visibilityEvent = new System.Threading.EventWaitHandle(true, System.Threading.EventResetMode.ManualReset, "SiBootstrapperVisibility");
                }

                // Returns only after closeView calls InvokeShutdown; the engine then quits with
                // the model's result code.
                Dispatcher.Run();
                Engine.Quit(appBAModel.ResultCode);
            }
            else
            {
                appBAViewModel.ExecuteEnginePlan();
            }
        }

        private void closeView(GalaSoft.MvvmLight.Messaging.NotificationMessage message)
        {
            // Matches case-insensitively; any other notification is ignored here.
            if (string.Equals(message.Notification, "CloseView", StringComparison.OrdinalIgnoreCase))
            {
                BADispatcher.InvokeShutdown();
            }
        }

        #endregion
    }

    /// <summary>
    /// Two-way DocumentRtf attached property that maps a RichTextBox's document to and from an RTF
    /// string.
    /// </summary>
    internal class RichTextBoxHelper : System.Windows.DependencyObject
    {
        public static System.Windows.DependencyProperty DocumentRtfProperty =
            System.Windows.DependencyProperty.RegisterAttached(
                name: "DocumentRtf",
                propertyType: typeof(string),
                ownerType: typeof(RichTextBoxHelper),
                defaultMetadata: new System.Windows.FrameworkPropertyMetadata
                {
                    BindsTwoWayByDefault = true,
                    PropertyChangedCallback = (obj, e) =>
                    {
                        var richTextBox = (System.Windows.Controls.RichTextBox)obj;

                        var xaml = GetDocumentRtf(richTextBox);
                        var doc = new System.Windows.Documents.FlowDocument();
                        var range = new System.Windows.Documents.TextRange(doc.ContentStart, doc.ContentEnd);

                        // A null value leaves the new document empty; otherwise the string's UTF-8
                        // bytes are parsed as RTF into the whole range.
                        if (xaml != null)
                        {
                            range.Load(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xaml)), System.Windows.DataFormats.Rtf);
                        }

                        // Set the document
                        richTextBox.Document = doc;

                        // When the document changes update the source
                        range.Changed += (obj2, e2) =>
                        {
                            // Each value change builds a new document and a new handler; this
                            // identity check stops handlers of replaced documents from writing
                            // stale RTF back.
                            if (richTextBox.Document == doc)
                            {
                                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                                range.Save(stream, System.Windows.DataFormats.Rtf);
                                SetDocumentRtf(richTextBox, System.Text.Encoding.UTF8.GetString(stream.ToArray()));
                            }
                        };
                    }
                });

        public static string GetDocumentRtf(System.Windows.DependencyObject obj)
        {
            return (string)obj.GetValue(DocumentRtfProperty);
        }

        public static void SetDocumentRtf(System.Windows.DependencyObject obj, string value)
        {
            obj.SetValue(DocumentRtfProperty, value);
        }
    }
}
