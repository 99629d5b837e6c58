/*
 * Adds the ortho lab lookup on top of the base order repository, using the same WCF client and
 * message handler that are passed to the base constructor. The lookup fetches the web service
 * result, maps it to the domain result type through the shared AutoMapper wrapper, and hands the
 * status code to the matching message handler call. It then returns the mapped result as it is.
 * Every handled status is reported under the same retrieving-receivers resource with a context
 * string built from the result.
 */
#region

using System;
using System.Threading.Tasks;
using Evvovik.DentalPortal.Server.Interface;
using Evvovik.DentalPortal.Server.WebService.SoapService;
using Evvovik.PortalClient.DataService.RuntimeData.Mapping;
using Evvovik.PortalClient.DataService.Repository;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Results;
using static Evvovik.PortalClient.Domain.PortalClientResourceManager;
using Evvovik.PortalClient.FenteVex.Repository.Interfaces;

#endregion

namespace Evvovik.PortalClient.FenteVex.Repository
{
    public class OrthoOrderRepository : CerecConnectOrderRepository, IOrthoOrderRepository
    {
        #region fields

        /// <summary>
        /// A separate reference to the proxy given to the base constructor, so this class can call
        /// the ortho-specific service operation itself.
        /// </summary>
        private readonly SiICerecConnectOrderAsync      orderWcfClient;
        private readonly IMessageHandler                messageHandler;

        #endregion

        #region construction

        /// <param name="cerecConnectOrderWcfClient"><see cref="SiICerecConnectOrderAsync"/> - The WCF web proxy client object for the web service call.</param>
        /// <param name="messageHandler"><see cref="IMessageHandler"/> - The message handler.</param>
        public OrthoOrderRepository(SiICerecConnectOrderAsync cerecConnectOrderWcfClient, IMessageHandler messageHandler) : base(cerecConnectOrderWcfClient, messageHandler)
        {
            this.orderWcfClient = cerecConnectOrderWcfClient;
            this.messageHandler = messageHandler;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Virtual, so a subclass can replace the whole lookup; sessionId and labIdentifier are
        /// forwarded to the proxy unchanged.
        /// </summary>
        public virtual async Task<GetFavoriteReceiversSelectListResult> GetOrthoLabsSelectListAsync(Guid sessionId, string labIdentifier)
        {
            wsGetFavoriteLabsSelectListResult               wsResult;
            GetFavoriteReceiversSelectListResult            result;

            // The web service call is awaited first, so mapping and status handling run only after
            // it completes. This method has no try/catch, so an exception from the proxy leaves it
            // before any handler is called.
            wsResult        = await this.orderWcfClient.GetOrthoLabsSelectListAsync(sessionId, labIdentifier);
            result          = AutoMapperWrapper.Mapper.Map<GetFavoriteReceiversSelectListResult>(wsResult);

            // Context string passed to each handler call below; result is formatted through its
            // ToString.
            string customKey = string.Format
                ("no parameters | result = {0} | ", result);

            switch (result.Status)
            {
                case GetFavoriteLabsResultCode.Successful:
                    // Success is the only branch reported without an await; each other listed code
                    // awaits an asynchronous handler.
                    this.messageHandler.HandleResultSuccessful(SiEStringResource.RetrievingReceivers, customKey);
                    break;

                case GetFavoriteLabsResultCode.InsufficientPermission:
                    await this.messageHandler.HandleResultInsufficientPermissionAsync(SiEStringResource.RetrievingReceivers, logMessage:true, showMessageBox:true, customKey:customKey);
                    break;

                case GetFavoriteLabsResultCode.Failed:
                    await this.messageHandler.HandleResultFailedAsync(SiEStringResource.RetrievingReceivers, SiEStringResource.ErrorRetrievingDataFromServer, logFailure:true, updateHealthState:true, logType:LogType.Intern, continueOnIllegalSession:true, showMessageBox:true, customKey: customKey);
                    break;

                case GetFavoriteLabsResultCode.InvalidSession:
                    await this.messageHandler.HandleResultInvalidSessionAsync(SiEStringResource.RetrievingReceivers, continueOnCapturedContext:true, customKey);
                    break;

                case GetFavoriteLabsResultCode.Unknown:
                    await this.messageHandler.HandleResultUnknownAsync(SiEStringResource.RetrievingReceivers, logFailure:true, updateHealthState:true, showMessageBox:true, customKey: customKey);
                    break;

                case GetFavoriteLabsResultCode.UnknownError:
                    await this.messageHandler.HandleResultUnknownErrorAsync(SiEStringResource.RetrievingReceivers, logFailure:true, updateHealthState:true, showMessageBox:true, customKey:customKey);
                    break;

                // do nothing
                default:
                    // A status not listed here gets no handler call, and the result is still
                    // returned.
                    break;
            }

            // The mapped result is returned whatever its status, so callers must check Status
            // before using the list.
            return result;
        }

        #endregion
    }
}
