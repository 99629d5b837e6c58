/*
 * Runs an order-creation workflow as a state machine. It builds a transition table, logs the user
 * in, resolves the dentist, creates a server-side order with its restorations, shows the
 * order-data view, and submits the order through the cart before showing the order list. The
 * dental case file uploads in the background. StartAsync and createOrderAsync both may start that
 * upload, so they share uploadLockObject, and RuntimeData.OrderUploadInfoDictionary stops an order
 * from being uploaded twice. Step-menu clicks and view-model requests come in through
 * DoStepMenuItemFunctionAsync and HandleStateMachineActionRequestAsync. Several methods share
 * RuntimeData.CurrentOrder, createdOrder, exitRequested and the lazily built views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.GoogleAnalytics;
using Evvovik.PortalClient.Domain.Helper;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Results;
using static Evvovik.PortalClient.Domain.PortalClientResourceManager;
using Evvovik.PortalClient.Domain.RuntimeData;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using Evvovik.PortalClient.Domain.StateMachine;
using Evvovik.PortalClient.Domain.StateMachine.Interface;
using Evvovik.PortalClient.InfrastructureService.StateMachine;
using Evvovik.PortalClient.NavigationService.ViewModels.Interfaces;
using Evvovik.PortalClient.NavigationService.Views;
using Evvovik.PortalClient.FenteVex.Views;
using File = Evvovik.PortalClient.Domain.Model.File;
using SiCPortalEnvironmentData = SiCommonPortalInterface.SiCPortalEnvironmentData;
using SiCommonPortalInterface;
using SiEPortalClientType = SiCommonPortalInterface.SiEPortalClientType;
using SiEPortalStepMenuItemFunction = SiCommonPortalInterface.SiEPortalStepMenuItemFunction;
using PortalMessageBoxType = Evvovik.PortalClient.Domain.Model.Enum.MessageBoxEnums.PortalMessageBoxType;
using Order = Evvovik.PortalClient.Domain.Model.Order;
using Task = System.Threading.Tasks.Task;

namespace Evvovik.PortalClient.FenteVex.StatesManagers
{
    /// <summary>
    /// StatesManager of the CerecOrdering Module.
    /// </summary>
    [Export(typeof(IStateManager))]
    public class CerecOrderStatesManager : StatesManager
    {
        /// <summary>
        /// The maximum size of the dental case file in bytes.
        /// </summary>
        private const uint maxDentalCaseFileSize = 2147483648;
        /// <summary>
        /// Order-list view, created on the first visit by onOrderListAsync or
        /// onAddToCartAndSubmitAsync and reused after that; while it is null, those handlers build
        /// the view and its view model together.
        /// </summary>
        private ContentControl cerecConnectOrderListView;
        /// <summary>
        /// View model bound to cerecConnectOrderListView and assigned at the same time;
        /// RefreshEnvironmentDataAsync checks it for null so a culture change before the list
        /// exists does nothing.
        /// </summary>
        private ICerecConnectOrderListViewModel orderListViewModel;
        /// <summary>
        /// Set to true by onExitAsync and by a confirmed OrderdataCancel; StartAsync checks it so
        /// that a dental case file arriving after exit starts no upload. Nothing in this class sets
        /// it back to false.
        /// </summary>
        private bool exitRequested;
        //true when ExitState active

        /// <summary>
        /// the in getExitDataAsync created order
        /// </summary>
        protected Order createdOrder;
        /// <summary>
        ///     The cerecConnectOrderDataViewModel of this StatesManager.
        /// </summary>
        protected ICerecConnectOrderDataViewModel cerecConnectOrderDataViewModel;

        /// <summary>
        ///     The cerecConnectOrderDataViewModel of this StatesManager for the extended Invisalign LoginData.
        /// </summary>
        protected ICerecConnectOrderDataViewModel cerecConnectOrderDataInvisalignViewModel;

        /// <summary>
        /// The Client Type of the corresponding Object.
        /// </summary>
        public override SiEPortalClientType ClientType
        {
            get
            {
                // Fixed value; login through this manager also accepts only dentists, as
                // checkLoggedInUserType shows.
                return SiEPortalClientType.ORTHO;
            }
        }

        /// <summary>
        /// The Communication Product of the corresponding Object.
        /// </summary>
        public override string Product
        {
            get
            {
                // Fixed product string for this manager; getViewModel matches view models by
                // comparing their Product with the communication product in
                // RuntimeData.ControlData, which is a different value.
                return "CEREC Ortho@FenteVex";
            }
        }

        /// <summary>
        /// Guards the check-then-upload sequence in createOrderAsync and StartAsync. Each reads
        /// DentalCaseFile.LocalFileName and may call uploadDentalCaseFile, so the order's server
        /// Uid and the file path are examined together and one path does not miss the other's
        /// update.
        /// </summary>
        private readonly object uploadLockObject = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="T:CerecOrderStatesManager" /> class
        /// </summary>
        /// <param name="runtimeData">The runtimeData.</param>
        /// <param name="messageHandler">The Message Handler.</param>
        /// <param name="portalClientData">The portalClientData.</param>
        /// <param name="container">The IUnityContainer of the system.</param>
        /// <param name="portalManagerHub">The portalManagerHub.</param>
        [ImportingConstructor]
        public CerecOrderStatesManager([Import(typeof(IRuntimeData))] IRuntimeData runtimeData,
                                        [Import(typeof(IMessageHandler))] IMessageHandler messageHandler,
                                        [Import(typeof(IPortalClientData))] IPortalClientData portalClientData,
                                        [Import(typeof(IUnityContainer))] IUnityContainer container,
                                        [Import(typeof(IPortalManagerHub))] IPortalManagerHub portalManagerHub)
            : base(runtimeData, messageHandler, portalClientData, container, portalManagerHub)
        {
        }

        #region [Private]

        /// <summary>
        /// This method creates and associates the restoration elements from the restorations with the order
        /// </summary>
        /// <param name="order">The order instance.</param>        
        private async Task createRestorationsAsync(Order order)
        {
            // Resolved per call from the Unity container; the same instance serves every
            // restoration in the loop below.
            ICerecConnectOrderData cerecConnectOrderData = Container.Resolve<ICerecConnectOrderData>();

            // Each restoration is sent on its own call, and one failing call does not stop the
            // rest: its exception is handled and the loop continues with the next restoration.
            foreach (var restoration in order.Restorations)
            {
                // Pre-initialised so the status check below still has an object when
                // AddRestorationAsync throws.
                var addRestorationResult = new AddRestorationResult();
                try
                {
                    // Sends the order Uid, so createOrderAsync must have set order.Uid from the
                    // create-order response first. Material, material class and both shades are
                    // read through nested properties of each restoration.
                    addRestorationResult = await cerecConnectOrderData.AddRestorationAsync(order.Uid, restoration.RestorationElements.ToArray(), restoration.Type, restoration.Material.Name, restoration.MaterialClass.Name, restoration.Material.Company, 
                                                                     restoration.FinalShade.Guide, restoration.FinalShade.Color, restoration.StumpShade.Guide, restoration.StumpShade.Color);


                }
                catch (Exception ex)
                {
                    MessageHandler.HandleException(ex, true, PortalMessageBoxType.OK_ERROR, SiEStringResource.Error, SiEStringResource.CreateRestorationsAsyncError, SiEStringResource.Cancel);
                }
                // The server-assigned restoration id is copied back only on an Ok status.
                // Otherwise, including after a handled exception, restoration.Uid keeps its
                // previous value.
                if (addRestorationResult.Status == AddRestorationResultCode.Ok)
                {
                    restoration.Uid = addRestorationResult.RestorationId;
                }
            }
        }

        /// <summary>
        /// Starts the script Message Center.
        /// </summary>
        /// <param name="userId">The users Database ID.</param>
        /// <param name="sessionId">The current session ID.</param>
        private void startMessageCenter(Guid userId, Guid sessionId)
        {
            // Passes the logged-in user's id and the session id to the message center;
            // onLoginAsync calls this after a successful login whether or not the dentist lookup
            // succeeds.
            this.createMessageCenter(userId, sessionId);
        }

        /// <summary>
        /// Displays the upload progress info in dock icon if a case is currently being uploaded
        /// </summary>
        /// <param name="order">The Cerec order</param>
        private void showUploadProgressInDockIcon(Order order)
        {
            // At 100 percent or more the dock shows a finished message followed by the order
            // number, and the progress flag is turned off. Below that, the current percentage is
            // passed along with the flag turned on.
            if (order.OrderUploadInfo.UploadProgress >= 100)
            {
                // For example, an order whose number is 12345 produces the finished resource text,
                // a space, then 12345.
                var statusMessage = string.Format("{0} {1}", PortalClientResourceManager.GetResourceString(SiEStringResource.MacOSxDockUploadFinished), order.OrderNumber);
                this.portalManagerHub.CallUpdateDockIcon(false, null, statusMessage);
            }
            else
            {                
                // Stays empty when no remaining-time text is known, so the dock then shows the
                // bare progress value without a message.
                var statusMessage = string.Empty;
                if (!string.IsNullOrWhiteSpace(order.OrderUploadInfo.RemainingTime))
                {
                    // The remaining-time string is inserted into the resource's format
                    // placeholder; it is used exactly as it is stored in OrderUploadInfo.
                    statusMessage = string.Format(PortalClientResourceManager.GetResourceString(SiEStringResource.MacOSxDockUploadProgressWithRemainingTime), order.OrderUploadInfo.RemainingTime);
                }
                this.portalManagerHub.CallUpdateDockIcon(true, order.OrderUploadInfo.UploadProgress, statusMessage);
            }
        }

        /// <summary>
        /// Current order on property changed.
        /// </summary>
        /// <param name="sender">The object which raised the event, e.g. the dataset.</param>
        /// <param name="e">The event parameters.</param>
        private void currentOrder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Handler subscribed to the order passed into StartAsync. Only OrderUploadInfo changes
            // are mirrored, and only while the order-data view is the active state. It reads
            // RuntimeData.CurrentOrder, which StartAsync set to that same subscribed order.
            if (e.PropertyName.Equals("OrderUploadInfo") && this.ActiveState.Equals(this.CreateOrderDataState))
            {
                showUploadProgressInDockIcon(RuntimeData.CurrentOrder);
            }
        }        

        #endregion //[Private]

        #region [Protected]

        /// <summary>
        /// Puts the order to the Cart and submits it
        /// </summary>
        /// <param name="order">The order</param>
        /// <returns>true if it succeeds, false otherwise</returns>
        protected virtual async Task<bool> addOrderAndSubmitCart(Order order)
        {
            // Stays false unless both the add-to-cart and the cart-submit calls report Ok; a
            // thrown exception in either step is handled and leads to false.
            var result = false;
            // The Unity container hands out the order-data service here, the same way the other
            // methods in this class obtain it.
            ICerecConnectOrderData cerecConnectOrderData = Container.Resolve<ICerecConnectOrderData>();

            var atcResult = new AddOrderToCartResult();

            try
            {
                // An exception here is shown to the user and leaves atcResult as the empty object
                // created above, so the submit block below is skipped unless its status reads Ok.
                atcResult = await cerecConnectOrderData.AddOrderToCartAsync(order);

            }
            catch (Exception ex)
            {
                MessageHandler.HandleException(ex, true, PortalMessageBoxType.OK_ERROR, SiEStringResource.Error, SiEStringResource.AddOrderToCartError, SiEStringResource.Cancel);
            }

            if (atcResult.Status == AddOrderToCartResultCode.Ok)
            {
                // Once in the cart, the order is marked InCreation and the host's show-order
                // control is enabled, before the cart submit runs.
                order.State = OrderState.InCreation;
                await this.portalManagerHub.CallEnableShowOrderAsync(true);
                var scResult = new SubmitCartResult();
                try
                {
                    // Submits only this order's Uid, using the stored username and password hash
                    // from RuntimeData, not every order in the cart.
                    scResult = await cerecConnectOrderData.SubmitSelectedOrdersFromCartAsync(RuntimeData.User.Username, RuntimeData.UserPasswordHash, new[] { order.Uid });

                }
                catch (Exception ex)
                {
                    MessageHandler.HandleException(ex, true, PortalMessageBoxType.OK_ERROR, SiEStringResource.Error, SiEStringResource.AddOrderToCartError, SiEStringResource.Cancel);
                }
                // Both statuses are checked, so only a full add-and-submit success yields true.
                result = scResult.Status == SubmitCartResultCode.Ok && atcResult.Status == AddOrderToCartResultCode.Ok;
            }

            return result;
        }

        /// <summary>
        /// Creates the order.
        /// </summary>
        protected virtual async Task createOrderAsync(Order order)
        {
            // An order that already has a server Uid is left as it is. This lets a repeated login
            // or a second entry into the workflow run the method again without creating a
            // duplicate server order.
            if (order.Uid.Equals(Guid.Empty))
            {
                ICerecConnectOrderData cerecConnectOrderData = Container.Resolve<ICerecConnectOrderData>();
                CreateOrderResult createOrderResult = new CreateOrderResult();
                try
                {
                    // The server returns the new order's id and number; no order data is sent in
                    // this call.
                    createOrderResult = await cerecConnectOrderData.CreateOrderAsync();
                }
                catch (Exception ex)
                {
                    MessageHandler.HandleException(ex, true, PortalMessageBoxType.OK_ERROR, SiEStringResource.Error, SiEStringResource.CreateOrderAsyncError, SiEStringResource.Cancel);
                }

                if (createOrderResult.Status == CreateOrderResultCode.Ok)
                {
                    MessageHandler.LogDebug(string.Format("CreateOrderAsync() - received order uid and order number, uid: {0}, number: {1}", createOrderResult.OrderId, createOrderResult.OrderNumber));

                    // Uid and OrderNumber are set before the restorations are created, because
                    // createRestorationsAsync sends order.Uid with each restoration.
                    order.Uid = createOrderResult.OrderId;
                    order.OrderNumber = createOrderResult.OrderNumber;

                    try
                    {
                        // createRestorationsAsync handles each service call's exception itself.
                        // This outer handler catches anything else the loop throws, so a
                        // restoration problem does not block the dental case upload below.
                        await createRestorationsAsync(order);
                    }
                    catch (Exception ex)
                    {
                        MessageHandler.HandleException(ex, true, PortalMessageBoxType.OK_ERROR, SiEStringResource.Error, SiEStringResource.CreateRestorationsAsyncError, SiEStringResource.Cancel);
                    }

                    // Check if we got order upload into this class
                    lock (this.uploadLockObject)
                    {
                        // A non-blank LocalFileName means a file path is already on the order;
                        // without one nothing is uploaded here and StartAsync will upload it when
                        // it arrives.
                        if (!string.IsNullOrWhiteSpace(order.DentalCaseFile.LocalFileName))
                        {
                            MessageHandler.LogDebug(String.Format("createOrderAsync - uploading dental case file for order {0}", RuntimeData.CurrentOrder.Uid));
                            // Callers pass RuntimeData.CurrentOrder as order, so uploading
                            // RuntimeData.CurrentOrder here acts on the same order whose Uid was
                            // just set.
                            this.uploadDentalCaseFile(RuntimeData.CurrentOrder);
                        }
                    }
                }
                else
                {
                    MessageHandler.LogWarn(string.Format("CreateOrderFailed, status: {0}", createOrderResult.Status));
                    // Both callers catch this exception, show the create-order error and then
                    // still move on to the order-data state.
                    throw new Exception(String.Format("Create order failed, status: {0}", createOrderResult.Status));
                }
            }
        }

        /// <summary>
        /// Checks if the uiser has valid UserType.
        /// </summary>
        /// <param name="userType">The Usertype which shall get checked.</param>
        /// <returns>A value indicating if the UserType is valide.</returns>
        protected override bool checkLoggedInUserType(UserType userType)
        {
            // Any user type other than DENTIST is rejected for this manager.
            return userType == UserType.DENTIST;
        }

        /// <summary>
        /// Close the PortalClient after getting user confirmation.
        /// </summary>
        protected override async Task closePortalClientAsync()
        {
            // Closes without asking only when the order received at start has finished uploading.
            // If createdOrder is null the whole ?. expression is null, the comparison is false,
            // and the user is asked for confirmation.
            if (this.createdOrder?.OrderUploadInfo.UploadState == FileState.Uploaded)
            {
                await base.closePortalClientAsync();
            }
            else
            {
                var messageBoxText = PortalClientResourceManager.GetResourceString(SiEStringResource.MessageBoxCloseMessageText);
                // Answering no leaves the portal client open, and nothing else changes.
                if (MessageHandler.ShowYesNoMessageBox(PortalClientResourceManager.GetResourceString(SiEStringResource.Error), messageBoxText))
                {
                    await base.closePortalClientAsync();
                }
            }
        }


        /// <summary>
        /// Retrieve server side settings from the database asynchronously.
        /// </summary>
        protected override async Task getServerSettingsAsync()
        {
            // Starts as an empty result so a failed GetKeyListAsync call, which is handled below,
            // skips the whole key loop.
            GetUrlResult result = new GetUrlResult();

            try
            {
                // Fetches server-side settings as key/value pairs, then copies the values it knows
                // into RuntimeData.
                result = await this.portalClientData.GetKeyListAsync();

            }
            catch (Exception ex)
            {
                MessageHandler.HandleException(ex, true, PortalMessageBoxType.OK_ERROR, SiEStringResource.Error, SiEStringResource.SystemSettingServiceError, SiEStringResource.Cancel);
            }
            if (result.Status == GetUrlResultCode.Ok)
            {
                // Keys not named in the switch are ignored. Numeric keys that fail to parse also
                // leave their RuntimeData value as it was, and so do text keys guarded by a blank
                // check. A later duplicate key overwrites an earlier one.
                foreach (var keyValue in result.KeyList)
                {
                    var key = keyValue.Key;
                    switch (key)
                    {
                        case "InfiniDentCredentialsAddress":
                            RuntimeData.ServerUrlInfiniDentCredentials = keyValue.Value;
                            break;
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
                        case "ImagePreviewFilter":
                            RuntimeData.ImagePreviewFilter = keyValue.Value;
                            break;
                        case "AdditionalFilesMaxFileSize":
                            int additionalFilesMaxFileSize;
                            // int.TryParse rejects non-numeric text and values above 2147483647;
                            // for example "abc" or "3000000000" leaves AdditionalFilesMaxFileSize
                            // as it was.
                            if (!int.TryParse(keyValue.Value, out additionalFilesMaxFileSize)) break;
                            RuntimeData.AdditionalFilesMaxFileSize = additionalFilesMaxFileSize;
                            break;
                        case "MinChunkSize":
                            int minChunkSize;
                            if (!int.TryParse(keyValue.Value, out minChunkSize)) break;
                            RuntimeData.MinChunkSize = minChunkSize;
                            break;
                        case "MaxChunkSize":
                            int maxChunkSize;
                            if (!int.TryParse(keyValue.Value, out maxChunkSize)) break;
                            RuntimeData.MaxChunkSize = maxChunkSize;
                            break;
                        case "MaxAdditionalFiles":
                            int maxAdditionalFiles;
                            if (!int.TryParse(keyValue.Value, out maxAdditionalFiles)) break;
                            RuntimeData.MaxAdditionalFiles = maxAdditionalFiles;
                            break;
                        case "MaxDentalCaseFileSize":
                            uint maxDcf;
                            // Parsed as uint, so values up to 4294967295 are accepted; negative
                            // text fails to parse and leaves the setting unchanged.
                            if (!uint.TryParse(keyValue.Value, out maxDcf)) break;
                            RuntimeData.MaxDentalCaseFileSize = maxDcf;
                            break;
                        case "AllowedAdditionalFileExtensions":
                            RuntimeData.AllowedAdditionalFileExtensions = keyValue.Value;
                            break;
                        case "AdditionalFilesExpirationDuration":
                            int additionalFilesExpirationDuration;
                            if (!int.TryParse(keyValue.Value, out additionalFilesExpirationDuration)) break;
                            RuntimeData.AdditionalFilesExpirationDuration = additionalFilesExpirationDuration;
                            break;
                        // The key name is singular while the RuntimeData property is
                        // OrdersPerRequest; the key must match this case label exactly.
                        case "OrderPerRequest":
                            int orderPerRequest;
                            if (!int.TryParse(keyValue.Value, out orderPerRequest)) break;
                            RuntimeData.OrdersPerRequest = orderPerRequest;
                            break;
                        case "ChatMaxFileSize":
                            int chatMaxFileSize;
                            if (!int.TryParse(keyValue.Value, out chatMaxFileSize)) break;
                            RuntimeData.ChatMaxFileSize = chatMaxFileSize;
                            break;
                        case "ChatFileFilter":
                            RuntimeData.ChatAdditionalFileExtensions = keyValue.Value;
                            break;
                        case "ImageFileExtensions":
                            // For these extension lists, a blank or whitespace value keeps the
                            // previous list and does not clear it.
                            if (string.IsNullOrWhiteSpace(keyValue.Value)) break;
                            RuntimeData.ImageFileExtensions = keyValue.Value;
                            break;
                        case "VideoFileExtensions":
                            if (string.IsNullOrWhiteSpace(keyValue.Value)) break;
                            RuntimeData.VideoFileExtensions = keyValue.Value;
                            break;
                        case "DownloadFileExtensions":
                            if (string.IsNullOrWhiteSpace(keyValue.Value)) break;
                            RuntimeData.DownloadFileExtensions = keyValue.Value;
                            break;
                        case "FileTransferSendTimeout":
                            int fileTransferSendTimeout;
                            if (!int.TryParse(keyValue.Value, out fileTransferSendTimeout)) break;
                            RuntimeData.FileTransferSendTimeout = fileTransferSendTimeout;
                            break;
                        case "FileTransferReceiveTimeout":
                            int fileTransferReceiveTimeout;
                            if (!int.TryParse(keyValue.Value, out fileTransferReceiveTimeout)) break;
                            RuntimeData.FileTransferReceiveTimeout = fileTransferReceiveTimeout;
                            break;
                        case "ReceiveTimeout":
                            int receiveTimeout;
                            if (!int.TryParse(keyValue.Value, out receiveTimeout)) break;
                            RuntimeData.ReceiveTimeout = receiveTimeout;
                            break;
                        case "SendTimeout":
                            int sendTimeout;
                            if (!int.TryParse(keyValue.Value, out sendTimeout)) break;
                            RuntimeData.SendTimeout = sendTimeout;
                            break;
                        case "OpenTimeout":
                            int openTimeout;
                            if (!int.TryParse(keyValue.Value, out openTimeout)) break;
                            RuntimeData.OpenTimeout = openTimeout;
                            break;
                        case "CloseTimeout":
                            int closeTimeout;
                            if (!int.TryParse(keyValue.Value, out closeTimeout)) break;
                            RuntimeData.CloseTimeout = closeTimeout;
                            break;
                        case "AnalyticsId":
                            if (string.IsNullOrWhiteSpace(keyValue.Value)) break;
                            RuntimeData.AnalyticsId = keyValue.Value;
                            break;
                        case "AnalyticsWebsiteUrl":
                            if (string.IsNullOrWhiteSpace(keyValue.Value)) break;
                            RuntimeData.AnalyticsWebsiteUrl = keyValue.Value;
                            break;
                        case "FenteVex.CheckCredentials":
                            bool checkCredentialsValue;
                            // Defaults to true on unparseable text. "false" gives false, "True"
                            // gives true, and "maybe" gives true because the TryParse failure
                            // short-circuits the expression. Boolean.TryParse ignores case.
                            RuntimeData.CheckExternalPartnerCredentialsOnLogin = !Boolean.TryParse(keyValue.Value, out checkCredentialsValue) || checkCredentialsValue;
                            break;
                        case "FenteVex.Name":
                            // A blank value falls back to the literal name, so CurrentPartnerName
                            // is never blank after this key arrives.
                            RuntimeData.CurrentPartnerName = !string.IsNullOrWhiteSpace(keyValue.Value) ? keyValue.Value : "FenteVex";
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// returns the ViewModel from the View or null.
        /// </summary>
        /// <typeparam name="T">The viewmodel base.</typeparam>       
        /// <returns>The ViewModel.</returns>
        protected override IViewModelBase getViewModel<T>()
        {
            // Stays null if neither the product match nor the fallback finds a candidate; callers
            // in this class cast the result and use it right away.
            IViewModelBase viewmodel = null;
            // Takes every implementation of T that the container returns and chooses among them by
            // their Product string.
            var items = Container.Resolve<IEnumerable<T>>();
            foreach (var item in items)
            {
                // Case-insensitive comparison with the communication product; if several
                // candidates match, the loop keeps going and the last match wins.
                if (item.Product.ToLower() == RuntimeData.ControlData.ComProductInfo.Product.ToLower())
                {
                    viewmodel = item;
                }
            }

            if (viewmodel == null)
            {
                foreach (var item in items)
                {
                    // The fallback compares exactly, case included, and again the last match wins.
                    if (item.Product == "OriginalPortalClient") viewmodel = item;
                }
            }

            if (viewmodel != null)
            {
                // Wires the chosen view model back to this manager through callbacks, so its
                // waiting-indicator, navigation, file-opening, order-fetch and step-menu requests
                // all end up in this class and its base.
                viewmodel.ShowWaitingIndicatorRequested = showWaitingIndicator;
                viewmodel.HideWaitingIndicatorRequested = hideWaitingIndicator;
                viewmodel.StateMachineActionRequested = HandleStateMachineActionRequestAsync;
                viewmodel.UpdateStepMenuItemActionRequested = updateStepMenuItem;
                viewmodel.OpenFileRequested = openFile;
                viewmodel.GetOrderAsyncRequested = getOrderAsync;
                viewmodel.GetCurrentVisibilityRequested = getCurrentVisibility;
                viewmodel.GetCurrentShowOrderEnabledFlagRequested = getCurrentShowOrderEnabledFlag;
            }

            return viewmodel;
        }

        /// <summary>
        /// Goes to first state with access rights of the logged in user asynchronously and without a login message
        /// </summary>
        protected override async Task goToFirstStateAfterLoginAsync()
        {
            // Does the same post-login steps as onLoginAsync, but each call is wrapped and
            // reported on its own, and no message center or analytics session is started. If the
            // dentist lookup fails, no state change happens at all.
            var customerData = Container.Resolve<ICustomerData>();
            var result = new GetDentistResult();
            try
            {
                result = await customerData.GetDentistAsync();
            }
            catch (Exception ex)
            {
                MessageHandler.HandleException(ex, true, PortalMessageBoxType.OK_ERROR, SiEStringResource.Error, SiEStringResource.GetDentistError, SiEStringResource.Cancel);
            }

            if (result.Status == GetDentistResultCode.Ok)
            {
                RuntimeData.Dentist = result.Dentist;
                // The current order may not exist yet; when it does, it is linked to the dentist
                // just loaded.
                if (RuntimeData.CurrentOrder != null)
                {
                    // link the current order with the Infinident customer
                    RuntimeData.CurrentOrder.Dentist = result.Dentist;
                }

                try
                {
                    await this.setSessionCultureAsync(RuntimeData.EnvironmentData.Culture);
                }
                catch (Exception ex)
                {
                    MessageHandler.HandleException(ex, true, PortalMessageBoxType.OK_ERROR, SiEStringResource.Error, SiEStringResource.SetSessionCultureAsyncError, SiEStringResource.Cancel);
                }

                try
                {
                    await this.loadTranslationListsAsync(this.RuntimeData);
                }
                catch (Exception ex)
                {
                    MessageHandler.HandleException(ex, true, PortalMessageBoxType.OK_ERROR, SiEStringResource.Error, SiEStringResource.RetreiveServerTranslationFailed, SiEStringResource.Cancel);
                }

                // Create order here, the order is saved in the runtimedata
                try
                {
                    // A failed creation is reported but does not stop the transition below, so the
                    // order-data view opens even when the order has no server Uid.
                    await createOrderAsync(RuntimeData.CurrentOrder);
                }
                catch (Exception ex)
                {
                    MessageHandler.HandleException(ex, true, PortalMessageBoxType.OK_ERROR, SiEStringResource.Error, SiEStringResource.CreateOrderAsyncError, SiEStringResource.Cancel);
                }

                await GoToStateCreateOrderDataAsync(RuntimeData.CurrentOrder);
            }
        }

        /// <summary>
        /// Logs the user in asynchronously.
        /// </summary>
        protected virtual async Task onLoginAsync(object sender, StateEventArgs eventArgs)
        {
            // The waiting indicator is hidden and the controls re-enabled at the end of the method
            // on the success path and both failure paths, unless an exception escapes before that.
            this.loginViewModel.ShowWaitingIndicator();

            // Credential handling is left to the base class; a false result sends the machine
            // straight back to StartState.
            bool loginIsSuccess = await this.doUserLogin(this.loginViewModel);

            if (loginIsSuccess)
            {
                var customerData = Container.Resolve<ICustomerData>();
                var result = new GetDentistResult();

                try
                {
                    result = await customerData.GetDentistAsync();
                }
                catch (Exception ex)
                {
                    MessageHandler.HandleException(ex, true, PortalMessageBoxType.OK_ERROR, SiEStringResource.Error, SiEStringResource.GetDentistError, SiEStringResource.Cancel);
                }

                // Runs once login has succeeded, even if the dentist lookup below turns out not to
                // be Ok.
                this.startMessageCenter(this.RuntimeData.User.Uid, this.RuntimeData.SessionId);

                if (result.Status == GetDentistResultCode.Ok)
                {
                    this.RuntimeData.Dentist = result.Dentist;
                    if (this.RuntimeData.CurrentOrder != null)
                    {
                        this.RuntimeData.CurrentOrder.Dentist = result.Dentist;
                    }

                    // An analytics session starts only when analytics is enabled, using the id and
                    // website values that getServerSettingsAsync may have loaded.
                    if (RuntimeData.AnalyticsEnabled)
                    {
                        portalManagerHub.CallLogDebug("Starting Analytics session");
                        AnalyticsHelper.StartSession(RuntimeData.AnalyticsId, RuntimeData.AnalyticsWebsiteUrl, portalManagerHub, RuntimeData);
                    }

                    // Unlike in goToFirstStateAfterLoginAsync, these two calls are not wrapped
                    // here, so an exception from either leaves this method before the order is
                    // created and before the waiting indicator is hidden.
                    await this.setSessionCultureAsync(this.RuntimeData.EnvironmentData.Culture);

                    await this.loadTranslationListsAsync(this.RuntimeData);

                    // Create order here, the order is saved in the runtimedata
                    try
                    {
                        await createOrderAsync(RuntimeData.CurrentOrder);
                    }
                    catch (Exception ex)
                    {
                        MessageHandler.HandleException(ex, true, PortalMessageBoxType.OK_ERROR, SiEStringResource.Error, SiEStringResource.CreateOrderAsyncError, SiEStringResource.Cancel);
                    }

                    await this.GoToStateCreateOrderDataAsync(RuntimeData.CurrentOrder);

                }
                else
                {
                    // A direct assignment: the state is reset to StartState without running any
                    // transition handler, so the login view stays in place for a new attempt.
                    this.ActiveState = this.StartState;
                }
            }
            else
            {
                this.ActiveState = this.StartState;
            }

            this.loginViewModel.HideWaitingIndicator();
            this.loginViewModel.EnableControls(true);
        }

        /// <summary>
        /// Initializes the LoginViewModel property.
        /// </summary>
        /// <returns>The login ViewModel.</returns>
        protected override ILoginViewModel initializeLoginViewModel()
        {
            // Depends on getViewModel finding a login view model for the current product or the
            // fallback one; the result is cast and then initialised with the client type and the
            // base flag that says a user change is required.
            this.loginViewModel = (ILoginViewModel)this.getViewModel<ILoginViewModel>();

            this.loginViewModel.Initialize(base.RuntimeData.ClientType, base.userChangeRequired);
            return this.loginViewModel;
        }

        /// <summary>
        /// Shows the OrderList View and the ORTHO StepMenu.
        /// </summary>
        protected virtual async Task onOrderListAsync(object sender, StateEventArgs args)
        {
            // The step menu is cleared on every entry; the order list adds no step menu items of
            // its own here.
            this.portalManagerHub.DeleteStepMenu();

            // On the first visit the view, its view model and the data binding are created, and
            // the server's InCreation orders are loaded. Later visits only refresh what is already
            // there.
            if (this.cerecConnectOrderListView == null)
            {
                this.cerecConnectOrderListView = this.getOrderListView();

                this.guiContainerClient.Children.Clear();
                this.guiContainerClient.Children.Add(this.cerecConnectOrderListView);
                this.orderListViewModel = (ICerecConnectOrderListViewModel)this.getViewModel<ICerecConnectOrderListViewModel>();
                this.orderListViewModel.Initialize();

                this.cerecConnectOrderListView.DataContext = this.orderListViewModel;
                // Hands the order received in StartAsync to the list view model; it may be null if
                // StartAsync got no order.
                this.orderListViewModel.CreatedOrder = this.createdOrder;

                await this.orderListViewModel.LoadOrdersAsync(new List<OrderState> { OrderState.InCreation });
            }
            else
            {
                // Another view, such as check order or order data, may have replaced the list in
                // the container; the cached list view is put back only in that case.
                var currentView = this.guiContainerClient.Children.Cast<UIElement>().FirstOrDefault();
                if (currentView == null || currentView.GetType() != typeof(CerecConnectOrderListView))
                {
                    this.guiContainerClient.Children.Clear();
                    this.guiContainerClient.Children.Add(this.cerecConnectOrderListView);
                }

                // A List<Order> parameter means orders were just submitted and should be
                // highlighted; any other parameter, including null, triggers a plain list refresh.
                var submittedOrderList = args.Parameter as List<Order>;

                if (submittedOrderList == null)
                {
                    await this.orderListViewModel.UpdateOrderListAsync();
                }
                else
                {
                    await this.orderListViewModel.ShowSubmittedOrdersAsync(submittedOrderList);
                }
            }

            AnalyticsHelper.TrackView("OrderList");
        }

        /// <summary>
        /// Puts the order to cart and submits it immediately.
        /// </summary>
        protected virtual async Task onAddToCartAndSubmitAsync(object sender, StateEventArgs args)
        {
            // Expects a List<Order> with at least one element; only the first order is added to
            // the cart and submitted.
            var listOfSubmittedOrders = args.Parameter as List<Order>;
            if (listOfSubmittedOrders != null && await addOrderAndSubmitCart(listOfSubmittedOrders[0]))
            {
                this.portalManagerHub.DeleteStepMenu();

                // The same lazy build as in onOrderListAsync, but the first load shows the
                // submitted orders and does not load the InCreation list.
                if (this.cerecConnectOrderListView == null)
                {
                    this.cerecConnectOrderListView = this.getOrderListView();

                    this.guiContainerClient.Children.Clear();
                    this.guiContainerClient.Children.Add(this.cerecConnectOrderListView);
                    this.orderListViewModel = (ICerecConnectOrderListViewModel)this.getViewModel<ICerecConnectOrderListViewModel>();
                    this.orderListViewModel.Initialize();

                    this.cerecConnectOrderListView.DataContext = this.orderListViewModel;
                    this.orderListViewModel.CreatedOrder = this.createdOrder;

                    await this.orderListViewModel.ShowSubmittedOrdersAsync(listOfSubmittedOrders);
                }
                else
                {
                    var currentView = this.guiContainerClient.Children.Cast<UIElement>().FirstOrDefault();
                    if (currentView == null || currentView.GetType() != typeof(CerecConnectOrderListView))
                    {
                        this.guiContainerClient.Children.Clear();
                        this.guiContainerClient.Children.Add(this.cerecConnectOrderListView);
                    }

                    // Reads the same transition parameter as listOfSubmittedOrders above, so both
                    // branches show the same list.
                    var submittedOrderList = args.Parameter as List<Order>;
                    await this.orderListViewModel.ShowSubmittedOrdersAsync(submittedOrderList);
                }
                AnalyticsHelper.TrackView("OrderList");
            }
            else
            {
                // A non-list parameter and a failed add or submit both end here; only a log entry
                // is written and the view is not changed.
                MessageHandler.LogError("Invisalign: AddToCart or Submit failed.");
            }
        }

        /// <summary>
        /// Exits the module asynchronously.
        /// </summary>
        protected virtual async Task onExitAsync(object sender, StateEventArgs args)
        {
            // Set first so that a StartAsync call that arrives while the portal closes does not
            // begin a dental case upload.
            exitRequested = true;

            this.portalManagerHub.DeleteStepMenu();
            this.guiContainerClient.Children.Clear();

            // Marks the order closed and re-enables the host's show-order control before asking
            // the host to close the portal; the true argument is the disconnectFromServer value
            // used in RequestToDestroyAsync.
            this.portalManagerHub.CallChangeOrderStatus(OrderStatus.Closed);
            await this.portalManagerHub.CallEnableShowOrderAsync(true);
            await this.portalManagerHub.CallClosePortalAsync(true);

        }

        /// <summary>
        /// Returns an instance of the CheckOrderView.
        /// </summary>
        /// <returns>An instance of the CheckOrderView.</returns>
        protected virtual ContentControl getCheckOrderView()
        {
            // Being virtual, this and the two factories below let a derived manager return a
            // different view type; each call returns a new instance.
            return new CheckOrderView();
        }

        /// <summary>
        /// Returns an instance of the CerecConnectOrderDataInvisalignView.
        /// </summary>
        /// <returns>An instance of the CerecConnectOrderDataInvisalignView.</returns>
        protected virtual ContentControl getCerecConnectOrderDataInvisalignView()
        {
            // Returns the same CerecConnectOrderDataView type that onCreateOrderDataAsync binds to
            // the shared order-data view model.
            return new CerecConnectOrderDataView();
        }

        /// <summary>
        /// Returns an instance of the orders list view.
        /// </summary>
        /// <returns>An instance of the orders list view.</returns>
        protected virtual ContentControl getOrderListView()
        {
            return new CerecConnectOrderListView();
        }

        /// <summary>
        /// Uploads the dental case file.
        /// </summary>
        protected virtual void uploadDentalCaseFile(Order currentOrder)
        {
            // FileInfo.Length throws FileNotFoundException if the path does not exist, so
            // LocalFileName must point to an existing file.
            var dentalCaseFileInfo = new FileInfo(currentOrder.DentalCaseFile.LocalFileName);
            // The limit is 2147483648 bytes, that is 2048 × 1024 × 1024. A file of exactly that
            // size passes, because the test is strictly greater-than.
            var fileTooLarge = dentalCaseFileInfo.Length > maxDentalCaseFileSize; // 2048MB

            // Keeps asking for a replacement file until the user picks one within the limit or
            // cancels. For example, a 3 GB file opens the dialog; picking another 3 GB file asks
            // again; picking a 1.5 GB file updates the order's names and ends the loop.
            while (fileTooLarge)
            {
                var dialog = new OpenFileDialog
                {
                    Multiselect = false,
                    Title = PortalClientResourceManager.GetResourceString(SiEStringResource.FileTransferSelectDentalCaseFile),
                    Filter = PortalClientResourceManager.GetResourceString(SiEStringResource.FileTransferFileNameFilter),
                };

                // Show open file dialog box 
                bool? result = dialog.ShowDialog();

                // Process open file dialog box results 
                if (result.HasValue && result.Value)
                {
                    // Open document 
                    var selectedFileInfo = new FileInfo(dialog.FileName);
                    fileTooLarge = selectedFileInfo.Length > maxDentalCaseFileSize; // 2048MB
                    if (!fileTooLarge)
                    {
                        // FileName gets just the name while LocalFileName keeps the full path;
                        // both are updated only for an accepted file.
                        currentOrder.DentalCaseFile.FileName = Path.GetFileName(dialog.FileName);
                        currentOrder.DentalCaseFile.LocalFileName = dialog.FileName;
                    }
                }
                else
                {
                    // Cancelling the dialog returns before the order is registered in
                    // OrderUploadInfoDictionary, so no upload starts and a later call can still
                    // try again.
                    return;
                }
            }

            // The dictionary is keyed by order Uid, so a second call for the same order, whether
            // from createOrderAsync or StartAsync, starts no second upload.
            if (!this.RuntimeData.OrderUploadInfoDictionary.ContainsKey(currentOrder.Uid))
            {
                // Registered before the background task starts, so RequestToDestroyAsync and the
                // CancelAction request can see the upload through this dictionary as soon as its
                // state reads Uploading.
                this.RuntimeData.OrderUploadInfoDictionary.Add(currentOrder.Uid, currentOrder.OrderUploadInfo);
                showUploadProgressInDockIcon(currentOrder);
                var fileTransferData = Container.Resolve<IFileTransferData>();
                // The streaming service is stored on the instance, not in a local variable, so it
                // stays reachable after this method returns.
                this.streamingFileTransferData = Container.Resolve<IStreamingFileTransferData>();

                // StartNew with an async lambda returns a Task<Task> that is not awaited, so this
                // method returns at once and the upload goes on in the background; every exception
                // inside is handled in the lambda.
                Task.Factory.StartNew(async () =>
                                      {
                                          var addFileResult = new AddFileResult();
                                          try
                                          {
                                              addFileResult = await fileTransferData.AddDentalCaseFileAsync(currentOrder);
                                          }
                                          catch (Exception ex)
                                          {
                                              this.MessageHandler.HandleException(ex, true, PortalMessageBoxType.OK_ERROR, SiEStringResource.Error, SiEStringResource.AddDentalCaseFileAsyncError, SiEStringResource.Cancel);
                                          }

                                          // The file is first announced with
                                          // AddDentalCaseFileAsync, and its content is streamed
                                          // only after that call reports Ok.
                                          if (addFileResult.Status == AddFileResultCode.Ok)
                                          {
                                              try
                                              {
                                                  await this.streamingFileTransferData.UploadFileAsync(currentOrder.DentalCaseFile, currentOrder);
                                              }
                                              catch (Exception ex)
                                              {
                                                  this.MessageHandler.HandleException(ex, true, PortalMessageBoxType.OK_ERROR, SiEStringResource.Error, SiEStringResource.UploadFileAsyncError, SiEStringResource.Cancel);
                                              }
                                          }
                                      });
            }
        }

        /// <summary>
        /// Open the CerecConnectOrderData view/add Oder with cerec/invisalign data
        /// </summary>
        protected virtual async Task onCreateOrderDataAsync(object sender, StateEventArgs args)
        {
            // Updates the order-data edit item first; the step menu is then rebuilt further down
            // after the view is in place.
            this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.OrderdataEdit, false, false, true, false, false, false, false);

            // One view model is created on the first entry and kept for later entries, so unsaved
            // input survives a return to this state.
            if (this.cerecConnectOrderDataInvisalignViewModel == null)
            {
                this.cerecConnectOrderDataInvisalignViewModel = (ICerecConnectOrderDataViewModel)this.getViewModel<ICerecConnectOrderDataViewModel>();
            }
            // Both fields now point to the same instance, so DoStepMenuItemFunctionAsync acts on
            // the same data through either field.
            this.cerecConnectOrderDataViewModel = this.cerecConnectOrderDataInvisalignViewModel;

            var currentOrder = args.Parameter as Order;
            // A reference comparison: a different order, including null, is loaded into the view
            // model, while re-entering with the same order only re-runs validation.
            if (this.cerecConnectOrderDataInvisalignViewModel.CurrentOrder != currentOrder)
            {
                await this.cerecConnectOrderDataInvisalignViewModel.SetOrderAsync(currentOrder);
            }
            else
            {
                await this.cerecConnectOrderDataInvisalignViewModel.ValidateOrderDataAsync();
            }

            // A new view is created on each entry and bound to the reused view model.
            var view = this.getCerecConnectOrderDataInvisalignView();
            view.DataContext = this.cerecConnectOrderDataInvisalignViewModel;

            this.guiContainerClient.Children.Clear();
            this.guiContainerClient.Children.Add(view);
            this.portalManagerHub.DeleteStepMenu();
            // Rebuilds the step menu with cancel, add and submit items at positions "0" to "2";
            // HandleStateMachineActionRequestAsync later toggles the submit item through the
            // Enable and DisableOrderListControlsRequested requests.
            this.portalManagerHub.AddStepmenuItem(SiEPortalStepMenuItemFunction.OrderdataCancel, PortalClientResourceManager.GetResourceString(SiEStringResource.OrderDataCancel), PortalClientResourceManager.GetResourceImageBrush(SiEImageBrushResource.StepMenuItemBack), "0", true, false, false, false, true, string.Empty);
            this.portalManagerHub.AddStepmenuItem(SiEPortalStepMenuItemFunction.CerecConnectOrderListNext, PortalClientResourceManager.GetResourceString(SiEStringResource.CerecConnectAdd), PortalClientResourceManager.GetResourceImageBrush(SiEImageBrushResource.StepMenuItemNext), "1", true, true, false, true, true, string.Empty);
            this.portalManagerHub.AddStepmenuItem(SiEPortalStepMenuItemFunction.InvisalignCreateOrderSubmit, PortalClientResourceManager.GetResourceString(SiEStringResource.XCarriersSubmit), PortalClientResourceManager.GetResourceImageBrush(SiEImageBrushResource.ConnectSubmitButton), "2", false, false, false, false, true, string.Empty);

            AnalyticsHelper.TrackView("CreateOrderData");
        }

        /// <summary>
        /// Gets the CheckOrder ViewModel from the View and Controls the CheckOrderView, for viewing the Order data and workticket.
        /// </summary>
        protected virtual void onCheckOrder(object sender, StateEventArgs eventArgs)
        {
            // The back item leads to the order list and the chat item to the chat; they replace
            // whatever step menu was shown before.
            this.portalManagerHub.DeleteStepMenu();
            this.portalManagerHub.AddStepmenuItem(SiEPortalStepMenuItemFunction.ShowOrderListBack, PortalClientResourceManager.GetResourceString(SiEStringResource.OrderBack), PortalClientResourceManager.GetResourceImageBrush(SiEImageBrushResource.StepMenuItemBack), "0", true, false, false, false, true, string.Empty);
            this.portalManagerHub.AddStepmenuItem(SiEPortalStepMenuItemFunction.SendChatMessage, PortalClientResourceManager.GetResourceString(SiEStringResource.OrderChat), PortalClientResourceManager.GetResourceImageBrush(SiEImageBrushResource.StepMenuItemChat), "2", true, true, false, false, true, string.Empty);

            var view = this.getCheckOrderView();
            this.guiContainerClient.Children.Clear();
            this.guiContainerClient.Children.Add(view);

            // Resolved after the view is added; the order is passed in only after the view model
            // has been bound to the view.
            var checkOrderViewModel = (ICheckOrderViewModel)this.getViewModel<ICheckOrderViewModel>();
            view.DataContext = checkOrderViewModel;

            // A parameter that is not an Order reaches SetOrder as null.
            checkOrderViewModel.SetOrder(eventArgs.Parameter as Order);
        }
        #endregion //[Protected]

        #region [Public]

        /// <summary>
        ///     Refreshes the environment data.
        /// </summary>
        /// <param name="environmentData">The environment data.</param>
        /// <param name="runtimeData">The runtime data.</param>
        public override async Task RefreshEnvironmentDataAsync(SiCPortalEnvironmentData environmentData, IRuntimeData runtimeData)
        {
            // The base update runs first; the order list is refreshed only when the culture in
            // runtimeData differs from the incoming one and the list view model already exists.
            await base.RefreshEnvironmentDataAsync(environmentData, runtimeData);
            if (runtimeData.EnvironmentData.Culture != environmentData.m_sCulture && orderListViewModel != null)
            {
                // Dispatcher.Invoke with an async lambda runs it on the UI thread and returns its
                // Task, which is awaited, so this method finishes only after the list refresh
                // completes.
                await Application.Current.Dispatcher.Invoke(async () => 
                {
                    await orderListViewModel.RefreshUIAsync();
                });
            }
        }

        /// <summary>
        /// Builds the transitions table.
        /// </summary>
        /// <returns>The current active state.</returns>
        public override State BuildTransitionsTable()
        {
            // Each entry maps a source state plus an event to a target state and its handler.
            // Login, a new order and viewing an order leave StartState; every working state except
            // AddToCartState, SubmitCartState and ViewWorkTicketState also has an exit route.
            this.Transitions.Add(new AsyncTransition(this.InitializedState, new StateEventArgs(StateEvent.InitializedEvent), this.StartState, this.onStartAsync));
            this.Transitions.Add(new AsyncTransition(this.StartState, new StateEventArgs(StateEvent.UserLoginAccepted), this.LoginState, this.onLoginAsync));
            this.Transitions.Add(new AsyncTransition(this.StartState, new StateEventArgs(StateEvent.AddNewOrder), this.CreateOrderDataState, this.onCreateOrderDataAsync));
            this.Transitions.Add(new Transition(this.StartState, new StateEventArgs(StateEvent.ViewOrderSelected), this.CheckOrderState, this.onCheckOrder));
            this.Transitions.Add(new AsyncTransition(this.StartState, new StateEventArgs(StateEvent.ExitState), this.ExitState, this.onExitAsync));

            this.Transitions.Add(new AsyncTransition(this.LoginState, new StateEventArgs(StateEvent.AddNewOrder), this.CreateOrderDataState, this.onCreateOrderDataAsync));
            this.Transitions.Add(new AsyncTransition(this.LoginState, new StateEventArgs(StateEvent.ExitState), this.ExitState, this.onExitAsync));

            // Submitting from the order-data view goes straight to the order list through
            // onAddToCartAndSubmitAsync, which performs the add-to-cart and the submit itself.
            this.Transitions.Add(new AsyncTransition(this.CreateOrderDataState, new StateEventArgs(StateEvent.AddToCartAndSubmit), this.OrderListState, this.onAddToCartAndSubmitAsync));
            this.Transitions.Add(new AsyncTransition(this.CreateOrderDataState, new StateEventArgs(StateEvent.ExitState), this.ExitState, this.onExitAsync));

            this.Transitions.Add(new AsyncTransition(this.AddToCartState, new StateEventArgs(StateEvent.OrderListTransition), this.OrderListState, this.onOrderListAsync));

            this.Transitions.Add(new Transition(this.OrderListState, new StateEventArgs(StateEvent.ViewOrderSelected), this.CheckOrderState, this.onCheckOrder));
            this.Transitions.Add(new AsyncTransition(this.OrderListState, new StateEventArgs(StateEvent.ShowWorkTicket), this.ViewWorkTicketState, this.onViewWorkTicketAsync));
            this.Transitions.Add(new AsyncTransition(this.OrderListState, new StateEventArgs(StateEvent.ExitState), this.ExitState, this.onExitAsync));

            this.Transitions.Add(new AsyncTransition(this.CheckOrderState, new StateEventArgs(StateEvent.OrderListTransition), this.OrderListState, this.onOrderListAsync));
            this.Transitions.Add(new AsyncTransition(this.CheckOrderState, new StateEventArgs(StateEvent.ExitState), this.ExitState, this.onExitAsync));

            this.Transitions.Add(new AsyncTransition(this.SubmitCartState, new StateEventArgs(StateEvent.OrderListTransition), this.OrderListState, this.onOrderListAsync));

            // The only synchronous route back to the list uses the base handler for leaving the
            // work ticket view.
            this.Transitions.Add(new Transition(this.ViewWorkTicketState, new StateEventArgs(StateEvent.OrderListTransition), this.OrderListState, this.onOrderListFromWorkticket));

            // The caller assigns this returned value to ActiveState, as StartAsync does, so the
            // machine starts in the initialised state.
            return this.InitializedState;
        }

        /// <summary>
        /// Starts the StateMachine Process. This will setup the StateMachine transitions table, and invoke the Startup asynchronously. <param name="loginData"></param>
        /// <param name="order">
        /// The Order which has been edited before shutting down the system before.
        /// </param>
        /// <param name="additionalInformation"></param>
        /// </summary>
        public override async Task<bool> StartAsync(LoginData loginData, Order order, Object additionalInformation)
        {
            // Only the first call, which builds the table and enters the start state, returns
            // true. Later calls return false even when they merge a dental case file into the
            // current order.
            var retValue = false;
            if (!this.started)
            {
                this.showWaitingIndicator();
                this.portalManagerHub.ShowWaitingIndicator(PortalClientResourceManager.GetResourceString(SiEStringResource.MacOSxDockShowOrder));
                // The transition table is added to on each build, which is why it is built only
                // while started is false.
                this.ActiveState = this.BuildTransitionsTable();

                await this.GoToStateStartAsync(null);

                this.hideWaitingIndicator();
                this.portalManagerHub.HideWaitingIndicator();
                // Show-order stays disabled while this workflow is open; it is enabled again on
                // exit, on close, and after add-to-cart.
                await this.portalManagerHub.CallEnableShowOrderAsync(false);
                this.started = true;
                retValue = true;
            }
            else
            {
                MessageHandler.LogDebug("Start called again in CerecOrthoStatesManager");
            }
            if (order != null)
            {
                // The first order received becomes the current order: the manager subscribes to
                // its property changes for the dock progress and keeps it as createdOrder for
                // close checks and the order list.
                if (RuntimeData.CurrentOrder == null)
                {
                    order.PropertyChanged += this.currentOrder_PropertyChanged;
                    createdOrder = order;
                    RuntimeData.CurrentOrder = order;
                    MessageHandler.LogInfoFormat("Received order: {0}", LogHelper.Args(order));
                    foreach (var restoration in order.Restorations)
                    {
                        MessageHandler.LogInfoFormat("Restoration: {0}", LogHelper.Args(restoration));
                        foreach (var restorationElement in restoration.RestorationElements)
                        {
                            MessageHandler.LogInfoFormat("RestorationElement: {0}", LogHelper.Args(restorationElement));
                        }
                    }
                }
                else
                {
                    // Last order edited, update order in the orderlist
                    lock (this.uploadLockObject)
                    {
                        // A later StartAsync call only contributes a dental case file, and only if
                        // the current order has none yet; a second file for the same order is
                        // ignored.
                        if (!string.IsNullOrWhiteSpace(order.DentalCaseFile.LocalFileName))
                        {
                            MessageHandler.LogDebugFormat("Start - dental case file received: {0}", LogHelper.Args(order.DentalCaseFile.LocalFileName));
                            if (string.IsNullOrWhiteSpace(RuntimeData.CurrentOrder.DentalCaseFile.LocalFileName))
                            {
                                RuntimeData.CurrentOrder.DentalCaseFile = order.DentalCaseFile;
                                // An order with a server Uid is uploaded right away, unless the
                                // workflow is exiting. With an empty Uid only the path is stored,
                                // and createOrderAsync starts the upload inside the same lock once
                                // the order is created.
                                if (!RuntimeData.CurrentOrder.Uid.Equals(Guid.Empty) && !exitRequested)
                                {
                                    MessageHandler.LogDebug(String.Format("Start - uploading dental case file for order {0}", RuntimeData.CurrentOrder.Uid));
                                    uploadDentalCaseFile(RuntimeData.CurrentOrder);
                                }
                            }
                        }
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        ///     Requests are destroyed.
        /// </summary>
        /// <param name="closeForced">if set to <c>true</c> [close forced].</param>
        /// <param name="disconnectFromServer">if set to <c>true</c> [disconnect from server].</param>
        /// <returns>
        ///     <c>true</c> if all data send since last save fired were successfully saved they saved, otherwise <c>false</c>
        /// </returns>
        public override async Task<RequestToDestroyResponse> RequestToDestroyAsync(bool closeForced, bool disconnectFromServer)
        {
            // Destroy is returned only for a non-forced request whose current order is not
            // Incomplete and has no upload in the Uploading state.
            var ret = RequestToDestroyResponse.Destroy;

            if (closeForced)
            {
                // A forced close cancels every running upload, re-enables show-order and closes
                // the portal, then reports the sign-out response, not Destroy.
                var runningUploads = RuntimeData.OrderUploadInfoDictionary.Values.Where(ui =>
                                                                                  ui.UploadState == FileState.Uploading).ToList();
                if (runningUploads.Count > 0) { cancelUploads(runningUploads); }
                await this.portalManagerHub.CallEnableShowOrderAsync(true);
                await this.portalManagerHub.CallClosePortalAsync(disconnectFromServer);
                ret = RequestToDestroyResponse.NoDestroyDueToSignOutAfterSendingData;
            }
            else
            {
                // Missing required fields take priority over running uploads; an Incomplete order
                // with an active upload reports the missing fields.
                if (RuntimeData.CurrentOrder.State == OrderState.Incomplete)
                {
                    ret = RequestToDestroyResponse.NoDestroyDueToMissingRequiredFields;
                }
                else if (RuntimeData.OrderUploadInfoDictionary.Values.Count(ui => ui.UploadState == FileState.Uploading) > 0)
                {
                    ret = RequestToDestroyResponse.NoDestroyDueToEditingActive;
                }
            }

            return ret;
        }

        /// <summary>
        /// handle state machine action request
        /// </summary>
        /// <param name="actionRequest">action request to handle</param>
        /// <param name="arg">for certain actions arguments are required</param>        
        public override async Task HandleStateMachineActionRequestAsync(StateMachineActionRequest actionRequest, Object arg = null)
        {
            // Null when arg is not an Order; only the cases that need an order check it.
            var order = arg as Order;

            switch (actionRequest)
            {
                case StateMachineActionRequest.Login:
                    await GoToStateLoginAsync();
                    break;
                case StateMachineActionRequest.CancelLogin:
                // Cancelling login, exiting and moving to main all lead to the same exit state.
                case StateMachineActionRequest.Exit:
                case StateMachineActionRequest.TransitionToMain:
                    await GoToStateExitAsync();
                    break;
                case StateMachineActionRequest.Logout:
                case StateMachineActionRequest.TransitionToLogin:
                    await logoutPortalAndClose();
                    break;
                case StateMachineActionRequest.CancelAction:
                    // Without running uploads the exit is immediate. With uploads the user is
                    // asked, and answering no keeps the workflow and its uploads untouched.
                    var doQuit = true;
                    var runningUploads = RuntimeData.OrderUploadInfoDictionary.Values.Where(uploadInfo => uploadInfo.UploadState == FileState.Uploading).ToList();
                    if (runningUploads.Count > 0)
                    {
                        doQuit = MessageHandler.ShowYesNoMessageBox(string.Empty, PortalClientResourceManager.GetResourceString(SiEStringResource.MessageBoxCloseMessageText));
                        if (doQuit)
                        {
                            cancelUploads(runningUploads);
                        }
                    }
                    if (doQuit)
                    {
                        await GoToStateExitAsync();
                    }
                    break;
                case StateMachineActionRequest.SubmitCartRequest:
                    // Submit needs a List<Order>; anything else is logged and rejected with an
                    // ArgumentException.
                    if (arg is List<Order>)
                    {
                        await GoToStateSubmitCartAsync(arg as List<Order>);
                    }
                    else
                    {
                        MessageHandler.LogWarn("StateMachineActionRequest.SubmitCartRequest - arg is null");
                        throw new ArgumentException("arg");
                    }
                    break;
                case StateMachineActionRequest.StepIntoChildWindowSystemSetting:
                    // Both child-window requests only close the modal window when it is visible;
                    // no state change follows.
                    if (modalWindow.IsVisible) {modalWindow.Close();}
                    break;
                case StateMachineActionRequest.StepIntoChildWindowSoftmillRequest:
                    if (modalWindow.IsVisible) { modalWindow.Close(); }
                    break;
                case StateMachineActionRequest.OpenOrderInChat:
                    if (order != null)
                    {
                        showWaitingIndicator();
                        // The order is handed to the host to open in its chat, shown as an ortho
                        // order; the waiting indicator is shown only around that call.
                        await this.portalManagerHub.CallShowOrderAsync(order, PortalClientType.ORTHO);
                        hideWaitingIndicator();
                    }
                    else
                    {
                        MessageHandler.LogWarn("StateMachineActionRequest.OpenOrderInChat - arg is null");
                        throw new ArgumentNullException("arg");
                    }
                    break;
                case StateMachineActionRequest.ViewOrderSelected:
                    if (order != null)
                    {
                        showWaitingIndicator();
                        await GoToStateCheckOrderAsync(order);
                        hideWaitingIndicator();
                    }
                    else
                    {
                        MessageHandler.LogWarn("StateMachineActionRequest.ViewOrderSelected - arg is null");
                        throw new ArgumentNullException("arg");
                    }
                    break;
                case StateMachineActionRequest.ShowWorkticketRequested:
                    if (order != null)
                    {
                        showWaitingIndicator();
                        await GoToStateViewWorkticketAsync(order);
                        hideWaitingIndicator();
                    }
                    else
                    {
                        MessageHandler.LogWarn("StateMachineActionRequest.ShowWorkticketRequested - arg is null");
                        throw new ArgumentNullException("arg");
                    }
                    break;
                case StateMachineActionRequest.EnableShowOrderControlsRequested:
                    // These toggles change only the enabled state of existing step-menu items;
                    // each call uses the host's fixed argument order, in which null leaves a field
                    // unchanged.
                    this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.ShowOrderListBack, true, null, null, null, null, null, false);
                    this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.CerecConnectOrderListNext, true, true, true, false, false, false, true);
                    break;
                case StateMachineActionRequest.DisableShowOrderControlsRequested:
                    this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.ShowOrderListBack, false, null, null, null, null, null, false);
                    this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.CerecConnectOrderListNext, true, true, true, false, false, false, false);
                    break;
                case StateMachineActionRequest.EnableOrderListControlsRequested:
                // ForceMoveToWaitingForConfirm shares the enabling path, and ForceMoveToIdle below
                // shares the disabling path.
                case StateMachineActionRequest.ForceMoveToWaitingForConfirm:
                    this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.CerecConnectOrderListNext, true, null, null, null, null, null, true);
                    this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.InvisalignCreateOrderSubmit, true, null, null, null, null, null, true);
                    break;
                case StateMachineActionRequest.DisableOrderListControlsRequested:
                case StateMachineActionRequest.ForceMoveToIdle:
                    this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.CerecConnectOrderListNext, true, null, null, null, null, null, false);
                    this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.InvisalignCreateOrderSubmit, false, null, null, null, null, null, false);
                    break;
                default:
                    // Any request value without a case, for example one added to the enum later,
                    // is rejected here.
                    throw new ArgumentOutOfRangeException("actionRequest");
            }
        }

        /// <summary>
        /// does the actions coresponding to the StepMenuItemFunction
        /// </summary>
        /// <param name="itemFunction">selected item</param>        
        public override async Task DoStepMenuItemFunctionAsync(SiEPortalStepMenuItemFunction itemFunction)
        {
            // Only KeyNotFoundException is caught and logged; any other exception from a handler
            // reaches the caller.
            try
            {
                switch (itemFunction)
                {
                    case SiEPortalStepMenuItemFunction.OrderdataCancel:
                        // Leaving an Incomplete order needs confirmation. Yes marks the exit,
                        // cancels running uploads, closes the order status and exits; no
                        // re-enables the cancel and add items.
                        if (RuntimeData.CurrentOrder.State == OrderState.Incomplete)
                        {
                            if (MessageHandler.ShowYesNoMessageBox(PortalClientResourceManager.GetResourceString(SiEStringResource.Error), PortalClientResourceManager.GetResourceString(SiEStringResource.MessageBoxCloseDataMessage)))
                            {
                                exitRequested = true;
                                var runningUploads = RuntimeData.OrderUploadInfoDictionary.Values.Where(ui =>
                                              ui.UploadState == FileState.Uploading).ToList();
                                cancelUploads(runningUploads);
                                this.portalManagerHub.CallChangeOrderStatus(OrderStatus.Closed);
                                await GoToStateExitAsync();
                            }
                            else
                            {
                                this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.OrderdataCancel, true, false, true, false, false, false, false);
                                this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.CerecConnectOrderListNext, true, true, true, false, false, false, false);
                            }
                        }
                        else
                        {
                            await GoToStateExitAsync();
                        }

                        break;
                    case SiEPortalStepMenuItemFunction.CerecConnectOrderDataNext:
                        this.showWaitingIndicator();
                        // Relies on onCreateOrderDataAsync having set
                        // cerecConnectOrderDataViewModel; the order is saved before show-order is
                        // enabled and the list opens.
                        await cerecConnectOrderDataViewModel.UpdateOrderAsync();
                        await this.portalManagerHub.CallEnableShowOrderAsync(true);
                        await GoToStateOrderlistAsync(null);

                        this.hideWaitingIndicator();

                        break;
                    case SiEPortalStepMenuItemFunction.ShowOrderListcheckorder:
                        this.showWaitingIndicator();

                        await GoToStateCheckOrderAsync(RuntimeData.CurrentOrder);
                        this.hideWaitingIndicator();

                        break;
                    case SiEPortalStepMenuItemFunction.ShowOrderListchat:
                        this.showWaitingIndicator();

                        await this.portalManagerHub.CallEnableShowOrderAsync(true);
                        await GoToStateOrderlistAsync(null);

                        this.hideWaitingIndicator();

                        break;
                    case SiEPortalStepMenuItemFunction.ShowOrderListBack:
                        // Pending edits matter only in EditOrderDataState: the user may save them,
                        // and the view model is reset either way before going back to the list.
                        if (this.ActiveState == this.EditOrderDataState && this.cerecConnectOrderDataViewModel.HasPendingChanges)
                        {
                            if (this.MessageHandler.ShowYesNoMessageBox(PortalClientResourceManager.GetResourceString(SiEStringResource.Error), PortalClientResourceManager.GetResourceString(SiEStringResource.OrderDataOverrideWarning)))
                            {
                                await this.cerecConnectOrderDataViewModel.UpdateOrderAsync();
                            }

                            await this.cerecConnectOrderDataViewModel.InitializePropertiesAsync();
                        }
                        this.showWaitingIndicator();

                        await GoToStateOrderlistAsync(null);

                        this.hideWaitingIndicator();

                        break;
                    case SiEPortalStepMenuItemFunction.InvisalignCreateOrderSubmit:
                        this.showWaitingIndicator();

                        // Saves the order data, then closes the case and marks the order closed
                        // through the host before leaving this view.
                        await this.cerecConnectOrderDataInvisalignViewModel.UpdateOrderAsync();
                        this.portalManagerHub.CallCloseCase();
                        this.portalManagerHub.CallChangeOrderStatus(OrderStatus.Closed);

                        this.hideWaitingIndicator();
                        // Passes a one-element list holding the current order; the order-list
                        // handlers in this class treat a List<Order> parameter as orders to show
                        // as submitted.
                        await GoToStateOrderlistAsync(new List<Order>() { RuntimeData.CurrentOrder });

                        break;
                    default:
                        // Items this manager does not handle are only logged.
                        MessageHandler.LogWarn(string.Format("{0} not in range", itemFunction));
                        break;
                }
            }
            catch (KeyNotFoundException)
            {
                MessageHandler.LogInfo("wrong Transition called");
            }
        }

        /// <summary>
        /// Not valid in this context, should never be called.
        /// </summary>
        /// <param name="status">The model statue.</param>
        public override Task Preview3DModelStatusChangedAsync(ModelStatus status)
        {
            // Only logs and returns an already completed task; the model status is ignored.
            MessageHandler.LogWarn("Preview3DModelStatusChanged not valid in this context");
            return Task.FromResult<Object>(null);
        }

        /// <summary>
        /// Set show order button enabled flag is not supported in this context.
        /// </summary>
        public override Task SetShowOrderFlagAsync(bool showOrderEnabled)
        {
            // Only logs; the show-order flag is left unchanged.
            MessageHandler.LogWarn("SetShowOrderFlag not valid in this context");
            return Task.FromResult<Object>(null);
        }

        /// <summary>
        /// Not valid in this context, should never be called.
        /// </summary>
        /// <param name="status">The case status.</param>
        public override void CaseStatusChanged(CaseStatus status)
        {
            // Case status changes are only logged and ignored.
            MessageHandler.LogWarn("CaseStatusChanged not valid in this context");
        }

        /// <summary>
        /// Not valid in this context, should never be called.
        /// </summary>
        /// <param name="status">The status.</param>
        public override void OrderStatusChanged(OrderStatus status)
        {
            // Order status changes are only logged and ignored.
            MessageHandler.LogWarn("OrderStatusChanged not valid in this context");
        }

        /// <summary>
        /// Prepares and handles the opened order asynchronously
        /// </summary>
        /// <param name="order">The order</param>
        /// <returns>true on succes</returns>
        public override async Task<bool> OpenOrderAsync(Order order)
        {
            MessageHandler.LogDebug("OpenOrderAsync called");
            try
            {
                // Forcing StartState makes the StartState to CheckOrderState route in the
                // transition table apply, whatever state was active before.
                this.ActiveState = StartState;
                await this.GoToStateCheckOrderAsync(order);
                return true;
            }
            catch (Exception)
            {
                // Any failure, whichever step threw it, is logged with the state active at that
                // moment and reported as false.
                MessageHandler.LogInfo(string.Format("Order could not be presented from State {0}", this.ActiveState));
                return false;
            }
        }

        /// <summary>
        /// A new order was added.
        /// </summary>
        /// <param name="order">The new order.</param>
        public override Task<bool> AddNewOrderAsync(Order order)
        {
            // Adding orders from outside is not supported; the call is logged and always returns
            // false.
            MessageHandler.LogWarn("AddNewOrder not specified in CerecOrthoStatesManager");
            return Task.FromResult(false);
        }
        #endregion //[Public]
    }
}
