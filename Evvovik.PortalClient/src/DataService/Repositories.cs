using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Evvovik.DentalPortal.Server.Interface;
using Evvovik.DentalPortal.Server.WebService.SoapService;
using Evvovik.PortalClient.DataService.Repository.Interface;
using Evvovik.PortalClient.DataService.RuntimeData.Mapping;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Results;
using static Evvovik.PortalClient.Domain.PortalClientResourceManager;

namespace Evvovik.PortalClient.DataService.Repository.Interface
{
    public interface IAuthenticationRepository
    {
        Task<UserLoginResult> CryptedUserLoginAsync(Guid sessionId, string username, string cryptedPassword);
        Task<bool> SetSessionCultureAsync(Guid sessionId, string culture);
    }

    public interface ICerecConnectOrderRepository
    {
        Task<CreateOrderResult> CreateOrderAsync(Guid sessionId);
        Task<AddRestorationResult> AddRestorationAsync(Guid sessionId, Guid orderId, wsRestoration restoration);
        Task<UpdateOrderResult> UpdateOrderAsync(Guid sessionId, Order order);
        Task<AddOrderToCartResult> AddOrderToCartAsync(Guid sessionId, Guid orderId);
        Task<SubmitCartResult> SubmitSelectedOrdersFromCartAsync(Guid sessionId, string username, string passwordHash, Guid[] orderIds);
        Task<GetLabIconResult> GetLabIconAsync(Guid sessionId, Guid labId);
        Task<GetLabResult> GetLabByIdAsync(Guid sessionId, Guid labId);
        Task<SetLastSelectedFavoriteLabResult> SetLastSelectedFavoriteLabAsync(Guid sessionId, Guid labId);
        Task<GetDentistResult> GetDentistAsync(Guid sessionId);
        Task<List<Order>> GetOrdersAsync(Guid sessionId, List<OrderState> states, string search);
    }
}

namespace Evvovik.PortalClient.DataService.Repository
{
    /// <summary>
    /// Reports a plain result code (wsResult.Status: 1 success, 2 failed, 3 invalid session) through the message handler.
    /// </summary>
    public abstract class RepositoryBase
    {
        protected readonly IMessageHandler messageHandler;

        protected RepositoryBase(IMessageHandler messageHandler)
        {
            this.messageHandler = messageHandler;
            AutoMapperWrapper.Initialize();
        }

        protected async Task<T> reportAsync<T>(T result, int status, SiEStringResource message, string customKey)
        {
            switch (status)
            {
                case 1:
                    messageHandler.HandleResultSuccessful(message, customKey);
                    break;
                case 2:
                    await messageHandler.HandleResultFailedAsync(message, SiEStringResource.ErrorRetrievingDataFromServer, true, true, LogType.Error, true, false, customKey);
                    break;
                case 3:
                    await messageHandler.HandleResultInvalidSessionAsync(message, true, customKey);
                    break;
                default:
                    await messageHandler.HandleResultUnknownAsync(message, true, true, false, customKey);
                    break;
            }
            return result;
        }
    }

    public class AuthenticationRepository : RepositoryBase, IAuthenticationRepository
    {
        private readonly SiIAuthenticationAsync authenticationWcfClient;

        public AuthenticationRepository(SiIAuthenticationAsync authenticationWcfClient, IMessageHandler messageHandler) : base(messageHandler)
        {
            this.authenticationWcfClient = authenticationWcfClient;
        }

        public virtual async Task<UserLoginResult> CryptedUserLoginAsync(Guid sessionId, string username, string cryptedPassword)
        {
            var result = Mapper.Map<UserLoginResult>(await authenticationWcfClient.CryptedUserLoginAsync(sessionId, username, cryptedPassword));
            messageHandler.LogInfo(string.Format("CryptedUserLoginAsync - username = {0} | result = {1}", username, result));
            return result;
        }

        public virtual async Task<bool> SetSessionCultureAsync(Guid sessionId, string culture)
        {
            var result = await authenticationWcfClient.SetSessionCultureAsync(sessionId, culture);
            return (await reportAsync(result, result.Status, SiEStringResource.SetSessionCultureAsyncError, "culture = " + culture)).Status == 1;
        }
    }

    public class CerecConnectOrderRepository : RepositoryBase, ICerecConnectOrderRepository
    {
        private readonly SiICerecConnectOrderAsync cerecConnectOrderWcfClient;

        public CerecConnectOrderRepository(SiICerecConnectOrderAsync cerecConnectOrderWcfClient, IMessageHandler messageHandler) : base(messageHandler)
        {
            this.cerecConnectOrderWcfClient = cerecConnectOrderWcfClient;
        }

        public virtual async Task<CreateOrderResult> CreateOrderAsync(Guid sessionId)
        {
            var ws = await cerecConnectOrderWcfClient.CreateOrderAsync(sessionId);
            return await reportAsync(Mapper.Map<CreateOrderResult>(ws), ws.Status, SiEStringResource.CreateOrderAsyncError, "CreateOrder");
        }

        public virtual async Task<AddRestorationResult> AddRestorationAsync(Guid sessionId, Guid orderId, wsRestoration restoration)
        {
            var ws = await cerecConnectOrderWcfClient.AddRestorationAsync(sessionId, orderId, restoration);
            return await reportAsync(Mapper.Map<AddRestorationResult>(ws), ws.Status, SiEStringResource.CreateRestorationsAsyncError, "order = " + orderId);
        }

        public virtual async Task<UpdateOrderResult> UpdateOrderAsync(Guid sessionId, Order order)
        {
            var ws = await cerecConnectOrderWcfClient.UpdateOrderAsync(sessionId, Mapper.Map<wsOrder>(order));
            return await reportAsync(Mapper.Map<UpdateOrderResult>(ws), ws.Status, SiEStringResource.MessageBox_Update_UpdateOrderException, "order = " + order.Uid);
        }

        public virtual async Task<AddOrderToCartResult> AddOrderToCartAsync(Guid sessionId, Guid orderId)
        {
            var ws = await cerecConnectOrderWcfClient.AddOrderToCartAsync(sessionId, orderId);
            return await reportAsync(Mapper.Map<AddOrderToCartResult>(ws), ws.Status, SiEStringResource.AddOrderToCartError, "order = " + orderId);
        }

        public virtual async Task<SubmitCartResult> SubmitSelectedOrdersFromCartAsync(Guid sessionId, string username, string passwordHash, Guid[] orderIds)
        {
            var ws = await cerecConnectOrderWcfClient.SubmitSelectedOrdersFromCartAsync(sessionId, username, passwordHash, orderIds);
            return await reportAsync(Mapper.Map<SubmitCartResult>(ws), ws.Status, SiEStringResource.AddOrderToCartError, "orders = " + string.Join("|", orderIds));
        }

        public virtual async Task<GetLabIconResult> GetLabIconAsync(Guid sessionId, Guid labId)
        {
            var ws = await cerecConnectOrderWcfClient.GetLabIconAsync(sessionId, labId);
            return await reportAsync(Mapper.Map<GetLabIconResult>(ws), ws.Status, SiEStringResource.MessageBox_ClientException_GetLabsProducts, "lab = " + labId);
        }

        public virtual async Task<GetLabResult> GetLabByIdAsync(Guid sessionId, Guid labId)
        {
            var ws = await cerecConnectOrderWcfClient.GetLabByIdAsync(sessionId, labId);
            return await reportAsync(Mapper.Map<GetLabResult>(ws), ws.Status, SiEStringResource.MessageBox_ClientException_Company, "lab = " + labId);
        }

        public virtual async Task<SetLastSelectedFavoriteLabResult> SetLastSelectedFavoriteLabAsync(Guid sessionId, Guid labId)
        {
            var ws = await cerecConnectOrderWcfClient.SetLastSelectedFavoriteLabAsync(sessionId, labId);
            return await reportAsync(Mapper.Map<SetLastSelectedFavoriteLabResult>(ws), ws.Status, SiEStringResource.MessageBox_ClientException_UpdateLastSelectedFavoriteLab, "lab = " + labId);
        }

        public virtual async Task<GetDentistResult> GetDentistAsync(Guid sessionId)
        {
            var ws = await cerecConnectOrderWcfClient.GetDentistAsync(sessionId);
            return await reportAsync(Mapper.Map<GetDentistResult>(ws), ws.Status, SiEStringResource.GetDentistError, "GetDentist");
        }

        public virtual async Task<List<Order>> GetOrdersAsync(Guid sessionId, List<OrderState> states, string search)
        {
            var ws = await cerecConnectOrderWcfClient.GetOrdersAsync(sessionId, states.Select(state => (int)state).ToArray(), search);
            await reportAsync(ws, ws.Status, SiEStringResource.ErrorRetrievingDataFromServer, "GetOrders");
            return Mapper.Map<List<Order>>(ws.Orders ?? new List<wsOrder>());
        }
    }

    /// <summary>
    /// Server settings and file transfer.
    /// </summary>
    public class PortalClientRepository : RepositoryBase
    {
        private readonly SiIPortalClientAsync portalClientWcfClient;

        public PortalClientRepository(SiIPortalClientAsync portalClientWcfClient, IMessageHandler messageHandler) : base(messageHandler)
        {
            this.portalClientWcfClient = portalClientWcfClient;
        }

        public virtual async Task<GetUrlResult> GetKeyListAsync(Guid sessionId)
        {
            var ws = await portalClientWcfClient.GetKeyListAsync(sessionId);
            return await reportAsync(Mapper.Map<GetUrlResult>(ws), ws.Status, SiEStringResource.SystemSettingServiceError, "GetKeyList");
        }

        public virtual async Task<AddFileResult> AddDentalCaseFileAsync(Guid sessionId, Guid orderId, string fileName, long size)
        {
            var ws = await portalClientWcfClient.AddDentalCaseFileAsync(sessionId, orderId, fileName, size);
            return await reportAsync(Mapper.Map<AddFileResult>(ws), ws.Status, SiEStringResource.AddDentalCaseFileAsyncError, "file = " + fileName);
        }

        public virtual async Task<bool> UploadFileChunkAsync(Guid sessionId, Guid fileId, long offset, byte[] data)
        {
            var ws = await portalClientWcfClient.UploadFileChunkAsync(sessionId, fileId, offset, data);
            return ws.Status == 1 || (await reportAsync(ws, ws.Status, SiEStringResource.UploadFileAsyncError, "file = " + fileId)).Status == 1;
        }

        public virtual Task<byte[]> DownloadAvatarThumbnailAsync(Guid sessionId, Guid userId, int width, int height)
        {
            return portalClientWcfClient.DownloadAvatarThumbnailAsync(sessionId, userId, width, height);
        }
    }
}
