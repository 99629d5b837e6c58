using System.Collections.Generic;
using System.Windows.Threading;
using Evvovik.ConnectCenter.AutoUpdate.InterfacesNova;
using Evvovik.DentalPortal.ConnectCenter.InterfacesClient;
using Evvovik.DentalPortal.ConnectCenter.NovaEventManager;

namespace Evvovik.DentalPortal.ConnectCenter.GuiPrototype
{
    /// <summary>
    /// The Connect Center application in its plainest form: while it runs, it hosts the Nova event manager
    /// at the address the Nova applications notify, and records each application that reports its start.
    /// </summary>
    public class App : INovaEventListener
    {
        public const string ServiceUri = "net.pipe://localhost";
        public const string ServiceName = "EvvovikConnectCenterAutoUpdateEventManager";

        private readonly IConnectCenterNotificationController eventManager;

        public App()
        {
            eventManager = new EventManagerNova(this, ServiceUri, ServiceName);
        }

        public List<INovaApplicationStartedEventArgs> StartedApplications { get; } = new List<INovaApplicationStartedEventArgs>();

        public void OnNovaApplicationStarted(INovaApplicationStartedEventArgs e)
        {
            lock (StartedApplications)
            {
                StartedApplications.Add(e);
            }
        }

        /// <summary>
        /// Runs the application on the calling thread until Shutdown.
        /// </summary>
        public void Run()
        {
            eventManager.Start();
            try
            {
                Dispatcher.Run();
            }
            finally
            {
                eventManager.Stop();
            }
        }

        public void Shutdown()
        {
            Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
        }
    }
}
