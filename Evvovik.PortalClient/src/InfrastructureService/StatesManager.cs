using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using Evvovik.PortalClient.Domain.StateMachine;
using Evvovik.PortalClient.Domain.StateMachine.Interface;
using Evvovik.PortalClient.NavigationService.ViewModels.Interfaces;
using Evvovik.PortalClient.NavigationService.Views;
using Microsoft.Practices.Unity;
using SiCommonPortalInterface;
using static Evvovik.PortalClient.Domain.PortalClientResourceManager;

namespace Evvovik.PortalClient.InfrastructureService.StateMachine
{
    /// <summary>
    /// Base of a plug-in's workflow: the states, the transition table that the plug-in builds, the login and the
    /// helpers that its view models call back through.
    /// </summary>
    public abstract class StatesManager : IStateManager
    {
        protected readonly IPortalClientData portalClientData;
        protected readonly IPortalManagerHub portalManagerHub;
        protected ILoginViewModel loginViewModel;
        protected Panel guiContainerClient;
        protected Window modalWindow;
        protected bool started;
        protected bool userChangeRequired;
        protected bool openedRemotely;
        protected bool isPortalInBackground;
        protected IStreamingFileTransferData streamingFileTransferData;
        private UIElement workTicketReturnView;

        protected StatesManager(IRuntimeData runtimeData, IMessageHandler messageHandler, IPortalClientData portalClientData, IUnityContainer container,
                                IPortalManagerHub portalManagerHub)
        {
            RuntimeData = runtimeData;
            MessageHandler = messageHandler;
            Container = container;
            this.portalClientData = portalClientData;
            this.portalManagerHub = portalManagerHub;
        }

        public IRuntimeData RuntimeData { get; }
        public IMessageHandler MessageHandler { get; }
        public IUnityContainer Container { get; }
        public bool IsUserLoggedIn { get; set; }
        public State ActiveState { get; set; }
        public List<Transition> Transitions { get; } = new List<Transition>();

        public State InitializedState { get; } = new State("Initialized");
        public State StartState { get; } = new State("Start");
        public State LoginState { get; } = new State("Login");
        public State CreateOrderDataState { get; } = new State("CreateOrderData");
        public State EditOrderDataState { get; } = new State("EditOrderData");
        public State CheckOrderState { get; } = new State("CheckOrder");
        public State OrderListState { get; } = new State("OrderList");
        public State AddToCartState { get; } = new State("AddToCart");
        public State SubmitCartState { get; } = new State("SubmitCart");
        public State ViewWorkTicketState { get; } = new State("ViewWorkTicket");
        public State ExitState { get; } = new State("Exit");

        public abstract SiEPortalClientType ClientType { get; }
        public abstract string Product { get; }

        /// <summary>
        /// The host's panel that shows the portal's views.
        /// </summary>
        public Panel GuiContainerClient
        {
            get { return guiContainerClient; }
            set { guiContainerClient = value; }
        }

        public virtual bool Handles(SiEPortalClientType clientType)
        {
            return clientType == ClientType;
        }

        public abstract State BuildTransitionsTable();
        public abstract Task<bool> StartAsync(LoginData loginData, Order order, object additionalInformation);
        public abstract Task<RequestToDestroyResponse> RequestToDestroyAsync(bool closeForced, bool disconnectFromServer);
        public abstract Task HandleStateMachineActionRequestAsync(StateMachineActionRequest actionRequest, object arg = null);
        public abstract Task DoStepMenuItemFunctionAsync(SiEPortalStepMenuItemFunction itemFunction);
        public abstract Task Preview3DModelStatusChangedAsync(ModelStatus status);
        public abstract Task SetShowOrderFlagAsync(bool showOrderEnabled);
        public abstract void CaseStatusChanged(CaseStatus status);
        public abstract void OrderStatusChanged(OrderStatus status);
        public abstract Task<bool> OpenOrderAsync(Order order);
        public abstract Task<bool> AddNewOrderAsync(Order order);
        protected abstract bool checkLoggedInUserType(UserType userType);
        protected abstract Task getServerSettingsAsync();
        protected abstract Task goToFirstStateAfterLoginAsync();

        /// <summary>
        /// Passes a changed culture of the host to the server session; the hub keeps the new culture in the runtime data afterwards.
        /// </summary>
        public virtual async Task RefreshEnvironmentDataAsync(SiCPortalEnvironmentData environmentData, IRuntimeData runtimeData)
        {
            if (IsUserLoggedIn && environmentData.m_sCulture != runtimeData.EnvironmentData.Culture)
            {
                await setSessionCultureAsync(environmentData.m_sCulture);
            }
        }

        /// <summary>
        /// The view model of type T for the host's product (else the portal's own one), wired to this states manager.
        /// </summary>
        protected virtual IViewModelBase getViewModel<T>() where T : IViewModelBase
        {
            var items = typeof(T).IsInterface ? Container.Resolve<IEnumerable<T>>().ToList() : new List<T> { Container.Resolve<T>() };
            IViewModelBase viewModel = items.LastOrDefault(item => item.Product.ToLower() == RuntimeData.ControlData.ComProductInfo.Product.ToLower())
                                       ?? items.LastOrDefault(item => item.Product == "OriginalPortalClient");
            if (viewModel != null)
            {
                viewModel.ShowWaitingIndicatorRequested = showWaitingIndicator;
                viewModel.HideWaitingIndicatorRequested = hideWaitingIndicator;
                viewModel.StateMachineActionRequested = HandleStateMachineActionRequestAsync;
                viewModel.UpdateStepMenuItemActionRequested = updateStepMenuItem;
                viewModel.OpenFileRequested = openFile;
                viewModel.GetOrderAsyncRequested = getOrderAsync;
                viewModel.GetCurrentVisibilityRequested = getCurrentVisibility;
                viewModel.GetCurrentShowOrderEnabledFlagRequested = getCurrentShowOrderEnabledFlag;
            }
            return viewModel;
        }

        protected virtual ILoginViewModel initializeLoginViewModel()
        {
            loginViewModel = (ILoginViewModel)getViewModel<ILoginViewModel>();
            loginViewModel.Initialize(RuntimeData.ClientType, userChangeRequired);
            return loginViewModel;
        }

        /// <summary>
        /// Reads the server settings, then shows the login view.
        /// </summary>
        protected virtual async Task onStartAsync(object sender, StateEventArgs args)
        {
            await getServerSettingsAsync();
            var view = new LoginView { DataContext = initializeLoginViewModel() };
            guiContainerClient.Children.Clear();
            guiContainerClient.Children.Add(view);
        }

        /// <summary>
        /// Logs in through the login view model (and its extra credential check, if any); true if the user may use this portal.
        /// </summary>
        protected async Task<bool> doUserLogin(ILoginViewModel viewModel)
        {
            var result = await viewModel.Login();
            if (result.Status == UserLoginResultCode.Ok && viewModel.CheckUserCredentialsAsync != null)
            {
                result = await viewModel.CheckUserCredentialsAsync(result);
            }
            IsUserLoggedIn = result.Status == UserLoginResultCode.Ok && checkLoggedInUserType(result.User.UserType);
            if (!IsUserLoggedIn)
            {
                RuntimeData.SessionId = Guid.Empty;
            }
            return IsUserLoggedIn;
        }

        protected async Task setSessionCultureAsync(string culture)
        {
            await Container.Resolve<IAuthenticationData>().SetSessionCultureAsync(culture);
        }

        /// <summary>
        /// The portal's texts are local resources (PortalClientResourceManager); the server has no translation lists to load.
        /// </summary>
        protected Task loadTranslationListsAsync(IRuntimeData runtimeData)
        {
            return Task.FromResult<object>(null);
        }

        protected void createMessageCenter(Guid userId, Guid sessionId)
        {
            Container.Resolve<IMessageCenter>().Start(userId, sessionId);
        }

        protected virtual async Task closePortalClientAsync()
        {
            portalManagerHub.DeleteStepMenu();
            guiContainerClient.Children.Clear();
            await portalManagerHub.CallClosePortalAsync(true);
        }

        protected async Task logoutPortalAndClose()
        {
            IsUserLoggedIn = false;
            RuntimeData.SessionId = Guid.Empty;
            userChangeRequired = true;
            await closePortalClientAsync();
        }

        protected void cancelUploads(List<OrderUploadInfo> uploads)
        {
            var transfer = streamingFileTransferData ?? Container.Resolve<IStreamingFileTransferData>();
            uploads.ForEach(transfer.CancelUpload);
        }

        protected void showWaitingIndicator()
        {
            portalManagerHub.ShowWaitingIndicator(GetResourceString(SiEStringResource.Header_Default));
        }

        protected void hideWaitingIndicator()
        {
            portalManagerHub.HideWaitingIndicator();
        }

        protected void updateStepMenuItem(StepMenuItemFunction function, bool loginEnabled, bool loginVisible, bool registrationEnabled, bool registrationVisible,
                                          bool changeUserEnabled, bool changeUserVisible)
        {
            portalManagerHub.UpdateStepMenuItem((SiEPortalStepMenuItemFunction)function, loginEnabled, loginVisible, registrationEnabled, registrationVisible,
                                                changeUserEnabled, changeUserVisible, false);
        }

        protected void openFile(string fileName)
        {
            Process.Start(fileName);
        }

        protected async Task<Order> getOrderAsync(Guid orderId)
        {
            if (RuntimeData.CurrentOrder?.Uid == orderId)
            {
                return RuntimeData.CurrentOrder;
            }
            var orders = await Container.Resolve<IOrderData>().GetOrdersAsync(System.Enum.GetValues(typeof(OrderState)).Cast<OrderState>().ToList(), null);
            return orders.FirstOrDefault(order => order.Uid == orderId);
        }

        protected VisibilityMode getCurrentVisibility()
        {
            return isPortalInBackground ? VisibilityMode.Background : VisibilityMode.Foreground;
        }

        protected bool getCurrentShowOrderEnabledFlag()
        {
            return !isPortalInBackground;
        }

        /// <summary>
        /// Shows the order's work ticket (its read-only view) in place of the current view.
        /// </summary>
        protected async Task onViewWorkTicketAsync(object sender, StateEventArgs args)
        {
            workTicketReturnView = guiContainerClient.Children.Cast<UIElement>().FirstOrDefault();
            var viewModel = (ICheckOrderViewModel)getViewModel<ICheckOrderViewModel>();
            viewModel.SetOrder(args.Parameter as Order ?? await getOrderAsync(Guid.Empty));
            guiContainerClient.Children.Clear();
            guiContainerClient.Children.Add(new CheckOrderView { DataContext = viewModel });
        }

        protected void onOrderListFromWorkticket(object sender, StateEventArgs args)
        {
            guiContainerClient.Children.Clear();
            if (workTicketReturnView != null)
            {
                guiContainerClient.Children.Add(workTicketReturnView);
            }
        }

        public Task GoToStateStartAsync(LoginData loginData = null) => goToStateAsync(StartState, loginData);
        public Task GoToStateLoginAsync() => goToStateAsync(LoginState, null);
        public Task GoToStateExitAsync() => goToStateAsync(ExitState, null);
        public Task GoToStateCreateOrderDataAsync(Order order) => goToStateAsync(CreateOrderDataState, order);
        public Task GoToStateSubmitCartAsync(List<Order> orders) => goToStateAsync(SubmitCartState, orders);
        public Task GoToStateCheckOrderAsync(Order order) => goToStateAsync(CheckOrderState, order);
        public Task GoToStateViewWorkticketAsync(Order order) => goToStateAsync(ViewWorkTicketState, order);
        public Task GoToStateOrderlistAsync(List<Order> orders = null) => goToStateAsync(OrderListState, orders);
        public Task GoToStateEditOrderDataAsync(Order order) => goToStateAsync(EditOrderDataState, order);

        /// <summary>
        /// Takes the transition of the table from the active state to the given state, whatever its event; KeyNotFoundException if the table has none.
        /// </summary>
        private async Task goToStateAsync(State state, object parameter)
        {
            var transition = Transitions.FirstOrDefault(item => item.From == ActiveState && item.To == state);
            if (transition == null)
            {
                throw new KeyNotFoundException(string.Format("No transition from {0} to {1}", ActiveState, state));
            }
            MessageHandler.LogDebug(string.Format("Transition {0} -> {1} ({2})", transition.From, transition.To, transition.EventArgs.Name));
            ActiveState = transition.To;
            await transition.ExecuteAsync(this, new StateEventArgs(transition.EventArgs.Name) { Parameter = parameter });
        }
    }
}
