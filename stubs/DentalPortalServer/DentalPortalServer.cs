// Stand-in for the DentalPortal SOAP server (the Connect server), which is not part of this build.
// It serves the three contracts of Evvovik.DentalPortal.Server.Interface over basic HTTP and keeps users, labs,
// orders and uploaded case files in memory. Logins answer with the account's licence state (InvalidLicense,
// LicenseExpired, UserLocked, ...): a stand-in issues no licence, so an account is valid only as seeded.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using Evvovik.DentalPortal.Server.Interface;
using Evvovik.DentalPortal.Server.WebService.SoapService;
using Evvovik.PortalClient.Domain.Model.Enum;

namespace Evvovik.DentalPortal.Server.StandIn
{
    public class Account
    {
        public wsUser User = new wsUser { Uid = Guid.NewGuid(), Customer = new wsCustomer(), UserType = UserType.DENTIST, Culture = "en-US", Gender = 'm' };
        public string PasswordHash;
        public UserLoginResultCode LicenceState = UserLoginResultCode.Ok;
        public HashSet<string> ExternalCredentials = new HashSet<string>();
        public wsDentist Dentist = new wsDentist { Uid = Guid.NewGuid() };
    }

    public class StoredFile
    {
        public Guid OrderId;
        public string FileName;
        public long Size;
        public MemoryStream Content = new MemoryStream();
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class DentalPortalServer : SiIAuthentication, SiICerecConnectOrder, SiIPortalClient
    {
        private const int ok = 1, failed = 2, invalidSession = 3;
        private readonly ConcurrentDictionary<Guid, Account> sessions = new ConcurrentDictionary<Guid, Account>();
        private readonly List<ServiceHost> hosts = new List<ServiceHost>();

        public Dictionary<string, Account> Accounts { get; } = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Labs by partner identifier (the part after '@' of the product).</summary>
        public Dictionary<string, List<wsLab>> PartnerLabs { get; } = new Dictionary<string, List<wsLab>>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<Guid, byte[]> LabIcons { get; } = new Dictionary<Guid, byte[]>();
        public ConcurrentDictionary<Guid, wsOrder> Orders { get; } = new ConcurrentDictionary<Guid, wsOrder>();
        public ConcurrentDictionary<Guid, StoredFile> Files { get; } = new ConcurrentDictionary<Guid, StoredFile>();
        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();
        private int orderCount;

        public static string HashPassword(string password)
        {
            return string.Concat(new SHA1CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("X2")));
        }

        public Account AddAccount(string username, string password, string nickname)
        {
            var account = new Account { PasswordHash = HashPassword(password) };
            account.User.Username = username;
            account.User.Nickname = nickname;
            account.Dentist.CompanyName = nickname;
            Accounts[username] = account;
            return account;
        }

        public wsLab AddLab(string partner, string companyName)
        {
            var lab = new wsLab { Uid = Guid.NewGuid(), CompanyName = companyName };
            if (!PartnerLabs.ContainsKey(partner)) PartnerLabs[partner] = new List<wsLab>();
            PartnerLabs[partner].Add(lab);
            return lab;
        }

        /// <summary>
        /// One host per contract (Mono's WCF serves only one contract per host) at baseAddress + contract name.
        /// </summary>
        public void Start(Uri baseAddress)
        {
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max };
            foreach (var contract in new[] { typeof(SiIAuthentication), typeof(SiICerecConnectOrder), typeof(SiIPortalClient) })
            {
                var host = new ServiceHost(this, new Uri(baseAddress, contract.Name.Substring(3)));
                host.AddServiceEndpoint(contract, binding, string.Empty);
                host.Open();
                hosts.Add(host);
            }
        }

        public void Stop()
        {
            hosts.ForEach(host => host.Close());
        }

        private Account account(Guid sessionId)
        {
            Account found;
            return sessions.TryGetValue(sessionId, out found) ? found : null;
        }

        public wsUserLoginResult CryptedUserLogin(Guid sessionId, string username, string cryptedPassword)
        {
            Account found = null;
            var status = sessionId == Guid.Empty ? UserLoginResultCode.MissingSessionId
                       : string.IsNullOrEmpty(username) && string.IsNullOrEmpty(cryptedPassword) ? UserLoginResultCode.MissingAllCredentials
                       : string.IsNullOrEmpty(username) ? UserLoginResultCode.MissingUsername
                       : string.IsNullOrEmpty(cryptedPassword) ? UserLoginResultCode.MissingPassword
                       : !Accounts.TryGetValue(username, out found) ? UserLoginResultCode.UserNotExisting
                       : !string.Equals(found.PasswordHash, cryptedPassword, StringComparison.OrdinalIgnoreCase) ? UserLoginResultCode.CredentialsIncorrect
                       : found.LicenceState;
            if (status != UserLoginResultCode.Ok)
            {
                return new wsUserLoginResult { Status = status };
            }
            sessions[sessionId] = found;
            return new wsUserLoginResult { Status = status, SessionId = sessionId, User = found.User };
        }

        public wsCheckExistingExternalCredentialsResult CheckExistingExternalCredentials(Guid sessionId, Guid userId, string credentialName)
        {
            var found = account(sessionId);
            var status = found == null ? CheckExistingExternalCredentialsResultCode.InvalidSessionId
                       : found.User.Uid != userId ? CheckExistingExternalCredentialsResultCode.UserDoesNotExistInDatabase
                       : found.ExternalCredentials.Contains(credentialName) ? CheckExistingExternalCredentialsResultCode.Existing
                       : CheckExistingExternalCredentialsResultCode.NotExisting;
            return new wsCheckExistingExternalCredentialsResult { Status = status };
        }

        public wsResult SetSessionCulture(Guid sessionId, string culture)
        {
            var found = account(sessionId);
            if (found != null) found.User.Culture = culture;
            return new wsResult { Status = found == null ? invalidSession : ok };
        }

        public wsGetFavoriteLabsSelectListResult GetOrthoLabsSelectList(Guid sessionId, string labIdentifier)
        {
            List<wsLab> labs;
            if (account(sessionId) == null) return new wsGetFavoriteLabsSelectListResult { Status = GetFavoriteLabsResultCode.InvalidSession };
            return PartnerLabs.TryGetValue(labIdentifier ?? string.Empty, out labs)
                ? new wsGetFavoriteLabsSelectListResult { Status = GetFavoriteLabsResultCode.Successful, LabList = labs }
                : new wsGetFavoriteLabsSelectListResult { Status = GetFavoriteLabsResultCode.Failed, LabList = new List<wsLab>() };
        }

        public wsGetLabResult GetLabById(Guid sessionId, Guid labId)
        {
            var lab = PartnerLabs.Values.SelectMany(labs => labs).FirstOrDefault(item => item.Uid == labId);
            return new wsGetLabResult { Status = account(sessionId) == null ? invalidSession : lab == null ? failed : ok, Lab = lab };
        }

        public wsGetLabIconResult GetLabIcon(Guid sessionId, Guid labId)
        {
            byte[] icon = null;
            return new wsGetLabIconResult { Status = account(sessionId) == null ? invalidSession : LabIcons.TryGetValue(labId, out icon) ? ok : failed, Icon = icon };
        }

        public wsResult SetLastSelectedFavoriteLab(Guid sessionId, Guid labId)
        {
            var found = account(sessionId);
            if (found != null) found.User.LastSelectedFavoriteLabId = labId;
            return new wsResult { Status = found == null ? invalidSession : ok };
        }

        public wsGetDentistResult GetDentist(Guid sessionId)
        {
            var found = account(sessionId);
            return new wsGetDentistResult { Status = found == null ? invalidSession : ok, Dentist = found?.Dentist };
        }

        public wsCreateOrderResult CreateOrder(Guid sessionId)
        {
            if (account(sessionId) == null) return new wsCreateOrderResult { Status = invalidSession };
            var order = new wsOrder { Uid = Guid.NewGuid(), OrderNumber = string.Format("ORD-{0:D6}", System.Threading.Interlocked.Increment(ref orderCount)), State = OrderState.new_Order };
            Orders[order.Uid] = order;
            return new wsCreateOrderResult { Status = ok, OrderId = order.Uid, OrderNumber = order.OrderNumber };
        }

        public wsAddRestorationResult AddRestoration(Guid sessionId, Guid orderId, wsRestoration restoration)
        {
            return new wsAddRestorationResult { Status = account(sessionId) == null ? invalidSession : Orders.ContainsKey(orderId) ? ok : failed, RestorationId = Guid.NewGuid() };
        }

        /// <summary>
        /// Takes the editable fields of an order that this session created; its state stays.
        /// </summary>
        public wsResult UpdateOrder(Guid sessionId, wsOrder order)
        {
            wsOrder stored;
            if (account(sessionId) == null) return new wsResult { Status = invalidSession };
            if (order == null || !Orders.TryGetValue(order.Uid, out stored)) return new wsResult { Status = failed };
            stored.PatientName = order.PatientName;
            stored.PatientGender = order.PatientGender;
            stored.LabUid = order.LabUid;
            stored.LabCompanyName = order.LabCompanyName;
            stored.Instruction = order.Instruction;
            stored.ReturnDate = order.ReturnDate;
            return new wsResult { Status = ok };
        }

        /// <summary>
        /// An order in the cart is InCreation, as the client marks it; submitting moves it to the server (AtServer).
        /// </summary>
        public wsResult AddOrderToCart(Guid sessionId, Guid orderId)
        {
            wsOrder stored;
            if (account(sessionId) == null) return new wsResult { Status = invalidSession };
            if (!Orders.TryGetValue(orderId, out stored)) return new wsResult { Status = failed };
            stored.State = OrderState.InCreation;
            return new wsResult { Status = ok };
        }

        public wsResult SubmitSelectedOrdersFromCart(Guid sessionId, string username, string passwordHash, Guid[] orderIds)
        {
            var found = account(sessionId);
            if (found == null) return new wsResult { Status = invalidSession };
            if (!string.Equals(found.PasswordHash, passwordHash, StringComparison.OrdinalIgnoreCase) || orderIds.Any(id => !Orders.ContainsKey(id) || Orders[id].State != OrderState.InCreation))
                return new wsResult { Status = failed };
            foreach (var id in orderIds) Orders[id].State = OrderState.AtServer;
            return new wsResult { Status = ok };
        }

        public wsGetOrdersResult GetOrders(Guid sessionId, int[] states, string search)
        {
            if (account(sessionId) == null) return new wsGetOrdersResult { Status = invalidSession };
            var orders = Orders.Values.Where(order => states.Contains((int)order.State) &&
                                                      (string.IsNullOrEmpty(search) || (order.PatientName ?? string.Empty).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0));
            return new wsGetOrdersResult { Status = ok, Orders = orders.ToList() };
        }

        public wsGetUrlResult GetKeyList(Guid sessionId)
        {
            return new wsGetUrlResult { Status = ok, KeyList = Settings.Select(setting => new wsKeyValue { Key = setting.Key, Value = setting.Value }).ToList() };
        }

        public wsAddFileResult AddDentalCaseFile(Guid sessionId, Guid orderId, string fileName, long size)
        {
            if (account(sessionId) == null) return new wsAddFileResult { Status = invalidSession };
            if (!Orders.ContainsKey(orderId)) return new wsAddFileResult { Status = failed };
            var fileId = Guid.NewGuid();
            Files[fileId] = new StoredFile { OrderId = orderId, FileName = fileName, Size = size };
            return new wsAddFileResult { Status = ok, FileId = fileId };
        }

        /// <summary>
        /// Chunks must come in order; the last one completes the order's case file.
        /// </summary>
        public wsResult UploadFileChunk(Guid sessionId, Guid fileId, long offset, byte[] data)
        {
            StoredFile file;
            if (account(sessionId) == null) return new wsResult { Status = invalidSession };
            if (!Files.TryGetValue(fileId, out file) || offset != file.Content.Length || offset + data.Length > file.Size) return new wsResult { Status = failed };
            file.Content.Write(data, 0, data.Length);
            if (file.Content.Length == file.Size)
            {
                Orders[file.OrderId].DentalCaseFileFileName = file.FileName;
                Orders[file.OrderId].DentalCaseFileSize = file.Size;
            }
            return new wsResult { Status = ok };
        }

        public byte[] DownloadAvatarThumbnail(Guid sessionId, Guid userId, int width, int height)
        {
            return new byte[0];
        }

        /// <summary>
        /// The lab's side of the server, from the console: "&lt;order number&gt; &lt;state&gt;" (an OrderState name) sets that
        /// order's state. Answers the order as it is now, or what is wrong with the line.
        /// </summary>
        public string SetOrderState(string line)
        {
            OrderState state;
            var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2) return "Type: <order number> <state>";
            var order = Orders.Values.FirstOrDefault(item => string.Equals(item.OrderNumber, parts[0], StringComparison.OrdinalIgnoreCase));
            if (order == null) return "No order " + parts[0];
            if (!Enum.TryParse(parts[1], true, out state) || !Enum.IsDefined(typeof(OrderState), state)) return "No order state " + parts[1];
            order.State = state;
            return string.Format("{0} {1}", order.OrderNumber, order.State);
        }
    }

    public static class Program
    {
        /// <summary>
        /// Runs the stand-in with one dentist account (dentist / secret, FenteVex credentials and the Align credential that
        /// the VIPBoxOM login checks), one account of the newer user type Dentist_V2 (overview / secret, FenteVex credentials,
        /// for the overview client) and two FenteVex labs
        /// at the given base address (default http://127.0.0.1:8733/DentalPortal/); a line "&lt;order number&gt; &lt;state&gt;" sets
        /// an order's state (SetOrderState), an empty line stops it.
        /// </summary>
        public static void Main(string[] args)
        {
            var server = new DentalPortalServer();
            server.AddAccount("dentist", "secret", "Dr. Example").ExternalCredentials.UnionWith(new[] { "FenteVex", "Align" });
            var overview = server.AddAccount("overview", "secret", "Dr. Overview");
            overview.User.UserType = UserType.Dentist_V2;
            overview.ExternalCredentials.Add("FenteVex");
            server.AddLab("FenteVex", "Aligner Lab North");
            server.AddLab("FenteVex", "Aligner Lab South");
            server.Settings["FenteVex.CheckCredentials"] = "true";
            server.Settings["FenteVex.Name"] = "FenteVex";
            server.Start(new Uri(args.Length > 0 ? args[0] : "http://127.0.0.1:8733/DentalPortal/"));
            Console.WriteLine("DentalPortal stand-in running; type <order number> <state> to set an order's state, Enter to stop.");
            string line;
            while (!string.IsNullOrWhiteSpace(line = Console.ReadLine()))
            {
                Console.WriteLine(server.SetOrderState(line));
            }
            server.Stop();
        }
    }
}
