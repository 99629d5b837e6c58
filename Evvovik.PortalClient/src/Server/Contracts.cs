using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Evvovik.DentalPortal.Server.WebService.SoapService;

namespace Evvovik.DentalPortal.Server.Interface
{
    /// <summary>
    /// The DentalPortal SOAP services. Each SiI*Async interface is the client's task-based form of the service contract
    /// above it (same operations, "Async" appended); ClientFactory builds it over a channel of the service contract.
    /// </summary>
    [ServiceContract(Namespace = ServiceNamespace.Value)]
    public interface SiIAuthentication
    {
        [OperationContract] wsUserLoginResult CryptedUserLogin(Guid sessionId, string username, string cryptedPassword);
        [OperationContract] wsCheckExistingExternalCredentialsResult CheckExistingExternalCredentials(Guid sessionId, Guid userId, string credentialName);
        [OperationContract] wsResult SetSessionCulture(Guid sessionId, string culture);
    }

    public interface SiIAuthenticationAsync
    {
        Task<wsUserLoginResult> CryptedUserLoginAsync(Guid sessionId, string username, string cryptedPassword);
        Task<wsCheckExistingExternalCredentialsResult> CheckExistingExternalCredentialsAsync(Guid sessionId, Guid userId, string credentialName);
        Task<wsResult> SetSessionCultureAsync(Guid sessionId, string culture);
    }

    [ServiceContract(Namespace = ServiceNamespace.Value)]
    public interface SiICerecConnectOrder
    {
        [OperationContract] wsGetFavoriteLabsSelectListResult GetOrthoLabsSelectList(Guid sessionId, string labIdentifier);
        [OperationContract] wsGetLabResult GetLabById(Guid sessionId, Guid labId);
        [OperationContract] wsGetLabIconResult GetLabIcon(Guid sessionId, Guid labId);
        [OperationContract] wsResult SetLastSelectedFavoriteLab(Guid sessionId, Guid labId);
        [OperationContract] wsGetDentistResult GetDentist(Guid sessionId);
        [OperationContract] wsCreateOrderResult CreateOrder(Guid sessionId);
        [OperationContract] wsAddRestorationResult AddRestoration(Guid sessionId, Guid orderId, wsRestoration restoration);
        [OperationContract] wsResult UpdateOrder(Guid sessionId, wsOrder order);
        [OperationContract] wsResult AddOrderToCart(Guid sessionId, Guid orderId);
        [OperationContract] wsResult SubmitSelectedOrdersFromCart(Guid sessionId, string username, string passwordHash, Guid[] orderIds);
        [OperationContract] wsGetOrdersResult GetOrders(Guid sessionId, int[] states, string search);
    }

    public interface SiICerecConnectOrderAsync
    {
        Task<wsGetFavoriteLabsSelectListResult> GetOrthoLabsSelectListAsync(Guid sessionId, string labIdentifier);
        Task<wsGetLabResult> GetLabByIdAsync(Guid sessionId, Guid labId);
        Task<wsGetLabIconResult> GetLabIconAsync(Guid sessionId, Guid labId);
        Task<wsResult> SetLastSelectedFavoriteLabAsync(Guid sessionId, Guid labId);
        Task<wsGetDentistResult> GetDentistAsync(Guid sessionId);
        Task<wsCreateOrderResult> CreateOrderAsync(Guid sessionId);
        Task<wsAddRestorationResult> AddRestorationAsync(Guid sessionId, Guid orderId, wsRestoration restoration);
        Task<wsResult> UpdateOrderAsync(Guid sessionId, wsOrder order);
        Task<wsResult> AddOrderToCartAsync(Guid sessionId, Guid orderId);
        Task<wsResult> SubmitSelectedOrdersFromCartAsync(Guid sessionId, string username, string passwordHash, Guid[] orderIds);
        Task<wsGetOrdersResult> GetOrdersAsync(Guid sessionId, int[] states, string search);
    }

    [ServiceContract(Namespace = ServiceNamespace.Value)]
    public interface SiIPortalClient
    {
        [OperationContract] wsGetUrlResult GetKeyList(Guid sessionId);
        [OperationContract] wsAddFileResult AddDentalCaseFile(Guid sessionId, Guid orderId, string fileName, long size);
        [OperationContract] wsResult UploadFileChunk(Guid sessionId, Guid fileId, long offset, byte[] data);
        [OperationContract] byte[] DownloadAvatarThumbnail(Guid sessionId, Guid userId, int width, int height);
    }

    public interface SiIPortalClientAsync
    {
        Task<wsGetUrlResult> GetKeyListAsync(Guid sessionId);
        Task<wsAddFileResult> AddDentalCaseFileAsync(Guid sessionId, Guid orderId, string fileName, long size);
        Task<wsResult> UploadFileChunkAsync(Guid sessionId, Guid fileId, long offset, byte[] data);
        Task<byte[]> DownloadAvatarThumbnailAsync(Guid sessionId, Guid userId, int width, int height);
    }

    public static class ServiceNamespace
    {
        public const string Value = "urn:Evvovik.DentalPortal.Server";
    }
}
