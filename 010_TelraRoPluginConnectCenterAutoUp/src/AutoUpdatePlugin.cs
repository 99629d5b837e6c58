/*
 * Runs a GUI app as a plugin: Start runs it on its own STA thread, and Stop sends a shutdown to
 * that thread through its dispatcher.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using Evvovik.Connect.Logging.Frontend.Library;
using Evvovik.Connect.Logging.Interfaces;
using Evvovik.DentalPortal.ConnectCenter.GuiPrototype;
using TelraRo.Plugin;

namespace TelraRo.Plugin.ConnectCenterAutoUpdate
{
    public class AutoUpdatePlugin : MarshalByRefObject, IInfrastructurePlugin
    {
        private static readonly IClassLogger Log = LoggerFactory.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private App _guiApp;
        private Thread _thread;

        public void Start()
        {
            Log.Log.Debug("AutoUpdatePlugin starting");
            // The app is created inside the thread, so its dispatcher belongs to that thread, and
            // Run blocks it until shutdown.
            _thread = new Thread(() =>
                                     {
                                         _guiApp = new App();
                                         _guiApp.Run();
                                     });
            // WPF UI threads must be STA, and this can only be set before Start.
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
            IsStarted = true;
        }

        public void Stop()
        {
            Log.Log.Debug("AutoUpdatePlugin stopping");
            // Null if the thread has no dispatcher yet; then no shutdown is sent.
            Dispatcher dispatcher = Dispatcher.FromThread(_thread);
            if (dispatcher != null)
            {
                // Shutdown must run on the app's own thread.
                dispatcher.Invoke(() => _guiApp.Shutdown());
            }
            IsStarted = false;
        }

        public bool IsStarted { get; private set; }

        public string BaseAddress { get; set; }
    }
}
