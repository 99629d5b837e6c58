using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Results;
using Microsoft.Win32;
using SiCommonPortalInterface;

namespace Evvovik.PortalClient.Domain.RuntimeData.Interface
{
    /// <summary>
    /// The state of one portal client session: host data, the logged-in user, the current order and the server settings.
    /// </summary>
    public interface IRuntimeData
    {
        Guid SessionId { get; set; }
        User User { get; set; }
        string UserPasswordHash { get; set; }
        List<Workflows> UserWorkflows { get; }
        PortalClientType ClientType { get; set; }
        Order CurrentOrder { get; set; }
        Dentist Dentist { get; set; }
        SiCPortalControlData ControlData { get; set; }
        EnvironmentData EnvironmentData { get; }
        NovaConfigurationManager NovaConfigurationManager { get; }
        Dictionary<Guid, OrderUploadInfo> OrderUploadInfoDictionary { get; }

        string ServerUrlEditFavoriteLabs { get; set; }
        string ServerUrlForgotPassword { get; set; }
        string ServerUrlCreateLabAccount { get; set; }
        string ServerUrlCreateDentistAccount { get; set; }
        string ServerUrlInfiniDentCredentials { get; set; }
        string DnsEndpointIdentity { get; set; }
        string ImagePreviewFilter { get; set; }
        int AdditionalFilesMaxFileSize { get; set; }
        int MinChunkSize { get; set; }
        int MaxChunkSize { get; set; }
        int MaxAdditionalFiles { get; set; }
        uint MaxDentalCaseFileSize { get; set; }
        string AllowedAdditionalFileExtensions { get; set; }
        int AdditionalFilesExpirationDuration { get; set; }
        int OrdersPerRequest { get; set; }
        int ChatMaxFileSize { get; set; }
        string ChatAdditionalFileExtensions { get; set; }
        string ImageFileExtensions { get; set; }
        string VideoFileExtensions { get; set; }
        string DownloadFileExtensions { get; set; }
        int FileTransferSendTimeout { get; set; }
        int FileTransferReceiveTimeout { get; set; }
        int ReceiveTimeout { get; set; }
        int SendTimeout { get; set; }
        int OpenTimeout { get; set; }
        int CloseTimeout { get; set; }
        string AnalyticsId { get; set; }
        string AnalyticsWebsiteUrl { get; set; }
        bool AnalyticsEnabled { get; set; }
        bool CheckExternalPartnerCredentialsOnLogin { get; set; }
        string CurrentPartnerName { get; set; }
    }

    public interface ICerecConnectOrderData
    {
        Task<CreateOrderResult> CreateOrderAsync();
        Task<AddRestorationResult> AddRestorationAsync(Guid orderId, RestorationElement[] restorationElements, string type, string material, string materialClass,
                                                       string company, string finalShadeGuide, string finalShadeColor, string stumpShadeGuide, string stumpShadeColor);
        Task<UpdateOrderResult> UpdateOrderAsync(Order order);
        Task<AddOrderToCartResult> AddOrderToCartAsync(Order order);
        Task<SubmitCartResult> SubmitSelectedOrdersFromCartAsync(string username, string passwordHash, Guid[] orderIds);
        Task<GetLabIconResult> GetLabIconAsync(Guid labId);
    }

    public interface IAuthenticationData
    {
        Task<UserLoginResult> CryptedUserLoginAsync(string username, string password, PortalClientType clientType);
        Task SetSessionCultureAsync(string culture);
    }

    public interface IUserData
    {
        Task<SetLastSelectedFavoriteLabResult> SetLastSelectedFavoriteLabAsync(Guid labId);
    }

    public interface ICustomerData
    {
        Task<GetDentistResult> GetDentistAsync();
        Task<GetLabResult> GetLabByIdAsync(Guid labId);
    }

    public interface IPortalClientData
    {
        Task<GetUrlResult> GetKeyListAsync();
    }

    public interface IOrderData
    {
        Task<List<Order>> GetOrdersAsync(List<OrderState> states, string search);
    }

    public interface ICompanyData
    {
    }

    public interface IFileTransferData
    {
        Task<AddFileResult> AddDentalCaseFileAsync(Order order);
        Task<BitmapImage> DownloadAvatarThumbnailAsync(Guid userId, int width, int height);
    }

    public interface IStreamingFileTransferData
    {
        Task UploadFileAsync(File file, Order order);
        void CancelUpload(OrderUploadInfo uploadInfo);
    }
}

namespace Evvovik.PortalClient.Domain.RuntimeData
{
    public class EnvironmentData
    {
        public string Culture { get; set; }
    }

    /// <summary>
    /// The portal settings of the host (Nova), kept in the registry under Software\Evvovik\Portal: machine scope in
    /// HKEY_LOCAL_MACHINE, user scope in HKEY_CURRENT_USER. Booleans are stored as 1 and 0.
    /// </summary>
    public class NovaConfigurationManager
    {
        public const string PortalKey = @"Software\Evvovik\Portal";

        public string CallGetPortalConfigString(ConfigScope configScope, string subKey, string defaultValue)
        {
            using (var key = root(configScope).OpenSubKey(PortalKey))
            {
                return key?.GetValue(subKey) as string ?? defaultValue;
            }
        }

        public void CallSetPortalConfigString(ConfigScope configScope, string subKey, string value)
        {
            using (var key = root(configScope).CreateSubKey(PortalKey))
            {
                key.SetValue(subKey, value ?? string.Empty, RegistryValueKind.String);
            }
        }

        public bool CallGetPortalConfigBool(ConfigScope configScope, string subKey, bool defaultValue)
        {
            using (var key = root(configScope).OpenSubKey(PortalKey))
            {
                var value = key?.GetValue(subKey);
                return value is int ? (int)value == 1 : defaultValue;
            }
        }

        public void CallSetPortalConfigBool(ConfigScope configScope, string subKey, bool value)
        {
            using (var key = root(configScope).CreateSubKey(PortalKey))
            {
                key.SetValue(subKey, value ? 1 : 0, RegistryValueKind.DWord);
            }
        }

        private static RegistryKey root(ConfigScope scope)
        {
            return scope == ConfigScope.Machine ? Registry.LocalMachine : Registry.CurrentUser;
        }
    }
}
