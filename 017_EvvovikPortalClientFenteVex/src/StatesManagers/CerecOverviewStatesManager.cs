/*
 * Drives the overview portal as a state machine, in which login, order list, check order, edit
 * order data, work ticket and exit are the states that BuildTransitionsTable links together.
 * StartAsync has to run before anything else: it builds the table, enters the start state and sets
 * the started flag, and later calls only restore the cached order list view or open a passed
 * order. After login, the dentist is loaded and stored in RuntimeData, and the session culture and
 * translation lists are applied before any state transition runs. View models are resolved per
 * product through getViewModel and wired back to this manager by delegates, while the order list
 * view, its view model and the order data view model are kept in fields and reused on later
 * visits. Step menu clicks and UI action requests are turned into GoToState calls, and
 * getServerSettingsAsync copies the server key list into RuntimeData settings.
 */
namespace Evvovik.PortalClient.FenteVex.StatesManagers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using Domain;
    using Domain.Model;
    using Domain.Model.Enum;
    using Domain.Model.Enum.MessageBoxEnums;
    using Domain.Model.Results;
    using static Domain.PortalClientResourceManager;
    using Domain.RuntimeData;
    using Domain.RuntimeData.Interface;
    using Domain.StateMachine;
    using Domain.StateMachine.Interface;
    using InfrastructureService.StateMachine;
    using Microsoft.Practices.Unity;
    using NavigationService.ViewModels;
    using NavigationService.ViewModels.Interfaces;
    using NavigationService.Views;
    using SiCommonPortalInterface;
    using Views;
    using ViewModels;

    /// <summary>
    ///     The CerecOverviewStatesManager class represents the states manager for the CEREC Ortho@FenteVex portal . It handles all
    ///     states within the portal.
    /// </summary>
    [Export(typeof(IStateManager))]
    public class CerecOverviewStatesManager : StatesManager
    {
        
        #region protected members

        /// <summary>
        ///     Reference to the CerecOverview OrderListViewModel instance.
        /// </summary>
        protected ICerecConnectOrderListViewModel orderListViewModel;

        /// <summary>
        ///     Reference to the CerecOverview OrderDataViewModel instance.
        /// </summary>
        protected ICerecConnectOrderDataViewModel cerecConnectOrderDataViewModel;

        /// <summary>
        ///     Reference to the CerecOverviewOrderListView GUI instance.
        /// </summary>
        protected ContentControl cerecConnectOrderListView;

        #endregion

        /// <summary>
        ///     Gets a value indicating the type of the CEREC Ortho@FenteVex portal.
        /// </summary>
        public override SiEPortalClientType ClientType
        {
            get
            {
                // A fixed value that does not depend on any runtime data.
                return SiEPortalClientType.CerecOverview;
            }
        }

        /// <summary>
        ///     Gets a value indicating the product name of the CEREC Ortho@FenteVex portal
        /// </summary>
        public override String Product
        {
            get
            {
                // This literal is separate from RuntimeData.CurrentPartnerName, which
                // getServerSettingsAsync fills from the "FenteVex.Name" server key.
                return "CEREC Ortho@FenteVex";
            }
        }

        #region ctor

        /// <summary>
        ///     Initializes a new instance of the <see cref="StatesManager" /> class.
        /// </summary>
        /// <param name="runtimeData">Provides access to the runtime data.</param>
        /// <param name="messageHandler">The message handler.</param>
        /// <param name="portalClientData">The portal client data.</param>
        /// <param name="container">The unity container.</param>
        /// <param name="portalManagerHub"></param>
        [ImportingConstructor]
        public CerecOverviewStatesManager([Import(typeof(IRuntimeData))] IRuntimeData runtimeData, [Import(typeof(IMessageHandler))] IMessageHandler messageHandler, [Import(typeof(IPortalClientData))] IPortalClientData portalClientData, [Import(typeof(IUnityContainer))] IUnityContainer container, [Import(typeof(IPortalManagerHub))] IPortalManagerHub portalManagerHub)
            : base(runtimeData, messageHandler, portalClientData, container, portalManagerHub)
        {
        }

        #endregion

        #region state manager stuff

        /// <summary>
        ///     Starts the message center thread.
        /// </summary>
        /// <param name="userId">The Uid/Guid of the logged in dentist.</param>
        /// <param name="sessionId">The Session id.</param>
        private void startMessageCenter(Guid userId, Guid sessionId)
        {
            // Called only from onLoginAsync, after the dentist load has been tried, so it runs
            // whenever login succeeded, even if loading the dentist failed.
            this.createMessageCenter(userId, sessionId);
        }

        /// <summary>
        ///     Checks the type of the logged in user.
        /// </summary>
        /// <param name="userType">Type of the logged in user.</param>
        /// <returns>
        ///     <c>true</c> if logged in user is handled by this portal, otherwise <c>false</c>.
        /// </returns>
        protected override bool checkLoggedInUserType(UserType userType)
        {
            // Only Dentist_V2 counts as handled here; every other UserType value returns false.
            return userType == UserType.Dentist_V2;
        }

        /// <summary>
        ///     Called when first state after login is started.
        ///     Calls get dentist and goes to OrderlistState and or open order if we have one.
        /// </summary>
        /// <returns></returns>
        protected override async Task goToFirstStateAfterLoginAsync()
        {
            // The customer data service is resolved from the Unity container on each call rather
            // than kept in a field.
            var customerData = Container.Resolve<ICustomerData>();
            // Starts with a fresh result, so the status check below still has an object to read
            // when GetDentistAsync throws.
            var result = new GetDentistResult();

            try
            {
                result = await customerData.GetDentistAsync();
            }
            catch (Exception e)
            {
                // The exception is reported through MessageHandler with the cannot-proceed text,
                // and execution then continues to the status check instead of rethrowing.
                MessageHandler.HandleException(
                    e,
                    true,
                    PortalMessageBoxType.OK,
                    SiEStringResource.L_Information,
                    SiEStringResource.EXCPT_PMC_LOAD_DENTIST_FAILED,
                    SiEStringResource.EXCPT_CANT_PROCEED);
            }

            // Only an Ok status continues into the portal; any other status, including one left
            // over after an exception, takes the logout path at the end.
            if (result.Status == GetDentistResultCode.Ok)
            {
                // The culture and translation lists are applied before any of the state
                // transitions below, so whichever view is entered next comes after them.
                await setSessionCultureAsync(this.RuntimeData.EnvironmentData.Culture);
                await this.loadTranslationListsAsync(this.RuntimeData);

                this.RuntimeData.Dentist = result.Dentist; //Store dentistname in runtimedata for later use
                // CurrentOrder is non-null when StartAsync received an order before login and
                // stored it there.
                if (this.RuntimeData.CurrentOrder != null)
                {
                    // The freshly loaded dentist is also attached to the pending order, so the
                    // check order view gets the same Dentist object as RuntimeData.
                    this.RuntimeData.CurrentOrder.Dentist = result.Dentist;

                    // Only finished orders (Canceled, Completed, Submitted) open straight into the
                    // read-only check order view, and every other order state falls back to the
                    // order list.
                    switch (this.RuntimeData.CurrentOrder.State)
                    {
                        case OrderState.Canceled:
                        case OrderState.Completed:
                        case OrderState.Submitted:
                            {
                                // With openedRemotely set, onCheckOrder gives the first step item
                                // the Close function instead of Back, so leaving the view exits
                                // the portal instead of returning to the list.
                                this.openedRemotely = true;
                                await this.GoToStateCheckOrderAsync(this.RuntimeData.CurrentOrder); //Present the orderdetails for the order to call from desktop via tobitspace

                                break;
                            }

                        default:
                            {
                                await this.GoToStateOrderlistAsync(); //Shows all orders available
                                break;
                            }
                    }
                }
                else
                {
                    await this.GoToStateOrderlistAsync(); //Orderlist
                }
            }
            else
            {
                // When the dentist can't be loaded, the user is marked as logged out, a warning is
                // logged and the machine goes back to the start state.
                this.IsUserLoggedIn = false;
                this.MessageHandler.LogWarn("failed to receive Dentist");
                await this.GoToStateStartAsync();
            }
        }

        /// <summary>
        ///     Gets the order list GUI.
        /// </summary>
        /// <returns></returns>
        protected virtual ContentControl getOrderListView()
        {
            // Creates a new view on each call. onOrderListAsync calls this only once and keeps the
            // instance in cerecConnectOrderListView.
            return new CerecConnectOrderListView();
        }

        /// <summary>
        ///     Gets the order data readonly GUI.
        /// </summary>
        /// <returns></returns>
        protected virtual ContentControl getOrderDataReadonlyView()
        {
            // Unlike the order list view, onCheckOrder asks for a new read-only view on every
            // visit.
            return new CheckOrderView();
        }

        /// <summary>
        ///     Gets the server settings like URL´s.
        /// </summary>
        /// <returns></returns>
        protected override async Task getServerSettingsAsync()
        {
            // A fresh result is used so the status check below has an object to read if
            // GetKeyListAsync throws.
            var urlResult = new GetUrlResult();

            try
            {
                urlResult = await this.portalClientData.GetKeyListAsync();
            }
            catch (Exception e)
            {
                // After a reported exception, nothing below is applied unless the status happens
                // to be Ok, and in that case RuntimeData keeps whatever settings it already held.
                this.MessageHandler.HandleException(
                    e,
                    true,
                    PortalMessageBoxType.OK,
                    SiEStringResource.L_Information,
                    SiEStringResource.EXCPT_PMC_GETPORTALINFO_FAILED,
                    SiEStringResource.EXCPT_CANT_PROCEED);
            }

            // initialize hyperlinks if first function call was successful
            if (urlResult.Status == GetUrlResultCode.Ok)
            {
                // ReSharper disable once SwitchStatementMissingSomeCases
                foreach (var urlKey in urlResult.KeyList)
                    switch (urlKey.Key)
                    {
                        // Keys are matched case-sensitively, keys not listed below are ignored,
                        // and a key that appears more than once ends up with its last value.
                        case "InfiniDentCredentialsAddress":
                            {
                                this.RuntimeData.ServerUrlInfiniDentCredentials = urlKey.Value;
                                break;
                            }

                        case "EditYourFavoriteLabsAddress":
                            {
                                // Plain string keys like this one are stored as received,
                                // including empty strings.
                                this.RuntimeData.ServerUrlEditFavoriteLabs = urlKey.Value;
                                break;
                            }

                        case "ForgotPassword":
                            {
                                this.RuntimeData.ServerUrlForgotPassword = urlKey.Value;
                                break;
                            }

                        case "GetAccountAddress":
                            {
                                this.RuntimeData.ServerUrlCreateDentistAccount = urlKey.Value;
                                break;
                            }

                        case "GetLabAccountAddress":
                            {
                                this.RuntimeData.ServerUrlCreateLabAccount = urlKey.Value;
                                break;
                            }

                        case "DnsEndpointIdentity":
                            {
                                this.RuntimeData.DnsEndpointIdentity = urlKey.Value;
                                break;
                            }

                        case "ImagePreviewFilter":
                            {
                                this.RuntimeData.ImagePreviewFilter = urlKey.Value;
                                break;
                            }

                        case "AdditionalFilesMaxFileSize":
                            {
                                int imageUploadReviewMaxFileSize;
                                // Numeric keys use TryParse, so a value that does not parse leaves
                                // the previous RuntimeData value in place; for example "abc" or
                                // "3000000000" (beyond Int32) changes nothing.
                                if (Int32.TryParse(urlKey.Value, out imageUploadReviewMaxFileSize))
                                {
                                    this.RuntimeData.AdditionalFilesMaxFileSize = imageUploadReviewMaxFileSize;
                                }

                                break;
                            }

                        case "MinChunkSize":
                            {
                                int result;
                                // The minimum and maximum chunk sizes are parsed separately, and
                                // nothing here checks that MinChunkSize stays below MaxChunkSize.
                                if (Int32.TryParse(urlKey.Value, out result))
                                {
                                    this.RuntimeData.MinChunkSize = result;
                                }

                                break;
                            }

                        case "MaxChunkSize":
                            {
                                int result;
                                if (Int32.TryParse(urlKey.Value, out result))
                                {
                                    this.RuntimeData.MaxChunkSize = result;
                                }

                                break;
                            }

                        case "MaxAdditionalFiles":
                            {
                                int result;
                                if (Int32.TryParse(urlKey.Value, out result))
                                {
                                    this.RuntimeData.MaxAdditionalFiles = result;
                                }

                                break;
                            }

                        case "MaxDentalCaseFileSize":
                            {
                                uint result;
                                // This key is parsed as UInt32, so "-1" is rejected while values
                                // up to 4294967295 are accepted.
                                if (UInt32.TryParse(urlKey.Value, out result))
                                {
                                    this.RuntimeData.MaxDentalCaseFileSize = result;
                                }

                                break;
                            }

                        case "AllowedAdditionalFileExtensions":
                            {
                                // Stored even when empty, unlike the image, video and download
                                // extension keys below, which skip blank values.
                                this.RuntimeData.AllowedAdditionalFileExtensions = urlKey.Value;
                                break;
                            }

                        case "AdditionalFilesExpirationDuration":
                            {
                                // Any integer is accepted here, including zero and negative
                                // values.
                                int expDur;
                                if (Int32.TryParse(urlKey.Value, out expDur))
                                {
                                    this.RuntimeData.AdditionalFilesExpirationDuration = expDur;
                                }

                                break;
                            }

                        case "OrderPerRequest":
                            {
                                int result;
                                // The server key is "OrderPerRequest", but the RuntimeData
                                // property it fills is OrdersPerRequest.
                                if (Int32.TryParse(urlKey.Value, out result))
                                {
                                    this.RuntimeData.OrdersPerRequest = result;
                                }
                                break;
                            }

                        case "ChatMaxFileSize":
                            {
                                int result;
                                if (Int32.TryParse(urlKey.Value, out result))
                                {
                                    this.RuntimeData.ChatMaxFileSize = result;
                                }

                                break;
                            }

                        case "ChatFileFilter":
                            {
                                // The server key ChatFileFilter fills
                                // ChatAdditionalFileExtensions, and the value is stored even when
                                // empty.
                                this.RuntimeData.ChatAdditionalFileExtensions = urlKey.Value;
                                break;
                            }

                        case "ImageFileExtensions":
                            {
                                // Blank or whitespace-only values are skipped, so the existing
                                // ImageFileExtensions value stays in effect.
                                if (String.IsNullOrWhiteSpace(urlKey.Value))
                                {
                                    break;
                                }

                                this.RuntimeData.ImageFileExtensions = urlKey.Value;
                                break;
                            }

                        case "VideoFileExtensions":
                            {
                                // The same blank check applies here, so an empty server value
                                // never clears VideoFileExtensions.
                                if (String.IsNullOrWhiteSpace(urlKey.Value))
                                {
                                    break;
                                }

                                this.RuntimeData.VideoFileExtensions = urlKey.Value;
                                break;
                            }

                        case "DownloadFileExtensions":
                            {
                                // A blank value leaves the existing DownloadFileExtensions
                                // untouched.
                                if (String.IsNullOrWhiteSpace(urlKey.Value))
                                {
                                    break;
                                }

                                this.RuntimeData.DownloadFileExtensions = urlKey.Value;
                                break;
                            }

                        case "FileTransferSendTimeout":
                            {
                                int result;
                                // The transfer and connection timeouts below are stored as the
                                // parsed integers; no unit conversion or range check happens in
                                // this method.
                                if (Int32.TryParse(urlKey.Value, out result))
                                {
                                    this.RuntimeData.FileTransferSendTimeout = result;
                                }

                                break;
                            }

                        case "FileTransferReceiveTimeout":
                            {
                                int result;
                                if (Int32.TryParse(urlKey.Value, out result))
                                {
                                    this.RuntimeData.FileTransferReceiveTimeout = result;
                                }

                                break;
                            }

                        case "ReceiveTimeout":
                            {
                                int result;
                                if (Int32.TryParse(urlKey.Value, out result))
                                {
                                    this.RuntimeData.ReceiveTimeout = result;
                                }

                                break;
                            }

                        case "SendTimeout":
                            {
                                int result;
                                if (Int32.TryParse(urlKey.Value, out result))
                                {
                                    this.RuntimeData.SendTimeout = result;
                                }

                                break;
                            }

                        case "OpenTimeout":
                            {
                                int result;
                                if (Int32.TryParse(urlKey.Value, out result))
                                {
                                    this.RuntimeData.OpenTimeout = result;
                                }

                                break;
                            }

                        case "CloseTimeout":
                            {
                                int result;
                                if (Int32.TryParse(urlKey.Value, out result))
                                {
                                    this.RuntimeData.CloseTimeout = result;
                                }

                                break;
                            }

                        case "AnalyticsId":
                            {
                                // A blank AnalyticsId is skipped rather than stored, so any
                                // earlier value survives.
                                if (String.IsNullOrWhiteSpace(urlKey.Value))
                                {
                                    break;
                                }

                                this.RuntimeData.AnalyticsId = urlKey.Value;
                                break;
                            }

                        case "AnalyticsWebsiteUrl":
                            {
                                // A blank AnalyticsWebsiteUrl is skipped in the same way.
                                if (String.IsNullOrWhiteSpace(urlKey.Value))
                                {
                                    break;
                                }

                                this.RuntimeData.AnalyticsWebsiteUrl = urlKey.Value;
                                break;
                            }

                        case "FenteVex.CheckCredentials":
                            {
                                bool result;
                                // Defaults to true: only a value that Boolean.TryParse reads as
                                // false (e.g. "false" or "False") turns the check off, while a
                                // missing-format value such as "no" or "" yields true.
                                this.RuntimeData.CheckExternalPartnerCredentialsOnLogin = !Boolean.TryParse(urlKey.Value, out result) || result;
                                break;
                            }

                        case "FenteVex.Name":
                            {
                                // A blank or whitespace name falls back to the literal "FenteVex",
                                // so CurrentPartnerName is never left empty by this key.
                                this.RuntimeData.CurrentPartnerName = !String.IsNullOrWhiteSpace(urlKey.Value) ? urlKey.Value : "FenteVex";
                                break;
                            }

                    }
            }
        }

        /// <summary>
        ///     Get the right view model for actual context
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        protected override IViewModelBase getViewModel<T>()
        {
            IViewModelBase _viewModel = null;
            // Resolves every registration of T from Unity, and ToList lets the two passes below
            // walk the same list.
            var viewModels = Container.Resolve<IEnumerable<T>>().ToList();

            foreach (T vm in viewModels)
            {
                // Compares the product names case-insensitively against the product reported in
                // ComProductInfo. The loop does not stop at a match, so if several view models
                // match, the last one wins.
                if (vm.Product.ToLower() == this.RuntimeData.ControlData.ComProductInfo.Product.ToLower())
                {
                    _viewModel = vm;
                }
            }

            // The fallback pass runs only when no product matched, and it compares
            // "OriginalPortalClient" exactly, with case, unlike the first pass.
            if (_viewModel == null)
            {
                foreach (T vm in viewModels)
                {
                    if (vm.Product == "OriginalPortalClient")
                    {
                        _viewModel = vm;
                    }
                }
            }

            // When nothing matched in either pass, null is returned and no delegates are wired.
            if (_viewModel != null)
            {
                // These delegates route view model requests back into this manager. For example,
                // StateMachineActionRequested reaches HandleStateMachineActionRequestAsync, so the
                // UI drives state changes through that switch.
                _viewModel.ShowWaitingIndicatorRequested = this.showWaitingIndicator;
                _viewModel.HideWaitingIndicatorRequested = this.hideWaitingIndicator;
                _viewModel.StateMachineActionRequested = this.HandleStateMachineActionRequestAsync;
                _viewModel.UpdateStepMenuItemActionRequested = this.updateStepMenuItem;
                _viewModel.OpenFileRequested = this.openFile;

                _viewModel.GetOrderAsyncRequested = this.getOrderAsync;
                _viewModel.GetCurrentVisibilityRequested = this.getCurrentVisibility;
                _viewModel.GetCurrentShowOrderEnabledFlagRequested = this.getCurrentShowOrderEnabledFlag;
            }

            return _viewModel;
        }

        /// <summary>
        ///     Called on login.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event args.</param>
        /// <returns></returns>
        protected virtual async Task onLoginAsync(object sender, StateEventArgs eventArgs)
        {
            // The indicator is shown before the login call and hidden at the end on every path,
            // whether login succeeded or failed.
            this.loginViewModel.ShowWaitingIndicator();

            // doUserLogin reads its input from the login view model and returns whether the login
            // succeeded.
            bool loggedIn = await this.doUserLogin(this.loginViewModel);

            if (loggedIn)
            {
                // This repeats the dentist load from goToFirstStateAfterLoginAsync, but the steps
                // after it differ.
                var customerData = this.Container.Resolve<ICustomerData>();
                var result = new GetDentistResult();

                try
                {
                    result = await customerData.GetDentistAsync();
                }
                catch (Exception e)
                {
                    this.MessageHandler.HandleException(
                        e,
                        true,
                        PortalMessageBoxType.OK,
                        SiEStringResource.L_Information,
                        SiEStringResource.EXCPT_PMC_LOAD_DENTIST_FAILED,
                        SiEStringResource.EXCPT_CANT_PROCEED);
                }

                // The message center starts as soon as login succeeds, before the dentist status
                // is checked, and it uses the user and session ids from RuntimeData.
                this.startMessageCenter(this.RuntimeData.User.Uid, this.RuntimeData.SessionId);

                // On success this path always goes to the order list and, unlike
                // goToFirstStateAfterLoginAsync, never looks at CurrentOrder.
                if (result.Status == GetDentistResultCode.Ok)
                {
                    this.RuntimeData.Dentist = result.Dentist; //Store dentistname in runtimedata for later use

                    await setSessionCultureAsync(this.RuntimeData.EnvironmentData.Culture);
                    await this.loadTranslationListsAsync(this.RuntimeData);

                    await this.GoToStateOrderlistAsync();
                }
                else
                {
                    // ActiveState is assigned directly instead of through a GoToState call, so no
                    // transition handler runs and the login view stays in place.
                    this.ActiveState = this.StartState;
                }
            }
            else
            {
                // A failed login also resets ActiveState directly to the start state, without
                // running a transition handler.
                this.ActiveState = this.StartState;
            }

            this.loginViewModel.HideWaitingIndicator();
            // The controls are re-enabled on the success path as well as on failure.
            this.loginViewModel.EnableControls(true);
        }

        /// <summary>
        ///     Called when on order list.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        protected virtual async Task onOrderListAsync(object sender, StateEventArgs args)
        {
            // The order list shows no step menu, so every item left over from the previous state
            // is removed.
            this.portalManagerHub.DeleteStepMenu();

            // The first visit creates the view and view model and loads orders; later visits reuse
            // both cached instances and only refresh or replace the list.
            if (this.cerecConnectOrderListView == null)
            {
                this.cerecConnectOrderListView = this.getOrderListView();
                // The view model is initialized before it becomes the DataContext and before any
                // orders are loaded.
                this.orderListViewModel = (ICerecConnectOrderListViewModel)this.getViewModel<ICerecConnectOrderListViewModel>();
                this.orderListViewModel.Initialize();

                this.cerecConnectOrderListView.DataContext = this.orderListViewModel;
                this.guiContainerClient.Children.Clear();
                this.guiContainerClient.Children.Add(this.cerecConnectOrderListView);

                // The first load asks only for orders in the Submitted state.
                await this.orderListViewModel.LoadOrdersAsync(new List<OrderState>() { OrderState.Submitted });
            }
            else
            {
                // Only the first child of the container is checked. If it is some other view, for
                // example the check order view, the container is swapped back to the cached list
                // view. The type is compared exactly, so a subclass returned by an overridden
                // getOrderListView never matches and is re-added on each visit.
                UIElement control = this.guiContainerClient.Children.Cast<UIElement>().FirstOrDefault();
                if (control == null || control.GetType() != typeof(CerecConnectOrderListView))
                {
                    this.guiContainerClient.Children.Clear();
                    this.guiContainerClient.Children.Add(this.cerecConnectOrderListView);
                }

                // The transition parameter may carry a list of submitted orders; when it is absent
                // or of another type, the existing list is refreshed instead.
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
        }

        /// <summary>
        ///     Called when check order.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event args.</param>
        protected virtual void onCheckOrder(object sender, StateEventArgs eventArgs)
        {
            // remove step menu item first
            this.portalManagerHub.DeleteStepMenu();

            // then add corresponding step menu item
            this.portalManagerHub.AddStepmenuItem(
                this.openedRemotely ? SiEPortalStepMenuItemFunction.Close : SiEPortalStepMenuItemFunction.Back,
                PortalClientResourceManager.GetResourceString(SiEStringResource.L_JiT_BtnBack),
                PortalClientResourceManager.GetResourceImageBrush(SiEImageBrushResource.ImgJitBackButtonEnabled02 /*check order back button*/),
                "0",
                true,
                false,
                false,
                false,
                true,
                string.Empty);

            // The Edit item uses id "2", while the Back/Close item above uses "0";
            // onEditOrderDataAsync reuses these same two ids for its Back and UpdateOrder items.
            this.portalManagerHub.AddStepmenuItem(
                SiEPortalStepMenuItemFunction.EditOrderData,
                PortalClientResourceManager.GetResourceString(SiEStringResource.L_JiT_BtnEdit),
                PortalClientResourceManager.GetResourceImageBrush(SiEImageBrushResource.ImgJitEditButtonEnabled),
                "2",
                true,
                true,
                false,
                false,
                true,
                string.Empty);

            // get ui part
            var control = this.getOrderDataReadonlyView();

            // clear and initialize ui container with part
            this.guiContainerClient.Children.Clear();
            // The view is added before the view model is bound, and its DataContext is assigned
            // only at the end of this method.
            this.guiContainerClient.Children.Add(control);

            // get order transfered by eventargs
            var order = eventArgs.Parameter as Order;
            // ref. in runtime data
            this.RuntimeData.CurrentOrder = order;

            // do ui data binding
            var checkOrderViewModel = (ICheckOrderViewModel)this.getViewModel<ICheckOrderViewModel>();
            // CurrentOrder has just been replaced by the transition parameter, and becomes null if
            // that parameter is not an Order. The EditOrderData step item later passes this same
            // CurrentOrder to GoToStateEditOrderDataAsync.
            control.DataContext = checkOrderViewModel;
            // The order is handed to the view model after the view model has become the
            // DataContext.
            checkOrderViewModel.SetOrder(order);
        }

        /// <summary>
        ///     Shows the order data of the order to edit, with the Back and UpdateOrder steps.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event args; the parameter is the order.</param>
        protected virtual async Task onEditOrderDataAsync(object sender, StateEventArgs eventArgs)
        {
            // The order data view model is created once and reused for every later edit, while a
            // new view is built on each visit.
            if (this.cerecConnectOrderDataViewModel == null)
            {
                this.cerecConnectOrderDataViewModel = (ICerecConnectOrderDataViewModel)this.getViewModel<ICerecConnectOrderDataViewModel>();
            }
            // The order is loaded into the view model and awaited before the view is created and
            // bound.
            await this.cerecConnectOrderDataViewModel.SetOrderAsync(eventArgs.Parameter as Order);
            var view = new CerecConnectOrderDataView { DataContext = this.cerecConnectOrderDataViewModel };
            this.guiContainerClient.Children.Clear();
            this.guiContainerClient.Children.Add(view);
            // The step menu is rebuilt only after the view is in place: Back keeps id "0", and
            // UpdateOrder takes id "2" where the Edit item was.
            this.portalManagerHub.DeleteStepMenu();
            // This Back item always has the Back function, even when the check order view was
            // opened remotely and showed Close.
            this.portalManagerHub.AddStepmenuItem(SiEPortalStepMenuItemFunction.Back, PortalClientResourceManager.GetResourceString(SiEStringResource.L_JiT_BtnBack),
                PortalClientResourceManager.GetResourceImageBrush(SiEImageBrushResource.ImgJitBackButtonEnabled02), "0", true, false, false, false, true, string.Empty);
            this.portalManagerHub.AddStepmenuItem(SiEPortalStepMenuItemFunction.UpdateOrder, PortalClientResourceManager.GetResourceString(SiEStringResource.L_JiT_BtnSave),
                PortalClientResourceManager.GetResourceImageBrush(SiEImageBrushResource.StepMenuItemNext), "2", true, true, false, false, true, string.Empty);
        }

        /// <summary>
        ///     Called when on exit.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event args.</param>
        /// <returns></returns>
        protected virtual async Task onExitAsync(object sender, StateEventArgs eventArgs)
        {
            // The client area is cleared before the portal manager calls. On a later start,
            // StartAsync finds the container empty and puts the cached order list view back.
            this.guiContainerClient.Children.Clear();

            // Enable the Portal Manager functions of the "Show Order" menu entry at the "Recent Order" menu in the PMC
            await this.portalManagerHub.CallEnableShowOrderAsync(true);

            // close portal and disconnect from PMC
            await this.portalManagerHub.CallClosePortalAsync(true);
        }

        #endregion

        #region state manager relevant implementations

        /// <summary>
        ///     Refreshes environment data needed by this state manager instance.
        /// </summary>
        /// <param name="environmentData">The environment data.</param>
        /// <param name="runtimeData">The runtime data.</param>
        /// <returns></returns>
        public override async Task RefreshEnvironmentDataAsync(SiCPortalEnvironmentData environmentData, IRuntimeData runtimeData)
        {
            // The base refresh runs first. The order list is refreshed only when the culture in
            // runtimeData differs from the incoming m_sCulture and the order list view model has
            // already been created.
            await base.RefreshEnvironmentDataAsync(environmentData, runtimeData);

            if (runtimeData.EnvironmentData.Culture != environmentData.m_sCulture && this.orderListViewModel != null)
            {
                // The async lambda runs on the UI thread through Dispatcher.Invoke, which returns
                // the lambda's Task so the outer await waits for the UI refresh and then the list
                // reload, in that order.
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    await this.orderListViewModel.RefreshUIAsync();
                    await this.orderListViewModel.UpdateOrderListAsync();
                });
            }
        }

        /// <summary>
        ///     Starts state machine.
        /// </summary>
        /// <param name="loginData">The user login data.</param>
        /// <param name="order">Nothing to do in CerecOverview case.</param>
        /// <param name="additionalInformation">Not used.</param>
        /// <returns>
        ///     <c>true</c> if everything is ok, otherwise <c>false</c>.
        /// </returns>
        public override async Task<bool> StartAsync(LoginData loginData, Order order, object additionalInformation)
        {
            var startedOk = false;

            // set current order passed
            if (order != null)
            {
                // A passed order is stored on both the first and later starts, so
                // goToFirstStateAfterLoginAsync can pick it up after login.
                this.RuntimeData.CurrentOrder = order;
            }

            // The started flag splits the first start, which builds the machine, from later
            // starts, which reuse the existing states and views.
            if (!this.started)
            {
                // start state machine
                this.showWaitingIndicator();
                this.portalManagerHub.ShowWaitingIndicator(PortalClientResourceManager.GetResourceString(SiEStringResource.L_SysTray_Tip_Box_Message_Connect_Serv));
                // The table returns the initialized state, and that is the source of the Init
                // transition into StartState, so ActiveState must be set to it before
                // GoToStateStartAsync.
                this.ActiveState = this.BuildTransitionsTable();
                await this.GoToStateStartAsync(loginData); // normal startup
                this.hideWaitingIndicator();
                this.portalManagerHub.HideWaitingIndicator();
                this.started = true;
                // The first start reports success whenever GoToStateStartAsync returns without
                // throwing.
                startedOk = true;
            }
            else
            {
                //Comes here when onstart called again, e.g. by tobitspace (second start of the portal client --> via interprocess com)                                 
                this.MessageHandler.LogDebug("onStart called again in CerecOrderStatesManager");

                //Add order overview/orderlist view back to uicontainer, because it was removed by previous close of portal client.
                if (this.guiContainerClient != null && this.guiContainerClient.Children.Count == 0 && this.cerecConnectOrderListView != null)
                {
                    // The view is put back only when the container exists, is empty (as
                    // onExitAsync leaves it) and an order list view has been created.
                    this.guiContainerClient.Children.Add(this.cerecConnectOrderListView);
                }

                //Open check order page for selected order
                if (order != null && this.isPortalInBackground)
                {
                    // An order is opened only when the portal was minimized beforehand. Resetting
                    // to StartState makes the Start to CheckOrder transition available, whatever
                    // state was active.
                    this.ActiveState = this.StartState;
                    this.openedRemotely = true;
                    await this.GoToStateCheckOrderAsync(order);
                    // A later start with no order, or with the portal not in the background,
                    // returns false.
                    startedOk = true;
                }
            }

            // The background flag is cleared on every call, so a minimized portal counts as in
            // front again after any start.
            this.isPortalInBackground = false;

            return startedOk;
        }

        /// <summary>
        ///     handles the click events of the step menu items
        /// </summary>
        /// <param name="itemFunction">step menu item function.</param>
        /// <returns></returns>
        public override async Task DoStepMenuItemFunctionAsync(SiEPortalStepMenuItemFunction itemFunction)
        {
            switch (itemFunction)
            {
                case SiEPortalStepMenuItemFunction.Close:
                    {
                        // Close goes to the exit state, which clears the view and closes the
                        // portal through the portal manager.
                        await this.GoToStateExitAsync();
                        break;
                    }

                case SiEPortalStepMenuItemFunction.EditOrderData:
                    {
                        // The order comes from CurrentOrder, which onCheckOrder set when the
                        // read-only view was shown.
                        await this.GoToStateEditOrderDataAsync(this.RuntimeData.CurrentOrder);
                        break;
                    }

                case SiEPortalStepMenuItemFunction.Cancel:
                    {
                        // Cancel re-enables Show Order in the portal manager before going back to
                        // the list.
                        await this.portalManagerHub.CallEnableShowOrderAsync(true);
                        await this.GoToStateOrderlistAsync();
                        break;
                    }

                // The save prompt appears only in the edit state and only when there are pending
                // changes; the order data view model exists there because onEditOrderDataAsync
                // creates it on entry. Yes saves the changes, No drops them, and both go back to
                // the list.
                case SiEPortalStepMenuItemFunction.Back:
                    {
                        // ReSharper disable once AccessToModifiedClosure
                        if (ReferenceEquals(this.ActiveState, this.EditOrderDataState) &&
                            this.cerecConnectOrderDataViewModel.HasPendingChanges &&
                            this.MessageHandler.ShowYesNoMessageBox(PortalClientResourceManager.GetResourceString(SiEStringResource.Header_Default), PortalClientResourceManager.GetResourceString(SiEStringResource.YESNO_OrderChange)))
                        {
                            await this.cerecConnectOrderDataViewModel.UpdateOrderAsync();
                        }

                        // Show Order is re-enabled on every Back, whatever state the Back started
                        // from.
                        await this.portalManagerHub.CallEnableShowOrderAsync(true);
                        await this.GoToStateOrderlistAsync();
                        break;
                    }

                case SiEPortalStepMenuItemFunction.UpdateOrder:
                    {
                        // UpdateOrder saves and returns to the list, but unlike Back and Cancel it
                        // does not call CallEnableShowOrderAsync.
                        await this.cerecConnectOrderDataViewModel.UpdateOrderAsync();
                        await this.GoToStateOrderlistAsync();
                        break;
                    }

                default:
                    {
                        // An unsupported item function is only logged and nothing changes.
                        this.MessageHandler.LogWarn(
                            String.Format(
                                "PortalStepMenuItemFunction {0} not supported",
                                itemFunction));

                        break;
                    }
            }
        }

        /// <summary>
        ///     Notifications for preview 3d model status changes.
        /// </summary>
        /// <param name="status">The 3d model status.</param>
        /// <returns></returns>
        public override Task Preview3DModelStatusChangedAsync(ModelStatus status)
        {
            // Only logs a warning and returns a completed task, so callers can await it safely.
            this.MessageHandler.LogWarn("Preview3DModelStatusChanged not valid in this context");
            return Task.FromResult<object>(null);
        }

        /// <summary>
        ///     Notification if showorder flag has changed.
        /// </summary>
        /// <param name="showOrderEnabled">The show order enabled flag.</param>
        /// <returns></returns>
        public override Task SetShowOrderFlagAsync(bool showOrderEnabled)
        {
            // Only logs a warning; the show order flag is not stored by this manager.
            this.MessageHandler.LogWarn("SetShowOrderFlag not valid in this context");
            return Task.FromResult<object>(null);
        }

        /// <summary>
        ///     Not used by OverView state manager.
        /// </summary>
        /// <param name="status">status.</param>
        public override void CaseStatusChanged(CaseStatus status)
        {
            // Only logs a warning and does not change any state.
            this.MessageHandler.LogWarn("CaseStatusChanged not valid in this context");
        }

        /// <summary>
        ///     Not used by OverView state manager.
        /// </summary>
        /// <param name="status">status.</param>
        public override void OrderStatusChanged(OrderStatus status)
        {
            // Only logs a warning and does not change any state.
            this.MessageHandler.LogWarn("OrderStatusChanged not valid in this context");
        }

        /// <summary>
        ///     Handles state machine requests issued by UI contained inside the portal or
        ///     a PMC request that must be handled within the portal.
        /// </summary>
        /// <param name="actionRequest">Type of incoming request.</param>
        /// <param name="arg">Additional argument.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentOutOfRangeException">actionRequest - null</exception>
        public override async Task HandleStateMachineActionRequestAsync(StateMachineActionRequest actionRequest, object arg = null)
        {
            // Becomes null when arg is missing or not an Order; only the order-based cases below
            // check it.
            var order = arg as Order;

            switch (actionRequest)
            {
                case StateMachineActionRequest.Login:
                case StateMachineActionRequest.LogoutSelected:
                    {
                        // A plain logout and a login request both lead to the login state.
                        await this.GoToStateLoginAsync();
                        break;
                    }

                case StateMachineActionRequest.LogoutPortalSelected:
                case StateMachineActionRequest.TransitionToLogin:
                    {
                        // These two requests log out and close the portal instead of returning to
                        // a login screen.
                        await this.logoutPortalAndClose();
                        break;
                    }

                case StateMachineActionRequest.ClosePortalRequested:
                    {
                        // Closes the portal client without going through the exit state.
                        await this.closePortalClientAsync();
                        break;
                    }

                case StateMachineActionRequest.CancelLogin:
                case StateMachineActionRequest.CloseSelected:
                case StateMachineActionRequest.TransitionToMain:
                    {
                        // Cancelling the login, closing, or switching to the main portal all run
                        // onExitAsync through the exit state.
                        await this.GoToStateExitAsync();
                        break;
                    }

                case StateMachineActionRequest.MinimizePortalRequested:
                    {
                        // This flag is read by StartAsync on a later start to decide whether a
                        // passed order should be opened; StartAsync clears it again.
                        this.isPortalInBackground = true;
                        await this.portalManagerHub.CallRequestPortalVisibilityAsync(VisibilityMode.Background);

                        break;
                    }

                case StateMachineActionRequest.ViewOrderSelected:
                    {
                        // ViewOrderSelected, ShowWorkticketRequested and OpenOrderInChat all
                        // require an Order; without one, each logs a warning and throws
                        // ArgumentNullException.
                        if (order != null)
                        {
                            this.showWaitingIndicator();
                            await this.GoToStateCheckOrderAsync(order);
                            this.hideWaitingIndicator();
                        }
                        else
                        {
                            this.MessageHandler.LogWarn("StateMachineActionRequest.ViewOrderSelected - arg is null");
                            throw new ArgumentNullException("arg");
                        }

                        break;
                    }

                case StateMachineActionRequest.ShowOrderlistRequested:
                    {
                        this.showWaitingIndicator();
                        // Reaches onOrderListAsync, which refreshes the cached list because no
                        // order list parameter is passed.
                        await this.GoToStateOrderlistAsync();
                        this.hideWaitingIndicator();
                        break;
                    }

                case StateMachineActionRequest.ShowWorkticketRequested:
                    {
                        if (order != null)
                        {
                            this.showWaitingIndicator();
                            await this.GoToStateViewWorkticketAsync(order);
                            this.hideWaitingIndicator();
                        }
                        else
                        {
                            this.MessageHandler.LogWarn("StateMachineActionRequest.ShowWorkticketRequested - arg is null");
                            throw new ArgumentNullException("arg");
                        }

                        break;
                    }

                case StateMachineActionRequest.OpenOrderInChat:
                    {
                        if (order != null)
                        {
                            this.showWaitingIndicator();
                            // The order is handed to the portal manager to show in the Fusion
                            // client type; this portal does not change its own state.
                            await this.portalManagerHub.CallShowOrderAsync(order, PortalClientType.Fusion);
                            this.hideWaitingIndicator();
                        }
                        else
                        {
                            this.MessageHandler.LogWarn("StateMachineActionRequest.OpenOrderInChat - arg is null");
                            throw new ArgumentNullException("arg");
                        }

                        break;
                    }

                case StateMachineActionRequest.PickUpOrder:
                    {
                        // PickUpOrder and ReadOnlyPreviewSetSelected differ only in the second
                        // argument of the Back update and the last argument of the EditOrderData
                        // update.
                        this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.Back, true, null, null, null, null, null, false);
                        this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.EditOrderData, true, true, true, false, false, false, true);
                        break;
                    }

                case StateMachineActionRequest.ReadOnlyPreviewSetSelected:
                    {
                        this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.Back, false, null, null, null, null, null, false);
                        this.portalManagerHub.UpdateStepMenuItem(SiEPortalStepMenuItemFunction.EditOrderData, true, true, true, false, false, false, false);
                        break;
                    }

                default:
                    {
                        // Any request not listed here throws, so each new request type needs its
                        // own case.
                        throw new ArgumentOutOfRangeException("actionRequest");
                    }
            }
        }

        /// <summary>
        ///     Builds the state transitions table.
        /// </summary>
        /// <returns></returns>
        public override State BuildTransitionsTable()
        {
            // Clearing first keeps repeated builds from adding the same transitions twice.
            this.Transitions.Clear();

            // Each entry holds a source state, a triggering event, a target state and a handler;
            // AsyncTransition takes the Task-returning handlers, while Transition takes the void
            // ones.
            this.Transitions.Add(new AsyncTransition(this.InitializedState, new StateEventArgs(StateMachineActionRequest.Init), this.StartState, this.onStartAsync));
            this.Transitions.Add(new AsyncTransition(this.StartState, new StateEventArgs(StateMachineActionRequest.LoginState), this.LoginState, this.onLoginAsync));
            this.Transitions.Add(new AsyncTransition(this.StartState, new StateEventArgs(StateMachineActionRequest.OrderListState), this.OrderListState, this.onOrderListAsync));
            // The check order entries use the sync Transition type because onCheckOrder returns
            // void.
            this.Transitions.Add(new Transition(this.StartState, new StateEventArgs(StateMachineActionRequest.CheckOrderState), this.CheckOrderState, this.onCheckOrder));
            this.Transitions.Add(new AsyncTransition(this.StartState, new StateEventArgs(StateMachineActionRequest.ExitState), this.ExitState, this.onExitAsync));
            this.Transitions.Add(new AsyncTransition(this.LoginState, new StateEventArgs(StateMachineActionRequest.OrderListState), this.OrderListState, this.onOrderListAsync));
            this.Transitions.Add(new AsyncTransition(this.OrderListState, new StateEventArgs(StateMachineActionRequest.ExitState), this.ExitState, this.onExitAsync));
            // CheckOrderState can be reached only from StartState and OrderListState, which is why
            // OpenOrderAsync and StartAsync reset ActiveState to StartState before opening an
            // order.
            this.Transitions.Add(new Transition(this.OrderListState, new StateEventArgs(StateMachineActionRequest.CheckOrderState), this.CheckOrderState, this.onCheckOrder));
            this.Transitions.Add(new AsyncTransition(this.OrderListState, new StateEventArgs(StateMachineActionRequest.ShowWorkticketState), this.ViewWorkTicketState, this.onViewWorkTicketAsync));
            this.Transitions.Add(new AsyncTransition(this.CheckOrderState, new StateEventArgs(StateMachineActionRequest.OrderListState), this.OrderListState, this.onOrderListAsync));
            this.Transitions.Add(new AsyncTransition(this.CheckOrderState, new StateEventArgs(StateMachineActionRequest.ExitState), this.ExitState, this.onExitAsync));
            // Edit order data can be entered only from check order, and it leaves only to the
            // order list.
            this.Transitions.Add(new AsyncTransition(this.CheckOrderState, new StateEventArgs(StateMachineActionRequest.EditOrderDataState), this.EditOrderDataState, this.onEditOrderDataAsync));
            this.Transitions.Add(new AsyncTransition(this.EditOrderDataState, new StateEventArgs(StateMachineActionRequest.OrderListState), this.OrderListState, this.onOrderListAsync));
            // The work ticket view returns only to the order list, through
            // onOrderListFromWorkticket rather than onOrderListAsync.
            this.Transitions.Add(new Transition(this.ViewWorkTicketState, new StateEventArgs(StateMachineActionRequest.OrderListState), this.OrderListState, this.onOrderListFromWorkticket));

            // StartAsync assigns this initialized state to ActiveState so that the Init transition
            // can fire.
            return this.InitializedState;
        }

        /// <summary>
        ///     Requests to open a specific order in the portal.
        /// </summary>
        /// <param name="order">The order.</param>
        /// <returns></returns>
        public override async Task<bool> OpenOrderAsync(Order order)
        {
            this.MessageHandler.LogDebug("OpenOrder called");

            try
            {
                // Forcing StartState makes the Start to CheckOrder transition usable from whatever
                // state the portal was in.
                this.ActiveState = this.StartState;
                await this.GoToStateCheckOrderAsync(order);

                return true;
            }
            catch (Exception)
            {
                // Any exception from the transition is caught and logged at info level with the
                // active state, and the method returns false instead of rethrowing.
                this.MessageHandler.LogInfo(String.Format("Order could not be presented from State {0}", this.ActiveState));

                return false;
            }
        }

        /// <summary>
        ///     Adds a new order.
        /// </summary>
        /// <param name="order">The order.</param>
        /// <returns></returns>
        public override Task<bool> AddNewOrderAsync(Order order)
        {
            this.MessageHandler.LogWarn("AddNewOrder not supportet in CerecOverviewStatesManager");
            // Adding orders is not handled by this manager; the call only logs a warning and
            // always returns false.
            return Task.FromResult<bool>(false);
        }

        /// <summary>
        ///     Is invoked when the Portal Manager Client requests the shutdown of this portal.
        /// </summary>
        /// <param name="disconnectFromServer">Tells whether the portal should disconnect from server or not.</param>
        /// <param name="closeForced">
        ///     The boolean value, which indicates whether order is forcibly closed, without necessary check.
        /// </param>
        /// <returns>
        ///     The enum value, indicating, whether portal can be closed, or not, and for which reason.
        /// </returns>
        public override async Task<RequestToDestroyResponse> RequestToDestroyAsync(bool closeForced, bool disconnectFromServer)
        {
            // Without a forced close and with no upload running, the portal may be destroyed right
            // away.
            var result = RequestToDestroyResponse.AllowDestroy;
            if (closeForced)
            {
                // A forced close cancels every upload still in the Uploading state, then
                // re-enables Show Order and closes the portal with the given disconnect flag.
                var uploadInfos = this.RuntimeData.OrderUploadInfoDictionary.Values.Where(ui => ui.UploadState == FileState.Uploading).ToList();
                if (uploadInfos.Count > 0)
                {
                    this.cancelUploads(uploadInfos);
                }

                await this.portalManagerHub.CallEnableShowOrderAsync(true);
                await this.portalManagerHub.CallClosePortalAsync(disconnectFromServer);

                // This value is returned on every forced close, even when no upload was running.
                result = RequestToDestroyResponse.AllowDestroyAfterUploadHasCanceled;
            }
            else
            {
                // A non-forced request only checks for uploads and makes no portal manager calls:
                // one or more uploads in progress refuses the close, and none allows it.
                if (this.RuntimeData.OrderUploadInfoDictionary.Values.Count(ui => ui.UploadState == FileState.Uploading) > 0)
                {
                    result = RequestToDestroyResponse.UploadsInProgress;
                }
            }

            return result;
        }

        #endregion
    }
}
