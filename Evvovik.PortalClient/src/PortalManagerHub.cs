using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using Evvovik.DentalPortal.Server.Interface;
using Evvovik.PortalClient.DataService.Repository;
using Evvovik.PortalClient.DataService.RuntimeData;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using Evvovik.PortalClient.Domain.StateMachine.Interface;
using Evvovik.PortalClient.InfrastructureService.StateMachine;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.ObjectBuilder;
using SiCommonPortalInterface;
using SiCommonPortalInterface.PortalOrder;

namespace Evvovik.PortalClient
{
    /// <summary>
    /// The entry of the portal client (created by the host by name). At start it composes the portal client and its
    /// plug-ins ("Evvovik.PortalClient@*.dll" beside it) with MEF, hands in the runtime data, the message handler, this
    /// hub, the message centre and a Unity container, and runs the states manager of the requested client type.
    /// Its IPortalManagerHub calls (HostCalls) go to the host through the SiIPortalInterface events; the others are logged.
    /// The hub's own type uses no WPF type, so the host's assembly check can create it anywhere.
    /// </summary>
    public class PortalManagerHub : SiIPortalInterface
    {
        private readonly PortalRuntimeData runtimeData = new PortalRuntimeData();
        private MessageHandler messageHandler;
        private IStateManager stateManager;

        public event Action<SiEPortalStepMenuItemFunction, string, bool> StepMenuItemAdded;
        public event Action<SiEPortalStepMenuItemFunction, bool> StepMenuItemUpdated;
        public event Action StepMenuDeleted;
        public event Action<bool> ClosePortalRequested;

        public IRuntimeData RuntimeData => runtimeData;

        public async Task<bool> StartAsync(SiEPortalClientType clientType, SiCPortalControlData controlData, SiCPortalEnvironmentData environmentData, SiCPortalOrder order,
                                           object guiControl)
        {
            runtimeData.ControlData = controlData;
            runtimeData.EnvironmentData.Culture = environmentData.m_sCulture;
            runtimeData.ClientType = (PortalClientType)System.Enum.Parse(typeof(PortalClientType), clientType.ToString());
            var hostCalls = new HostCalls(this);
            messageHandler = new MessageHandler(hostCalls);

            var folder = Path.GetDirectoryName(typeof(PortalManagerHub).Assembly.Location);
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(PortalManagerHub).Assembly), new DirectoryCatalog(folder, "Evvovik.PortalClient@*.dll"));
            var mef = new CompositionContainer(catalog);
            var unity = new UnityContainer();
            unity.AddExtension(new ExportsExtension(mef));
            var batch = new CompositionBatch();
            batch.AddExportedValue<IRuntimeData>(runtimeData);
            batch.AddExportedValue<IMessageHandler>(messageHandler);
            batch.AddExportedValue<IPortalManagerHub>(hostCalls);
            batch.AddExportedValue<IMessageCenter>(new MessageCenter());
            batch.AddExportedValue<IUnityContainer>(unity);
            mef.Compose(batch);

            stateManager = mef.GetExportedValues<IStateManager>().First(manager => manager.Handles(clientType));
            ((StatesManager)stateManager).GuiContainerClient = (Panel)guiControl;
            var portalOrder = order == null ? null : new Order
            {
                PatientName = order.m_sPatientName,
                DentalCaseFile = new Domain.Model.File { LocalFileName = order.m_sDentalCaseFile, FileName = Path.GetFileName(order.m_sDentalCaseFile) }
            };
            return await stateManager.StartAsync(new LoginData(), portalOrder, null);
        }

        public Task DoStepMenuItemFunctionAsync(SiEPortalStepMenuItemFunction function, bool? isSelectable)
        {
            return stateManager.DoStepMenuItemFunctionAsync(function);
        }

        public async Task RefreshEnvironmentDataAsync(SiCPortalEnvironmentData environmentData)
        {
            await stateManager.RefreshEnvironmentDataAsync(environmentData, runtimeData);
            runtimeData.EnvironmentData.Culture = environmentData.m_sCulture;
        }

        private class HostCalls : IPortalManagerHub
        {
            private readonly PortalManagerHub hub;

            public HostCalls(PortalManagerHub hub)
            {
                this.hub = hub;
            }

            public void DeleteStepMenu()
            {
                hub.StepMenuDeleted?.Invoke();
            }

            public void AddStepmenuItem(SiEPortalStepMenuItemFunction function, string text, ImageBrush image, string position, bool enabled, bool selectable,
                                        bool selected, bool highlighted, bool visible, string tutorialText = null)
            {
                hub.StepMenuItemAdded?.Invoke(function, text, enabled);
            }

            public void UpdateStepMenuItem(SiEPortalStepMenuItemFunction function, bool loginEnabled, bool? loginVisible, bool? registrationEnabled, bool? registrationVisible,
                                           bool? changeUserEnabled, bool? changeUserVisible, bool settingsEnabled, string tutorialText = null, string tutorialPageId = null)
            {
                CallLogDebug(string.Format("UpdateStepMenuItem {0} enabled={1}", function, loginEnabled));
                hub.StepMenuItemUpdated?.Invoke(function, loginEnabled);
            }

            public Task CallClosePortalAsync(bool disconnectFromServer)
            {
                hub.ClosePortalRequested?.Invoke(disconnectFromServer);
                return Task.FromResult<object>(null);
            }

            public void CallUpdateDockIcon(bool showProgress, double? progress, string statusMessage) => CallLogDebug(string.Format("Dock icon {0}% {1}", progress, statusMessage));
            public Task CallEnableShowOrderAsync(bool enable) => log("EnableShowOrder " + enable);
            public void CallChangeOrderStatus(OrderStatus status) => CallLogDebug("Order status " + status);
            public void CallCloseCase() => CallLogDebug("Close case");
            public Task CallShowOrderAsync(Order order, PortalClientType clientType) => log("Show order " + order);
            public Task CallRequestPortalVisibilityAsync(VisibilityMode mode) => log("Portal visibility " + mode);
            public void ShowWaitingIndicator(string text) => CallLogDebug("Waiting: " + text);
            public void HideWaitingIndicator() => CallLogDebug("Waiting done");

            public void CallLogDebug(string message)
            {
                System.Diagnostics.Trace.WriteLine(message, "PortalClient");
            }

            private Task log(string message)
            {
                CallLogDebug(message);
                return Task.FromResult<object>(null);
            }
        }

        /// <summary>
        /// Lets the Unity container hand out what MEF exports: an unregistered interface, and IEnumerable&lt;T&gt; as all exports of T.
        /// </summary>
        private class ExportsExtension : UnityContainerExtension
        {
            private readonly CompositionContainer mef;

            public ExportsExtension(CompositionContainer mef)
            {
                this.mef = mef;
            }

            protected override void Initialize()
            {
                Context.Strategies.Add(new ExportsStrategy(mef), UnityBuildStage.PreCreation);
            }
        }

        private class ExportsStrategy : BuilderStrategy
        {
            private static readonly System.Reflection.MethodInfo getExportedValues = typeof(ExportProvider).GetMethods()
                .First(method => method.Name == "GetExportedValues" && method.GetParameters().Length == 0);
            private readonly CompositionContainer mef;

            public ExportsStrategy(CompositionContainer mef)
            {
                this.mef = mef;
            }

            public override void PreBuildUp(IBuilderContext context)
            {
                var type = context.BuildKey.Type;
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>))
                {
                    context.Existing = getExportedValues.MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(mef, null);
                    context.BuildComplete = true;
                }
                else if (type.IsInterface)
                {
                    context.Existing = getExportedValues.MakeGenericMethod(type).Invoke(mef, null) is System.Collections.IEnumerable values
                                       ? values.Cast<object>().LastOrDefault() : null;
                    context.BuildComplete = context.Existing != null;
                }
            }
        }
    }

    /// <summary>
    /// The portal client's data services and WCF clients, built on the runtime data and message handler.
    /// </summary>
    public class DataServiceExports
    {
        private readonly IRuntimeData runtimeData;
        private readonly IMessageHandler messageHandler;
        private readonly Lazy<CerecConnectOrderRepository> orderRepository;
        private readonly Lazy<PortalClientRepository> portalClientRepository;
        private readonly Lazy<StreamingFileTransferData> streamingFileTransferData;

        [ImportingConstructor]
        public DataServiceExports(IRuntimeData runtimeData, IMessageHandler messageHandler)
        {
            this.runtimeData = runtimeData;
            this.messageHandler = messageHandler;
            orderRepository = new Lazy<CerecConnectOrderRepository>(() => new CerecConnectOrderRepository(ClientFactory.GetCerecConnectOrderClient(runtimeData, messageHandler), messageHandler));
            portalClientRepository = new Lazy<PortalClientRepository>(() => new PortalClientRepository(ClientFactory.GetPortalClientClient(runtimeData, messageHandler), messageHandler));
            streamingFileTransferData = new Lazy<StreamingFileTransferData>(() => new StreamingFileTransferData(portalClientRepository.Value, runtimeData));
        }

        [Export] public SiIAuthenticationAsync AuthenticationClient => ClientFactory.GetAuthenticationClient(runtimeData, messageHandler);
        [Export] public IAuthenticationData AuthenticationData => new AuthenticationData(new AuthenticationRepository(AuthenticationClient, messageHandler), runtimeData, messageHandler);
        [Export] public ICerecConnectOrderData CerecConnectOrderData => new CerecConnectOrderData(orderRepository.Value, runtimeData);
        [Export] public IUserData UserData => new UserData(orderRepository.Value, runtimeData);
        [Export] public ICustomerData CustomerData => new CustomerData(orderRepository.Value, runtimeData);
        [Export] public IOrderData OrderData => new OrderData(orderRepository.Value, runtimeData);
        [Export] public ICompanyData CompanyData => new CompanyData();
        [Export] public IPortalClientData PortalClientData => new PortalClientData(portalClientRepository.Value, runtimeData);
        [Export] public IFileTransferData FileTransferData => new FileTransferData(portalClientRepository.Value, runtimeData);
        [Export] public IStreamingFileTransferData StreamingFileTransferData => streamingFileTransferData.Value;
    }
}
