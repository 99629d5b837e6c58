/*
 * Logs a user in against the remote authentication service and turns the service's status code
 * into user-facing messages and log entries for the logon view. The one override calls the
 * service, maps the reply to a domain result with AutoMapper, and builds a masked parameter string
 * that every handler call receives. On a successful login it can also ask the service whether
 * credentials for the external partner exist, depending on a flag in the runtime data. Its answer
 * can downgrade the returned status. The constructor's service client and message handler are kept
 * here and also passed to the base repository.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using AutoMapper;
using Evvovik.DentalPortal.Server.Interface;
using Evvovik.DentalPortal.Server.WebService.SoapService;
using Evvovik.PortalClient.DataService.Repository.Interface;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Results;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using AuthenticationRepositoryBase= Evvovik.PortalClient.DataService.Repository.AuthenticationRepository;

namespace Evvovik.PortalClient.FenteVex.Repository
{
    /// <summary>
    /// Replaces only the crypted login of the base repository; other members come from the base
    /// class.
    /// </summary>
    public class AuthenticationRepository : AuthenticationRepositoryBase, IAuthenticationRepository
    {
        /// <summary>
        /// Kept here as well as in the base so the override can make the login call and the
        /// external credential check itself.
        /// </summary>
        private readonly SiIAuthenticationAsync authenticationWcfClient;
        private readonly IMessageHandler messageHandler;
        /// <summary>
        /// Supplies the flag that turns the external credential check on and the partner name shown
        /// when credentials are missing.
        /// </summary>
        private readonly IRuntimeData runtimeData;

        /// <summary>
        /// The client and handler go to the base constructor and are also stored in this class's
        /// own fields; the runtime data is used only by this class.
        /// </summary>
        public AuthenticationRepository(
            SiIAuthenticationAsync authenticationWcfClient, 
            IMessageHandler messageHandler, 
            IRuntimeData runtimeData) : base(authenticationWcfClient, messageHandler)
        {
            this.authenticationWcfClient = authenticationWcfClient;
            this.messageHandler = messageHandler;
            this.runtimeData = runtimeData;
        }

        /// <summary>
        /// Returns the mapped login result, whose Status may be replaced when the external
        /// credential check fails; for the non-Ok codes the status is returned as mapped, after its
        /// message has been handled.
        /// </summary>
        public override async Task<UserLoginResult> CryptedUserLoginAsync(Guid sessionId, string username, string cryptedPassword)
        {
            // The password arrives already encrypted and is forwarded unchanged with the session
            // id and username.
            var result = await authenticationWcfClient.CryptedUserLoginAsync(sessionId, username, cryptedPassword);
            // Uses AutoMapper's static Mapper, so a map from the service result type to
            // UserLoginResult must already be configured.
            var userLoginResult = Mapper.Map<UserLoginResult>(result);

            // Builds one diagnostic string, such as "username = anna | cryptedPassword = *** |
            // result = ... | ", that is passed to each handler call below.
            var message = new StringBuilder();
            message.AppendFormat("username = {0} | ", username);
            // The encrypted password is replaced by a fixed mask so it never reaches the message
            // text.
            message.AppendFormat("cryptedPassword = {0} | ", "***");
            // Formats the result through its ToString, so the text depends on how UserLoginResult
            // renders itself.
            message.AppendFormat("result = {0} | ", userLoginResult);

            var param = message.ToString();

            // Status values without a case here raise no message and are returned unchanged.
            switch (userLoginResult.Status)
            {
                // A rejection is reported through the unknown-error handler.
                case UserLoginResultCode.Rejected:
                    await
                        messageHandler.HandleResultUnknownErrorAsync(PortalClientResourceManager.SiEStringResource.LogonView,
                                                                     true, false, false, param);
                    break;
                case UserLoginResultCode.Unknown:
                    await
                        messageHandler.HandleResultUnknownAsync(PortalClientResourceManager.SiEStringResource.LogonView,
                                                                true, false, false, param);
                    break;
                case UserLoginResultCode.Ok:
                    // Success is reported before the external check runs, so a later failure of
                    // that check follows an already handled success message.
                    messageHandler.HandleResultSuccessful(PortalClientResourceManager.SiEStringResource.LogonView, param);

                    // When the flag is false the login stays Ok without any partner check.
                    if (runtimeData.CheckExternalPartnerCredentialsOnLogin)
                    {
                        // Asks the service, for the logged-in user's Uid and the fixed partner key
                        // "FenteVex", whether stored partner credentials exist.
                        wsCheckExistingExternalCredentialsResult checkExistingExternalCredentialsResult =
                            await authenticationWcfClient.CheckExistingExternalCredentialsAsync(sessionId, userLoginResult.User.Uid, "FenteVex");

                        switch (checkExistingExternalCredentialsResult.Status)
                        {
                            case CheckExistingExternalCredentialsResultCode.Unknown:
                                await messageHandler.HandleResultUnknownAsync(
                                    PortalClientResourceManager.SiEStringResource.LogonView, true, false, false, param);
                                // Downgrades the login to Unknown so the caller treats it as
                                // failed even though the first call succeeded.
                                userLoginResult.Status = UserLoginResultCode.Unknown;
                                break;

                            case CheckExistingExternalCredentialsResultCode.UnknownError:
                                await messageHandler.HandleResultUnknownErrorAsync(
                                    PortalClientResourceManager.SiEStringResource.LogonView, true, false, false, param);
                                // A failed check becomes a Rejected login.
                                userLoginResult.Status = UserLoginResultCode.Rejected;
                                break;

                            case CheckExistingExternalCredentialsResultCode.NotExisting:
                                // Shows an error box whose text is the partner-credential resource
                                // string with the current partner name filled in.
                                messageHandler.ShowMessageBox(
                                    PortalClientResourceManager.GetResourceString(PortalClientResourceManager.SiEStringResource.Error),
                                    string.Format(
                                        PortalClientResourceManager.GetResourceString(PortalClientResourceManager
                                                                                          .SiEStringResource
                                                                                          .ERRSpecifyCredentialForExternalPartner),
                                        runtimeData.CurrentPartnerName),
                                    Evvovik.PortalClient.Domain.Model.Enum.MessageBoxEnums.PortalMessageBoxType.Error);
                                // Uses a status value that exists only for this case, so the
                                // caller can tell missing partner credentials apart from other
                                // failures.
                                userLoginResult.Status = UserLoginResultCode.NotExistingExternalPartnerCredentials;
                                break;

                            // Credentials exist, so the status stays Ok.
                            case CheckExistingExternalCredentialsResultCode.Existing:
                                break;

                            // An invalid session during the check is handled like one from the
                            // login call and ends in the InvalidSessionId status.
                            case CheckExistingExternalCredentialsResultCode.InvalidSessionId:
                                await messageHandler.HandleResultInvalidSessionAsync(
                                    PortalClientResourceManager.SiEStringResource.LogonView, false, param);
                                userLoginResult.Status = UserLoginResultCode.InvalidSessionId;
                                break;
                        }
                    }
                    else
                    {
                        // Written to the log only; the user sees no message.
                        messageHandler.LogInfo("Check of external partner credentials disabled for FenteVex. Credentials not checked.");
                    }

                    break;
                // Same handler and arguments as the invalid-session case of the external check.
                case UserLoginResultCode.InvalidSessionId:
                    await
                        messageHandler.HandleResultInvalidSessionAsync(PortalClientResourceManager.SiEStringResource.LogonView,
                                                                       false, param);
                    break;
                // This case and those below differ only in the resource string passed to the
                // generic message handler, with the same flags and parameter string.
                case UserLoginResultCode.CredentialsIncorrect:
                    await
                        messageHandler.HandleResultMessageAsync(PortalClientResourceManager.SiEStringResource.LogonView,
                                                                PortalClientResourceManager.SiEStringResource.InfoCredentialsIncorrect,
                                                                true, false, param: param);
                    break;
                case UserLoginResultCode.MissingSessionId:
                    await
                        messageHandler.HandleResultMessageAsync(PortalClientResourceManager.SiEStringResource.LogonView,
                                                                PortalClientResourceManager.SiEStringResource.InfoSessionIsInvalid, 
                                                                true, false, param: param);
                    break;
                case UserLoginResultCode.MissingUsername:
                    await
                        messageHandler.HandleResultMessageAsync(PortalClientResourceManager.SiEStringResource.LogonView,
                                                                PortalClientResourceManager.SiEStringResource.InfoUsernameMissing, 
                                                                true, false, param: param);
                    break;
                case UserLoginResultCode.MissingPassword:
                    await
                        messageHandler.HandleResultMessageAsync(PortalClientResourceManager.SiEStringResource.LogonView,
                                                                PortalClientResourceManager.SiEStringResource.InfoPasswordMissing, 
                                                                true, false, param: param);
                    break;
                case UserLoginResultCode.MissingDentalPortalNr:
                    await
                        messageHandler.HandleResultMessageAsync(PortalClientResourceManager.SiEStringResource.LogonView,
                                                                PortalClientResourceManager.SiEStringResource.InfoMissingDentalPortalNr,
                                                                true, false, param: param);
                    break;
                case UserLoginResultCode.UserNotActive:
                    await
                        messageHandler.HandleResultMessageAsync(PortalClientResourceManager.SiEStringResource.LogonView,
                                                                PortalClientResourceManager.SiEStringResource.InfoUserNotActive,
                                                                true, false, param: param);
                    break;
                case UserLoginResultCode.UserNotExisting:
                    await
                        messageHandler.HandleResultMessageAsync(PortalClientResourceManager.SiEStringResource.LogonView,
                                                                PortalClientResourceManager.SiEStringResource.InfoUserNotExisting, 
                                                                true, false, param: param);
                    break;
                case UserLoginResultCode.ValidUser:
                    await
                        messageHandler.HandleResultMessageAsync(PortalClientResourceManager.SiEStringResource.LogonView,
                                                                PortalClientResourceManager.SiEStringResource.InfoValidUser, 
                                                                true, false, param: param);
                    break;
                case UserLoginResultCode.MissingAllCredentials:
                    await
                        messageHandler.HandleResultMessageAsync(PortalClientResourceManager.SiEStringResource.LogonView,
                                                                PortalClientResourceManager.SiEStringResource.ErrLogonMissingAllCredentials, 
                                                                true, false, param: param);
                    break;
                // Kept apart from MissingAllCredentials so the message can also mention the
                // invalid session.
                case UserLoginResultCode.MissingAllCredentialsInvalidSession:
                    await
                        messageHandler.HandleResultMessageAsync(PortalClientResourceManager.SiEStringResource.LogonView,
                                                                PortalClientResourceManager.SiEStringResource.ERRLogonMissingAllCredentialsInvalidSession, 
                                                                true, false, param: param);
                    break;
            }

            // The same object returned by the mapper, with its Status changed only by the external
            // credential check.
            return userLoginResult;
        }
    }
}
