/*
 * Adapts the shared ortho state manager to one partner client. MEF creates it through the
 * importing constructor and registers it as an IStateManager. Server settings handled in
 * mapServerSettingsToRuntimeData set two properties: a flag that turns on an extra
 * external-credential check at login, and the partner name shown in its warning. For the VIPBoxOM
 * client type, initializeLoginViewModel hooks that check into the login view model, and the check
 * rewrites the login status from the service reply. Other overrides change step-menu states, swap
 * in ortho view models and build the order-data screen.
 */
using Microsoft.Practices.Unity;
using Evvovik.DentalPortal.Server.Interface;
using Evvovik.DentalPortal.Server.WebService.SoapService;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.GoogleAnalytics;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Results;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using Evvovik.PortalClient.Domain.StateMachine;
using Evvovik.PortalClient.Domain.StateMachine.Interface;
using Evvovik.PortalClient.InfrastructureService.StateMachine;
using Evvovik.PortalClient.NavigationService.ViewModels.Interfaces;
using Evvovik.PortalClient.FenteVex.ViewModels;
using Evvovik.PortalClient.FenteVex.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using PortalMessageBoxType = Evvovik.PortalClient.Domain.Model.Enum.MessageBoxEnums.PortalMessageBoxType;

namespace Evvovik.PortalClient.FenteVex.StatesManagers
{
    [Export(typeof(IStateManager))]
    public class OrthoStatesManager : Evvovik.PortalClient.InfrastructureService.OrthoStatesManager
    {
        #region members

        /// <summary>
        /// Stays false, so the check is skipped and only logged, until the server sends the
        /// CheckCredentials key. Once the key arrives, any value that does not parse as false turns
        /// the check on.
        /// </summary>
        protected bool CheckExternalPartnerCredentialsOnLogin { get; set; }

        /// <summary>
        /// Null until the server's Name key arrives. The credential warning formats this into its
        /// text, and string.Format turns a null argument into an empty string.
        /// </summary>
        protected string CurrentPartnerName { get; set; }

        #endregion members

        #region properties

        /// <summary>
        /// A fixed product identifier that replaces the base value.
        /// </summary>
        public override string Product
        {
            get
            {
                return "CEREC Ortho@FenteVex";
            }
        }

        #endregion properties

        #region constructor

        [ImportingConstructor]
        public OrthoStatesManager(
            [Import(typeof(IRuntimeData))] IRuntimeData runtimeData,
            [Import(typeof(IMessageHandler))] IMessageHandler messageHandler,
            [Import(typeof(IPortalClientData))] IPortalClientData portalClientData,
            [Import(typeof(IUnityContainer))] IUnityContainer container,
            [Import(typeof(IPortalManagerHub))] IPortalManagerHub portalManagerHub)
            : base(runtimeData, messageHandler, portalClientData, container, portalManagerHub)
        {
            // Replaces the base class's client-type list, so this manager covers exactly these two
            // portal client types.
            clientTypes = new List<SiCommonPortalInterface.SiEPortalClientType>() { SiCommonPortalInterface.SiEPortalClientType.VIPBoxOM, SiCommonPortalInterface.SiEPortalClientType.FenteVex };
        }

        #endregion constructor

        #region overrides

        public override async Task HandleStateMachineActionRequestAsync(StateMachineActionRequest actionRequest, object arg = null)
        {
            // Only these two requests get partner-specific menu states; every other request goes
            // to the base handler unchanged.
            switch (actionRequest)
            {
                case StateMachineActionRequest.ShowLoginOnly:
                    // With no user logged in, user management keeps settings enabled, and the cart
                    // entry stays hidden but can be logged into.
                    portalManagerHub.UpdateStepMenuItem(
                        SiCommonPortalInterface.SiEPortalStepMenuItemFunction.UserManagement,
                        loginEnabled: true,
                        loginVisible: true,
                        registrationEnabled: true,
                        registrationVisible: false,
                        changeUserEnabled: false,
                        changeUserVisible: false,
                        settingsEnabled: true,
                        tutorialText: null,
                        tutorialPageId: null);
                    portalManagerHub.UpdateStepMenuItem(
                        SiCommonPortalInterface.SiEPortalStepMenuItemFunction.CartOrders,
                        loginEnabled: true,
                        loginVisible: false,
                        registrationEnabled: true,
                        registrationVisible: false,
                        changeUserEnabled: false,
                        changeUserVisible: false,
                        settingsEnabled: false,
                        tutorialText: null,
                        tutorialPageId: null);
                    break;

                case StateMachineActionRequest.LoginOk:
                    // After a good login, settings under user management are disabled. The cart
                    // entry also loses its login flag, unlike the ShowLoginOnly case.
                    portalManagerHub.UpdateStepMenuItem(
                        SiCommonPortalInterface.SiEPortalStepMenuItemFunction.UserManagement,
                        loginEnabled: true,
                        loginVisible: true,
                        registrationEnabled: true,
                        registrationVisible: false,
                        changeUserEnabled: false,
                        changeUserVisible: false,
                        settingsEnabled: false,
                        tutorialText: null,
                        tutorialPageId: null);
                    portalManagerHub.UpdateStepMenuItem(
                        SiCommonPortalInterface.SiEPortalStepMenuItemFunction.CartOrders,
                        loginEnabled: false,
                        loginVisible: false,
                        registrationEnabled: true,
                        registrationVisible: false,
                        changeUserEnabled: false,
                        changeUserVisible: false,
                        settingsEnabled: false,
                        tutorialText: null,
                        tutorialPageId: null);
                    break;

                default:
                    await base.HandleStateMachineActionRequestAsync(actionRequest, arg);
                    break;
            }//switch
        }

        protected override ILoginViewModel initializeLoginViewModel()
        {
            var loginViewModel = base.initializeLoginViewModel();
            // Only the VIPBoxOM client type gets the extra check. Other client types, the partner
            // type included, keep the base login flow.
            if (RuntimeData.ClientType == PortalClientType.VIPBoxOM)
            {
                loginViewModel.CheckUserCredentialsAsync = CheckUserCredentialsAsync;
            }
            return loginViewModel;
        }

        /// <summary>
        /// Runs after a login result exists and can downgrade its status. The same object is
        /// changed in place and returned, so callers see the new Status.
        /// </summary>
        protected async Task<UserLoginResult> CheckUserCredentialsAsync(UserLoginResult userLoginResult)
        {
            if (CheckExternalPartnerCredentialsOnLogin)
            {
                // Resolves the authentication service from the Unity container on each call
                // instead of holding one.
                var authenticationService = Container.Resolve<SiIAuthenticationAsync>();
                // The session id and user Uid come from the login that just succeeded; the
                // credential name is a fixed literal.
                var result = await authenticationService.CheckExistingExternalCredentialsAsync(userLoginResult.SessionId, userLoginResult.User.Uid, "Align");

                // Builds a pipe-separated detail string, for example "SessionId = 42 | Uid = 7 |
                // credentialName = … | result = CheckValid | ". This string goes to the message
                // handler along with the error.
                var resultInfo = new StringBuilder();
                resultInfo.AppendFormat("SessionId = {0} | ", userLoginResult.SessionId);
                resultInfo.AppendFormat("Uid = {0} | ", userLoginResult.User.Uid);
                resultInfo.Append("credentialName = Align | ");
                resultInfo.AppendFormat("result = {0} | ", result.Status);

                switch (result.Status)
                {
                    // A database failure turns the login into Unspecified, and the user sees the
                    // unknown-error dialog.
                    case CheckExistingExternalCredentialsResultCode.DatabaseAccessError:
                        await MessageHandler.HandleResultUnknownErrorAsync(PortalClientResourceManager.SiEStringResource.TitleLogin, true, false, false, resultInfo.ToString());
                        userLoginResult.Status = UserLoginResultCode.Unspecified;
                        break;

                    case CheckExistingExternalCredentialsResultCode.UserDoesNotExistInDatabase:
                        await MessageHandler.HandleResultUnknownAsync(PortalClientResourceManager.SiEStringResource.TitleLogin, true, false, false, resultInfo.ToString());
                        userLoginResult.Status = UserLoginResultCode.LoginNok;
                        break;

                    case CheckExistingExternalCredentialsResultCode.CredentialDoesNotExistForUser:
                        // This branch shows the message box synchronously, unlike the other
                        // awaited handlers. CurrentPartnerName fills the resource string's
                        // placeholder.
                        MessageHandler.ShowMessageBox(PortalClientResourceManager.Instance.GetResourceString(PortalClientResourceManager.SiEStringResource.InformationHeader),
                            string.Format(PortalClientResourceManager.Instance.GetResourceString(PortalClientResourceManager.SiEStringResource.MsgNotAddedExternalUser), CurrentPartnerName),
                            PortalMessageBoxType.Exclamation);
                        // Puts this status on the result so that a missing partner credential does
                        // not count as a plain success.
                        userLoginResult.Status = UserLoginResultCode.SecurityDongleChallengeResponseOrEntryOfNewPasswordRequired;
                        break;

                    // A valid check, like any code not listed here, leaves the status the base
                    // login produced.
                    case CheckExistingExternalCredentialsResultCode.CheckValid:
                        break;

                    case CheckExistingExternalCredentialsResultCode.WrongCredentialsForUser:
                        await MessageHandler.HandleResultInvalidSessionAsync(PortalClientResourceManager.SiEStringResource.TitleLogin, false, resultInfo.ToString());
                        userLoginResult.Status = UserLoginResultCode.SessionInvalid;
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // Runs when the server disabled the check or never sent the key.
                MessageHandler.LogInfo("Check of external partner credentials disabled for FenteVex. Credentials not checked.");
            }
            return userLoginResult;
        }

        #region internals

        protected override T getViewModel<T>()
        {
            // IsAssignableFrom is true when T is IOrthoOrderDataViewModel or a type it derives
            // from, object included. Requests for such types get the concrete ortho view model.
            // This branch is tested first, so it wins if T also matches the next branch.
            if (typeof(T).IsAssignableFrom(typeof(IOrthoOrderDataViewModel)))
            {
                // Casting through object is needed because C# cannot convert a concrete type
                // directly to an unconstrained T.
                return (T)(object)base.getViewModel<OrthoOrderDataViewModel>();
            }
            else if (typeof(T).IsAssignableFrom(typeof(ICerecConnectOrderListViewModel)))
            {
                var viewModel = base.getViewModel<ICerecConnectOrderListViewModel>();
                // Hides the cart button on the order list view model before it is handed out.
                viewModel.IsCartOrdersButtonVisible = false;
                return (T)(object)viewModel;
            }

            return base.getViewModel<T>();
        }

        protected override void mapServerSettingsToRuntimeData(GetUrlResult result)
        {
            // Base mapping runs first, then the two partner keys are read from the same key list.
            // Keys this class does not know are ignored.
            base.mapServerSettingsToRuntimeData(result);

            foreach (var keyValue in result.KeyList)
            {
                switch (keyValue.Key)
                {
                    case "FenteVex.CheckCredentials":
                        bool checkValue;
                        // Examples: "false" parses, so the flag is false; "True" gives true; "yes"
                        // fails to parse, so the flag is true. If the key repeats, the last value
                        // wins.
                        CheckExternalPartnerCredentialsOnLogin = !bool.TryParse(keyValue.Value, out checkValue) || checkValue;
                        break;

                    case "FenteVex.Name":
                        // Blank or whitespace values fall back to the default partner name.
                        CurrentPartnerName = string.IsNullOrWhiteSpace(keyValue.Value) ? "FenteVex" : keyValue.Value;
                        break;
                }//switch
            }//foreach
        }

        protected override async Task onCreateOrderDataAsync(object sender, StateEventArgs args)
        {
            portalManagerHub.UpdateStepMenuItem(
                SiCommonPortalInterface.SiEPortalStepMenuItemFunction.CreateOrderData,
                loginEnabled: false,
                loginVisible: false,
                registrationEnabled: true,
                registrationVisible: false,
                changeUserEnabled: false,
                changeUserVisible: false,
                settingsEnabled: false,
                tutorialText: null,
                tutorialPageId: null);

            // The view model is created once and reused on later visits to this state.
            if (orderDataViewModel == null)
            {
                orderDataViewModel = (IOrderDataViewModel)this.getViewModel<IOrthoOrderDataViewModel>();
            }

            var order = args.Parameter as Order;
            // A different order is loaded into the view model. Passing the order already shown
            // only revalidates it, so edits already made stay in place.
            if (orderDataViewModel.CurrentOrder != order)
            {
                if (!order.ReturnDate.HasValue)
                {
                    // A missing return date defaults to today's date, with the time part zeroed,
                    // before the order is loaded.
                    order.ReturnDate = DateTime.Now.Date;
                }
                await orderDataViewModel.SetOrderAsync(order);
            }
            else
            {
                await orderDataViewModel.ValidateOrderDataAsync();
            }

            // getEnterOrderDataView returns a new view each time, so this handler is attached to a
            // fresh instance on every visit.
            var viewContainer = getEnterOrderDataView();
            viewContainer.DataContext = orderDataViewModel;
            viewContainer.IsVisibleChanged +=
                (view, e) =>
                {
                    // Acts only on a change from visible to hidden. It then stops pending file
                    // downloads so they do not keep running after the user leaves the screen.
                    if (e.OldValue != null && e.NewValue != null && (bool)e.OldValue &&
                        !(bool)e.NewValue)
                    {
                        orderDataViewModel.CancelFileDownloads();
                    }
                };

            // Clearing first leaves the order-data view as the only child of the client area.
            guiContainerClient.Children.Clear();
            guiContainerClient.Children.Add(viewContainer);

            // Rebuilds the step menu from scratch with Back, user management and cart entries,
            // keyed "0" to "2".
            portalManagerHub.DeleteStepMenu();
            portalManagerHub.AddStepmenuItem(SiCommonPortalInterface.SiEPortalStepMenuItemFunction.Back,
                                             PortalClientResourceManager.Instance.GetResourceString(PortalClientResourceManager.SiEStringResource.MenuEnterPatientData),
                                             PortalClientResourceManager.GetResourceImageBrush(PortalClientResourceManager.SiEImageBrushResource.back),
                                             "0",
                                             true, false, false, false, true);
            portalManagerHub.AddStepmenuItem(SiCommonPortalInterface.SiEPortalStepMenuItemFunction.UserManagement,
                                             PortalClientResourceManager.Instance.GetResourceString(PortalClientResourceManager.SiEStringResource.TitleUserOverview),
                                             PortalClientResourceManager.GetResourceImageBrush(PortalClientResourceManager.SiEImageBrushResource.LoginIconSmall),
                                             "1",
                                             true, false, false, true, true);
            portalManagerHub.AddStepmenuItem(SiCommonPortalInterface.SiEPortalStepMenuItemFunction.CartOrders,
                                             PortalClientResourceManager.Instance.GetResourceString(PortalClientResourceManager.SiEStringResource.MenuOrders),
                                             PortalClientResourceManager.GetResourceImageBrush(PortalClientResourceManager.SiEImageBrushResource.cart),
                                             "2", false, false, false, false, true);

            // Records the view with analytics after the screen and menu are in place.
            AnalyticsHelper.TrackView("CreateOrderData");
        }

        protected override ContentControl getEnterOrderDataView()
        {
            // Returns the ortho-specific order-data view in place of the base view.
            return new OrthoOrderDataView();
        }

        #endregion internals

        #endregion overrides
    }
}
