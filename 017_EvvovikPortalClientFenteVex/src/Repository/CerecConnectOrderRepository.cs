/*
 * Extends the data-service order repository with one call that asks the service client for a lab
 * select list. It maps the reply to the client-side result type with the static AutoMapper Mapper
 * and reports the status through the message handler before returning it. The constructor keeps
 * its client and handler and also hands them to the base class, because this subclass calls them
 * directly.
 */
using Evvovik.DentalPortal.Server.Interface;
using Evvovik.DentalPortal.Server.WebService.SoapService;
using Evvovik.PortalClient.DataService.Repository;
using Evvovik.PortalClient.DataService.Repository.Interface;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Results;
using System;
using System.Threading.Tasks;
using AutoMapper;
using static Evvovik.PortalClient.Domain.PortalClientResourceManager;

namespace Evvovik.PortalClient.FenteVex.Repository
{
    public class CerecConnectOrderRepository : DataService.Repository.CerecConnectOrderRepository,
        ICerecConnectOrderRepository
    {
        private readonly SiICerecConnectOrderAsync cerecConnectOrderWcfClient;
        private readonly IMessageHandler messageHandler;

        public CerecConnectOrderRepository(SiICerecConnectOrderAsync cerecConnectOrderWcfClient, IMessageHandler messageHandler) : base(cerecConnectOrderWcfClient, messageHandler)
        {
            this.cerecConnectOrderWcfClient = cerecConnectOrderWcfClient;
            this.messageHandler = messageHandler;
        }

        public virtual async Task<GetFavoriteLabsSelectListResult> GetOrthoLabsSelectListAsync(Guid sessionId, string labIdentifier)
        {
            // Awaited without a try block, so an exception from the service call reaches the
            // caller and no handler runs.
            var wsResult = await cerecConnectOrderWcfClient.GetOrthoLabsSelectListAsync(sessionId, labIdentifier);
            var getFavoriteLabsSelectListResult = Mapper.Map<GetFavoriteLabsSelectListResult>(wsResult);

            // Every handler below gets this string, which embeds the mapped result's ToString
            // output.
            var debugInfo = $"no parameters | result = {getFavoriteLabsSelectListResult}" + " | ";

            // Each status is routed to its own handler with the same message text. Only Successful
            // is handled synchronously, and a status outside these six cases gets no handler call.
            switch (getFavoriteLabsSelectListResult.Status)
            {
                case GetFavoriteLabsResultCode.InsufficientPermission:
                    await messageHandler.HandleResultInsufficientPermissionAsync(SiEStringResource.RepGetFavoriteLabsServerSideErrorMessageText, true, true, debugInfo);
                    break;
                case GetFavoriteLabsResultCode.UnknownError:
                    await messageHandler.HandleResultUnknownAsync(SiEStringResource.RepGetFavoriteLabsServerSideErrorMessageText, true, true, true, debugInfo);
                    break;
                case GetFavoriteLabsResultCode.Successful:
                    messageHandler.HandleResultSuccessful(SiEStringResource.RepGetFavoriteLabsServerSideErrorMessageText, debugInfo);
                    break;
                case GetFavoriteLabsResultCode.Failed:
                    // Failed is the only branch that also passes a caption and an Error log level.
                    await messageHandler.HandleResultFailedAsync(SiEStringResource.RepGetFavoriteLabsServerSideErrorMessageText, SiEStringResource.RepGetFavoriteLabsServerSideErrorMessageCaption, true, true, LogType.Error, true, true, debugInfo);
                    break;
                case GetFavoriteLabsResultCode.InvalidSession:
                    await messageHandler.HandleResultInvalidSessionAsync(SiEStringResource.RepGetFavoriteLabsServerSideErrorMessageText, true, debugInfo);
                    break;
                case GetFavoriteLabsResultCode.Unknown:
                    await messageHandler.HandleResultUnknownErrorAsync(SiEStringResource.RepGetFavoriteLabsServerSideErrorMessageText, true, true, true, debugInfo);
                    break;
            }

            // Returned whatever the status, so callers must check Status themselves.
            return getFavoriteLabsSelectListResult;
        }
    }
}
