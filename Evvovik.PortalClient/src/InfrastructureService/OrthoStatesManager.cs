using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Results;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using Evvovik.PortalClient.Domain.StateMachine;
using Evvovik.PortalClient.InfrastructureService.StateMachine;
using Evvovik.PortalClient.NavigationService.ViewModels.Interfaces;
using Microsoft.Practices.Unity;
using SiCommonPortalInterface;

namespace Evvovik.PortalClient.InfrastructureService
{
    /// <summary>
    /// Workflow of the ortho partner clients: login, then the order data of the host's order; a complete order is
    /// written to the server and the host may show it.
    /// </summary>
    public abstract class OrthoStatesManager : StatesManager
    {
        protected List<SiEPortalClientType> clientTypes = new List<SiEPortalClientType>();
        protected IOrderDataViewModel orderDataViewModel;

        protected OrthoStatesManager(IRuntimeData runtimeData, IMessageHandler messageHandler, IPortalClientData portalClientData, IUnityContainer container,
                                     IPortalManagerHub portalManagerHub)
            : base(runtimeData, messageHandler, portalClientData, container, portalManagerHub)
        {
        }

        public override SiEPortalClientType ClientType => clientTypes.First();

        public override bool Handles(SiEPortalClientType clientType)
        {
            return clientTypes.Contains(clientType);
        }

        protected abstract Task onCreateOrderDataAsync(object sender, StateEventArgs args);
        protected abstract ContentControl getEnterOrderDataView();

        protected new virtual T getViewModel<T>() where T : IViewModelBase
        {
            return (T)base.getViewModel<T>();
        }

        public override State BuildTransitionsTable()
        {
            Transitions.Add(new AsyncTransition(InitializedState, new StateEventArgs(StateEvent.InitializedEvent), StartState, onStartAsync));
            Transitions.Add(new AsyncTransition(StartState, new StateEventArgs(StateEvent.UserLoginAccepted), LoginState, onLoginAsync));
            Transitions.Add(new AsyncTransition(LoginState, new StateEventArgs(StateEvent.AddNewOrder), CreateOrderDataState, onCreateOrderDataAsync));
            Transitions.Add(new AsyncTransition(StartState, new StateEventArgs(StateEvent.ExitState), ExitState, onExitAsync));
            Transitions.Add(new AsyncTransition(LoginState, new StateEventArgs(StateEvent.ExitState), ExitState, onExitAsync));
            Transitions.Add(new AsyncTransition(CreateOrderDataState, new StateEventArgs(StateEvent.ExitState), ExitState, onExitAsync));
            return InitializedState;
        }

        public override async Task<bool> StartAsync(LoginData loginData, Order order, object additionalInformation)
        {
            if (order != null && order.Uid == Guid.Empty)
            {
                order.State = OrderState.new_Order;
            }
            RuntimeData.CurrentOrder = order ?? RuntimeData.CurrentOrder;
            if (started)
            {
                return false;
            }
            ActiveState = BuildTransitionsTable();
            await GoToStateStartAsync(loginData);
            await HandleStateMachineActionRequestAsync(StateMachineActionRequest.ShowLoginOnly);
            started = true;
            return true;
        }

        protected virtual async Task onLoginAsync(object sender, StateEventArgs args)
        {
            loginViewModel.ShowWaitingIndicator();
            if (await doUserLogin(loginViewModel))
            {
                await HandleStateMachineActionRequestAsync(StateMachineActionRequest.LoginOk);
                await goToFirstStateAfterLoginAsync();
            }
            else
            {
                ActiveState = StartState;
            }
            loginViewModel.HideWaitingIndicator();
            loginViewModel.EnableControls(true);
        }

        protected override async Task goToFirstStateAfterLoginAsync()
        {
            var dentist = await Container.Resolve<ICustomerData>().GetDentistAsync();
            if (dentist.Status == GetDentistResultCode.Ok)
            {
                RuntimeData.Dentist = dentist.Dentist;
                RuntimeData.CurrentOrder.Dentist = dentist.Dentist;
            }
            var order = RuntimeData.CurrentOrder;
            if (order.Uid == Guid.Empty)
            {
                var created = await Container.Resolve<ICerecConnectOrderData>().CreateOrderAsync();
                if (created.Status == CreateOrderResultCode.Ok)
                {
                    order.Uid = created.OrderId;
                    order.OrderNumber = created.OrderNumber;
                    var upload = uploadDentalCaseFileAsync(order);
                }
            }
            await GoToStateCreateOrderDataAsync(order);
        }

        /// <summary>
        /// Registers and uploads the order's dental case file in the background; the order reports the progress.
        /// </summary>
        protected async Task uploadDentalCaseFileAsync(Order order)
        {
            if (string.IsNullOrWhiteSpace(order.DentalCaseFile.LocalFileName))
            {
                return;
            }
            try
            {
                if ((await Container.Resolve<IFileTransferData>().AddDentalCaseFileAsync(order)).Status == AddFileResultCode.Ok)
                {
                    RuntimeData.OrderUploadInfoDictionary[order.Uid] = order.OrderUploadInfo;
                    streamingFileTransferData = Container.Resolve<IStreamingFileTransferData>();
                    await streamingFileTransferData.UploadFileAsync(order.DentalCaseFile, order);
                }
            }
            catch (Exception exception)
            {
                MessageHandler.HandleException(exception, true, Domain.Model.Enum.MessageBoxEnums.PortalMessageBoxType.Error,
                                               PortalClientResourceManager.SiEStringResource.Error, PortalClientResourceManager.SiEStringResource.UploadFileAsyncError);
            }
        }

        protected virtual async Task onExitAsync(object sender, StateEventArgs args)
        {
            await closePortalClientAsync();
        }

        protected override bool checkLoggedInUserType(UserType userType)
        {
            return userType == UserType.DENTIST;
        }

        protected override async Task getServerSettingsAsync()
        {
            var result = await portalClientData.GetKeyListAsync();
            if (result.Status == GetUrlResultCode.Ok)
            {
                mapServerSettingsToRuntimeData(result);
            }
        }

        protected virtual void mapServerSettingsToRuntimeData(GetUrlResult result)
        {
            foreach (var keyValue in result.KeyList)
            {
                int number;
                switch (keyValue.Key)
                {
                    case "EditYourFavoriteLabsAddress":
                        RuntimeData.ServerUrlEditFavoriteLabs = keyValue.Value;
                        break;
                    case "ForgotPassword":
                        RuntimeData.ServerUrlForgotPassword = keyValue.Value;
                        break;
                    case "GetAccountAddress":
                        RuntimeData.ServerUrlCreateDentistAccount = keyValue.Value;
                        break;
                    case "GetLabAccountAddress":
                        RuntimeData.ServerUrlCreateLabAccount = keyValue.Value;
                        break;
                    case "DnsEndpointIdentity":
                        RuntimeData.DnsEndpointIdentity = keyValue.Value;
                        break;
                    case "MaxChunkSize":
                        if (int.TryParse(keyValue.Value, out number)) RuntimeData.MaxChunkSize = number;
                        break;
                }
            }
        }

        /// <summary>
        /// A complete new order (PortalOrderEditSubmitted) is written to the server and the host may show it; an
        /// incomplete one (PortalOrderEditCancel) may not be shown.
        /// </summary>
        public override async Task HandleStateMachineActionRequestAsync(StateMachineActionRequest actionRequest, object arg = null)
        {
            switch (actionRequest)
            {
                case StateMachineActionRequest.Login:
                    await GoToStateLoginAsync();
                    break;
                case StateMachineActionRequest.CancelLogin:
                case StateMachineActionRequest.CancelAction:
                case StateMachineActionRequest.Exit:
                    await GoToStateExitAsync();
                    break;
                case StateMachineActionRequest.Logout:
                    await logoutPortalAndClose();
                    break;
                case StateMachineActionRequest.PortalOrderEditSubmitted:
                    var result = await Container.Resolve<ICerecConnectOrderData>().UpdateOrderAsync(RuntimeData.CurrentOrder);
                    await portalManagerHub.CallEnableShowOrderAsync(result.Status == UpdateOrderResultCode.Ok);
                    break;
                case StateMachineActionRequest.PortalOrderEditCancel:
                    await portalManagerHub.CallEnableShowOrderAsync(false);
                    break;
                default:
                    MessageHandler.LogWarn(string.Format("{0} not handled in {1}", actionRequest, GetType().Name));
                    break;
            }
        }

        public override async Task DoStepMenuItemFunctionAsync(SiEPortalStepMenuItemFunction itemFunction)
        {
            switch (itemFunction)
            {
                case SiEPortalStepMenuItemFunction.Back:
                    await closePortalClientAsync();
                    break;
                case SiEPortalStepMenuItemFunction.UserManagement:
                    await logoutPortalAndClose();
                    break;
                default:
                    MessageHandler.LogWarn(string.Format("{0} not in range", itemFunction));
                    break;
            }
        }

        public override Task<RequestToDestroyResponse> RequestToDestroyAsync(bool closeForced, bool disconnectFromServer)
        {
            var uploading = RuntimeData.OrderUploadInfoDictionary.Values.Where(info => info.UploadState == FileState.Uploading).ToList();
            if (closeForced)
            {
                cancelUploads(uploading);
            }
            return Task.FromResult(uploading.Count == 0 || closeForced ? RequestToDestroyResponse.Destroy : RequestToDestroyResponse.UploadsInProgress);
        }

        public override Task Preview3DModelStatusChangedAsync(ModelStatus status) => Task.FromResult<object>(null);
        public override Task SetShowOrderFlagAsync(bool showOrderEnabled) => Task.FromResult<object>(null);
        public override void CaseStatusChanged(CaseStatus status) { }
        public override void OrderStatusChanged(OrderStatus status) { }
        public override Task<bool> OpenOrderAsync(Order order) => Task.FromResult(false);
        public override Task<bool> AddNewOrderAsync(Order order) => Task.FromResult(false);
    }
}
