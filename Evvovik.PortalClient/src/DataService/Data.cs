using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Evvovik.DentalPortal.Server.WebService.SoapService;
using Evvovik.PortalClient.DataService.Repository;
using Evvovik.PortalClient.DataService.Repository.Interface;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Exceptions;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Results;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using File = Evvovik.PortalClient.Domain.Model.File;

namespace Evvovik.PortalClient.DataService.RuntimeData
{
    /// <summary>
    /// Base of the data classes: the calls need a session.
    /// </summary>
    public abstract class SessionData
    {
        protected readonly IRuntimeData runtimeData;

        protected SessionData(IRuntimeData runtimeData)
        {
            this.runtimeData = runtimeData;
        }

        protected Guid session()
        {
            if (runtimeData.SessionId.Equals(Guid.Empty))
            {
                throw new SessionException(string.Empty);
            }
            return runtimeData.SessionId;
        }
    }

    public class CerecConnectOrderData : SessionData, ICerecConnectOrderData
    {
        private readonly ICerecConnectOrderRepository repository;

        public CerecConnectOrderData(ICerecConnectOrderRepository cerecConnectOrderRepository, IRuntimeData runtimeData) : base(runtimeData)
        {
            repository = cerecConnectOrderRepository;
        }

        public Task<CreateOrderResult> CreateOrderAsync()
        {
            return repository.CreateOrderAsync(session());
        }

        public Task<AddRestorationResult> AddRestorationAsync(Guid orderId, RestorationElement[] restorationElements, string type, string material, string materialClass,
                                                              string company, string finalShadeGuide, string finalShadeColor, string stumpShadeGuide, string stumpShadeColor)
        {
            return repository.AddRestorationAsync(session(), orderId, new wsRestoration
            {
                Teeth = restorationElements.Select(element => element.ToothNumber).ToArray(), Type = type, Material = material, MaterialClass = materialClass,
                Company = company, FinalShadeGuide = finalShadeGuide, FinalShadeColor = finalShadeColor, StumpShadeGuide = stumpShadeGuide, StumpShadeColor = stumpShadeColor
            });
        }

        public Task<UpdateOrderResult> UpdateOrderAsync(Order order)
        {
            return repository.UpdateOrderAsync(session(), order);
        }

        public Task<AddOrderToCartResult> AddOrderToCartAsync(Order order)
        {
            return repository.AddOrderToCartAsync(session(), order.Uid);
        }

        public Task<SubmitCartResult> SubmitSelectedOrdersFromCartAsync(string username, string passwordHash, Guid[] orderIds)
        {
            return repository.SubmitSelectedOrdersFromCartAsync(session(), username, passwordHash, orderIds);
        }

        public Task<GetLabIconResult> GetLabIconAsync(Guid labId)
        {
            return repository.GetLabIconAsync(session(), labId);
        }
    }

    /// <summary>
    /// Login: a new session id for each login; a successful login keeps the server's session, the user and the password hash.
    /// </summary>
    public class AuthenticationData : IAuthenticationData
    {
        private readonly IAuthenticationRepository authenticationRepository;
        private readonly IRuntimeData runtimeData;
        private readonly IMessageHandler messageHandler;

        public AuthenticationData(IAuthenticationRepository authenticationRepository, IRuntimeData runtimeData, IMessageHandler messageHandler)
        {
            this.authenticationRepository = authenticationRepository;
            this.runtimeData = runtimeData;
            this.messageHandler = messageHandler;
        }

        public async Task<UserLoginResult> CryptedUserLoginAsync(string username, string password, PortalClientType clientType)
        {
            var sessionId = Guid.NewGuid();
            var result = await authenticationRepository.CryptedUserLoginAsync(sessionId, username, password);
            if (result.Status == UserLoginResultCode.Ok)
            {
                result.SessionId = result.SessionId == Guid.Empty ? sessionId : result.SessionId;
                runtimeData.SessionId = result.SessionId;
                runtimeData.User = result.User;
                runtimeData.UserPasswordHash = password;
                runtimeData.ClientType = clientType;
            }
            return result;
        }

        public Task SetSessionCultureAsync(string culture)
        {
            return authenticationRepository.SetSessionCultureAsync(runtimeData.SessionId, culture);
        }
    }

    public class UserData : SessionData, IUserData
    {
        private readonly ICerecConnectOrderRepository repository;

        public UserData(ICerecConnectOrderRepository repository, IRuntimeData runtimeData) : base(runtimeData)
        {
            this.repository = repository;
        }

        public Task<SetLastSelectedFavoriteLabResult> SetLastSelectedFavoriteLabAsync(Guid labId)
        {
            return repository.SetLastSelectedFavoriteLabAsync(session(), labId);
        }
    }

    public class CustomerData : SessionData, ICustomerData
    {
        private readonly ICerecConnectOrderRepository repository;

        public CustomerData(ICerecConnectOrderRepository repository, IRuntimeData runtimeData) : base(runtimeData)
        {
            this.repository = repository;
        }

        public Task<GetDentistResult> GetDentistAsync()
        {
            return repository.GetDentistAsync(session());
        }

        public Task<GetLabResult> GetLabByIdAsync(Guid labId)
        {
            return repository.GetLabByIdAsync(session(), labId);
        }
    }

    public class OrderData : SessionData, IOrderData
    {
        private readonly ICerecConnectOrderRepository repository;

        public OrderData(ICerecConnectOrderRepository repository, IRuntimeData runtimeData) : base(runtimeData)
        {
            this.repository = repository;
        }

        public Task<List<Order>> GetOrdersAsync(List<OrderState> states, string search)
        {
            return repository.GetOrdersAsync(session(), states, search);
        }
    }

    public class CompanyData : ICompanyData
    {
    }

    /// <summary>
    /// The server settings; they are read before login, so no session is needed.
    /// </summary>
    public class PortalClientData : IPortalClientData
    {
        private readonly PortalClientRepository repository;
        private readonly IRuntimeData runtimeData;

        public PortalClientData(PortalClientRepository repository, IRuntimeData runtimeData)
        {
            this.repository = repository;
            this.runtimeData = runtimeData;
        }

        public Task<GetUrlResult> GetKeyListAsync()
        {
            return repository.GetKeyListAsync(runtimeData.SessionId);
        }
    }

    /// <summary>
    /// The dental case file part of the file transfer (no WPF types, so it also loads where WPF is missing).
    /// </summary>
    public class DentalCaseFileTransferData : SessionData
    {
        protected readonly PortalClientRepository repository;

        public DentalCaseFileTransferData(PortalClientRepository repository, IRuntimeData runtimeData) : base(runtimeData)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Registers the order's dental case file on the server; the file keeps the server's id for the upload.
        /// </summary>
        public async Task<AddFileResult> AddDentalCaseFileAsync(Order order)
        {
            var file = order.DentalCaseFile;
            var result = await repository.AddDentalCaseFileAsync(session(), order.Uid, file.FileName ?? Path.GetFileName(file.LocalFileName),
                                                                 new FileInfo(file.LocalFileName).Length);
            if (result.Status == AddFileResultCode.Ok)
            {
                file.Uid = result.FileId;
            }
            return result;
        }

    }

    public class FileTransferData : DentalCaseFileTransferData, IFileTransferData
    {
        public FileTransferData(PortalClientRepository repository, IRuntimeData runtimeData) : base(repository, runtimeData)
        {
        }

        public async Task<BitmapImage> DownloadAvatarThumbnailAsync(Guid userId, int width, int height)
        {
            var bytes = await repository.DownloadAvatarThumbnailAsync(session(), userId, width, height);
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }
            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(bytes);
            image.EndInit();
            image.Freeze();
            return image;
        }
    }

    /// <summary>
    /// Uploads a file in chunks (runtime data MaxChunkSize, else 1 MiB) and keeps the order's upload info up to date.
    /// </summary>
    public class StreamingFileTransferData : SessionData, IStreamingFileTransferData
    {
        private const int defaultChunkSize = 1 << 20;
        private readonly PortalClientRepository repository;
        private readonly ConcurrentDictionary<OrderUploadInfo, bool> cancelled = new ConcurrentDictionary<OrderUploadInfo, bool>();

        public StreamingFileTransferData(PortalClientRepository repository, IRuntimeData runtimeData) : base(runtimeData)
        {
            this.repository = repository;
        }

        public async Task UploadFileAsync(File file, Order order)
        {
            var uploadInfo = order.OrderUploadInfo;
            var buffer = new byte[runtimeData.MaxChunkSize > 0 ? runtimeData.MaxChunkSize : defaultChunkSize];
            var watch = Stopwatch.StartNew();
            file.CurrentFileState = FileState.Uploading;
            uploadInfo.UploadState = FileState.Uploading;
            using (var stream = System.IO.File.OpenRead(file.LocalFileName))
            {
                long offset = 0;
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0 || offset == 0)
                {
                    if (cancelled.TryRemove(uploadInfo, out _) || !await repository.UploadFileChunkAsync(session(), file.Uid, offset, buffer.Take(read).ToArray()))
                    {
                        file.CurrentFileState = FileState.Available;
                        uploadInfo.UploadState = FileState.Available;
                        order.OnPropertyChanged(nameof(Order.OrderUploadInfo));
                        return;
                    }
                    offset += read;
                    uploadInfo.UploadProgress = stream.Length == 0 ? 100 : 100.0 * offset / stream.Length;
                    var remaining = TimeSpan.FromTicks(offset == 0 ? 0 : (long)(watch.Elapsed.Ticks * (double)(stream.Length - offset) / offset));
                    uploadInfo.RemainingTime = remaining.ToString(@"hh\:mm\:ss");
                    order.OnPropertyChanged(nameof(Order.OrderUploadInfo));
                    if (offset >= stream.Length)
                    {
                        break;
                    }
                }
            }
            file.CurrentFileState = FileState.Uploaded;
            uploadInfo.UploadState = FileState.Uploaded;
            order.OnPropertyChanged(nameof(Order.OrderUploadInfo));
        }

        public void CancelUpload(OrderUploadInfo uploadInfo)
        {
            cancelled[uploadInfo] = true;
        }
    }
}
