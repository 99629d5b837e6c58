using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Evvovik.DentalPortal.Server.StandIn;
using Evvovik.PortalClient;
using Evvovik.PortalClient.DataService.Repository;
using Evvovik.PortalClient.DataService.RuntimeData;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Exceptions;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Enum.MessageBoxEnums;
using Evvovik.PortalClient.FenteVex.Repository;
using NUnit.Framework;
using File = System.IO.File;
using static Evvovik.PortalClient.Domain.PortalClientResourceManager;
using FenteVexOrderData = Evvovik.PortalClient.FenteVex.CerecConnectOrderData;
using FenteVexOrderRepository = Evvovik.PortalClient.FenteVex.Repository.CerecConnectOrderRepository;
using AuthenticationRepository = Evvovik.PortalClient.FenteVex.Repository.AuthenticationRepository;

namespace Evvovik.PortalClient.FenteVex.Tests
{
    /// <summary>
    /// The FenteVex plug-in's repositories and the portal client's data classes against the DentalPortal stand-in on 127.0.0.1,
    /// which the machine-scope portal setting points to.
    /// </summary>
    [TestFixture]
    public partial class FenteVexPortalTests
    {
        private DentalPortalServer server;
        private string previousUrl;
        private PortalRuntimeData runtimeData;
        private RecordingMessageHandler messageHandler;

        [OneTimeSetUp]
        public void StartServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            server = new DentalPortalServer();
            server.AddAccount("dentist", "secret", "Dr. Good").ExternalCredentials.UnionWith(new[] { "FenteVex", "Align" });
            server.AddAccount("unlicensed", "secret", "Dr. Unlicensed").LicenceState = UserLoginResultCode.InvalidLicense;
            server.AddAccount("nopartner", "secret", "Dr. Nopartner");
            server.AddAccount("overview", "secret", "Dr. Overview").User.UserType = UserType.Dentist_V2;
            server.AddLab("FenteVex", "Lab B");
            server.AddLab("FenteVex", "Lab A");
            server.AddLab("Other", "Lab C");
            var url = string.Format("http://127.0.0.1:{0}/DentalPortal/", port);
            server.Start(new Uri(url));

            var configuration = new PortalRuntimeData().NovaConfigurationManager;
            previousUrl = configuration.CallGetPortalConfigString(ConfigScope.Machine, PortalClientConstants.WebServiceUrlKey, null);
            configuration.CallSetPortalConfigString(ConfigScope.Machine, PortalClientConstants.WebServiceUrlKey, url);
        }

        [OneTimeTearDown]
        public void StopServer()
        {
            server.Stop();
            if (previousUrl != null)
            {
                new PortalRuntimeData().NovaConfigurationManager.CallSetPortalConfigString(ConfigScope.Machine, PortalClientConstants.WebServiceUrlKey, previousUrl);
            }
            else
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Domain.RuntimeData.NovaConfigurationManager.PortalKey, true))
                {
                    key?.DeleteValue(PortalClientConstants.WebServiceUrlKey, false);
                }
            }
        }

        [SetUp]
        public void NewSession()
        {
            runtimeData = new PortalRuntimeData { CheckExternalPartnerCredentialsOnLogin = true, CurrentPartnerName = "FenteVex" };
            messageHandler = new RecordingMessageHandler();
        }

        /// <summary>
        /// The FenteVex login as LoginViewModel builds it: AuthenticationData over the plug-in's AuthenticationRepository.
        /// </summary>
        private Task<Domain.Model.Results.UserLoginResult> loginAsync(string username, string password)
        {
            var repository = new AuthenticationRepository(ClientFactory.GetAuthenticationClient(runtimeData, messageHandler), messageHandler, runtimeData);
            return new AuthenticationData(repository, runtimeData, messageHandler)
                .CryptedUserLoginAsync(username, DentalPortalServer.HashPassword(password), PortalClientType.FenteVex);
        }

        private FenteVexOrderData orderData()
        {
            return new FenteVexOrderData(new FenteVexOrderRepository(ClientFactory.GetCerecConnectOrderClient(runtimeData, messageHandler), messageHandler), runtimeData);
        }

        [Test]
        public async Task Login_WithPartnerCredentials_StartsTheSession()
        {
            var result = await loginAsync("dentist", "secret");

            Assert.That(result.Status, Is.EqualTo(UserLoginResultCode.Ok));
            Assert.That(runtimeData.SessionId, Is.Not.EqualTo(Guid.Empty));
            Assert.That(runtimeData.User.Nickname, Is.EqualTo("Dr. Good"));
            Assert.That(messageHandler.MessageBoxes, Is.Empty);
        }

        [Test]
        public async Task Login_InvalidLicense_IsRefused()
        {
            var result = await loginAsync("unlicensed", "secret");

            Assert.That(result.Status, Is.EqualTo(UserLoginResultCode.InvalidLicense));
            Assert.That(runtimeData.SessionId, Is.EqualTo(Guid.Empty));
        }

        [Test]
        public async Task Login_WrongPassword_ReportsIncorrectCredentials()
        {
            var result = await loginAsync("dentist", "wrong");

            Assert.That(result.Status, Is.EqualTo(UserLoginResultCode.CredentialsIncorrect));
            Assert.That(messageHandler.Messages, Does.Contain(SiEStringResource.InfoCredentialsIncorrect));
            Assert.That(runtimeData.SessionId, Is.EqualTo(Guid.Empty));
        }

        [Test]
        public async Task Login_WithoutPartnerCredentials_IsRefusedWithAMessage()
        {
            var result = await loginAsync("nopartner", "secret");

            Assert.That(result.Status, Is.EqualTo(UserLoginResultCode.NotExistingExternalPartnerCredentials));
            Assert.That(messageHandler.MessageBoxes.Single(), Does.Contain("FenteVex"));
            Assert.That(runtimeData.SessionId, Is.EqualTo(Guid.Empty));
        }

        [Test]
        public async Task Login_WithoutPartnerCheck_AcceptsUserWithoutCredentials()
        {
            runtimeData.CheckExternalPartnerCredentialsOnLogin = false;

            var result = await loginAsync("nopartner", "secret");

            Assert.That(result.Status, Is.EqualTo(UserLoginResultCode.Ok));
        }

        /// <summary>
        /// The VIPBoxOM login reads the server's answer as CheckValid / CredentialDoesNotExistForUser, the FenteVex one as Existing / NotExisting.
        /// </summary>
        [Test]
        public async Task PartnerCheck_ReadsTheSameAnswerUnderBothReadersNames()
        {
            await loginAsync("dentist", "secret");
            var client = ClientFactory.GetAuthenticationClient(runtimeData, messageHandler);

            var held = await client.CheckExistingExternalCredentialsAsync(runtimeData.SessionId, runtimeData.User.Uid, "Align");
            var missing = await client.CheckExistingExternalCredentialsAsync(runtimeData.SessionId, runtimeData.User.Uid, "Other");

            Assert.That(held.Status, Is.EqualTo(CheckExistingExternalCredentialsResultCode.CheckValid).And.EqualTo(CheckExistingExternalCredentialsResultCode.Existing));
            Assert.That(missing.Status, Is.EqualTo(CheckExistingExternalCredentialsResultCode.CredentialDoesNotExistForUser)
                                          .And.EqualTo(CheckExistingExternalCredentialsResultCode.NotExisting));
        }

        [Test]
        public async Task OrthoLabList_ReturnsThePartnersLabs()
        {
            await loginAsync("dentist", "secret");

            var result = await orderData().GetOrthoLabsSelectListAsync("FenteVex");

            Assert.That(result.Status, Is.EqualTo(GetFavoriteLabsResultCode.Successful));
            Assert.That(result.LabList.Select(lab => lab.CompanyName), Is.EquivalentTo(new[] { "Lab A", "Lab B" }));
        }

        [Test]
        public void OrthoLabList_WithoutSession_Throws()
        {
            Assert.ThrowsAsync<SessionException>(() => orderData().GetOrthoLabsSelectListAsync("FenteVex"));
        }

        [Test]
        public async Task OrthoReceiverList_MapsTheLabsAsReceivers()
        {
            await loginAsync("dentist", "secret");
            var repository = new OrthoOrderRepository(ClientFactory.GetCerecConnectOrderClient(runtimeData, messageHandler), messageHandler);

            var result = await repository.GetOrthoLabsSelectListAsync(runtimeData.SessionId, "FenteVex");

            Assert.That(result.Status, Is.EqualTo(GetFavoriteLabsResultCode.Successful));
            Assert.That(result.ReceiverList.Count, Is.EqualTo(2));
        }

        [Test]
        public async Task UpdateOrder_StoresLabGenderAndInstructions()
        {
            await loginAsync("dentist", "secret");
            var data = orderData();
            var created = await data.CreateOrderAsync();
            var lab = (await data.GetOrthoLabsSelectListAsync("FenteVex")).LabList.First();
            var order = new Order { Uid = created.OrderId, PatientName = "Patient", Lab = lab, Instruction = "Upper jaw only" };
            order.Patient.Gender = 'f';

            var result = await data.UpdateOrderAsync(order);

            Assert.That(result.Status, Is.EqualTo(UpdateOrderResultCode.Ok));
            var stored = server.Orders[created.OrderId];
            Assert.That(stored.LabUid, Is.EqualTo(lab.Uid));
            Assert.That(stored.PatientGender, Is.EqualTo('f'));
            Assert.That(stored.Instruction, Is.EqualTo("Upper jaw only"));
        }

        [Test]
        public async Task AddToCartAndSubmit_ListsTheOrderInTheCartThenAtTheServer()
        {
            await loginAsync("dentist", "secret");
            var data = orderData();
            var orders = new OrderData(new FenteVexOrderRepository(ClientFactory.GetCerecConnectOrderClient(runtimeData, messageHandler), messageHandler), runtimeData);
            var order = new Order { Uid = (await data.CreateOrderAsync()).OrderId };

            Assert.That((await data.AddOrderToCartAsync(order)).Status, Is.EqualTo(AddOrderToCartResultCode.Ok));
            Assert.That((await orders.GetOrdersAsync(new List<OrderState> { OrderState.InCreation }, null)).Select(item => item.Uid), Does.Contain(order.Uid));
            var submitted = await data.SubmitSelectedOrdersFromCartAsync("dentist", DentalPortalServer.HashPassword("secret"), new[] { order.Uid });

            Assert.That(submitted.Status, Is.EqualTo(SubmitCartResultCode.Ok));
            Assert.That((await orders.GetOrdersAsync(new List<OrderState> { OrderState.AtServer }, null)).Select(item => item.Uid), Does.Contain(order.Uid));
        }

        /// <summary>
        /// The overview's list after Back: an update given no states (no filter flag stands for Submitted) shows the states loaded last.
        /// </summary>
        [Test]
        public async Task SubmittedOrderList_UpdatedWithoutStates_ShowsTheStatesLoadedLast()
        {
            await loginAsync("dentist", "secret");
            var created = await orderData().CreateOrderAsync();
            Assert.That(server.SetOrderState(created.OrderNumber + " submitted"), Is.EqualTo(created.OrderNumber + " Submitted"));
            var list = new NavigationService.ViewModels.SubmittedOrderListViewModel(runtimeData, messageHandler,
                new OrderData(new FenteVexOrderRepository(ClientFactory.GetCerecConnectOrderClient(runtimeData, messageHandler), messageHandler), runtimeData));

            await list.LoadOrderListAsync(new List<OrderState> { OrderState.Submitted }, null);
            Assert.That(list.Orders.Select(item => item.Uid), Does.Contain(created.OrderId));
            await list.UpdateOrderListAsync(new List<OrderState>());

            Assert.That(list.Orders.Select(item => item.Uid), Does.Contain(created.OrderId));
        }

        [Test]
        public async Task CaseFileUpload_SendsTheFileInChunks()
        {
            await loginAsync("dentist", "secret");
            runtimeData.MaxChunkSize = 1000;
            var created = await orderData().CreateOrderAsync();
            var path = Path.GetTempFileName();
            var content = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(path, content);
            var order = new Order { Uid = created.OrderId, DentalCaseFile = new Domain.Model.File { LocalFileName = path, FileName = "case.dcm" } };
            var repository = new PortalClientRepository(ClientFactory.GetPortalClientClient(runtimeData, messageHandler), messageHandler);
            var progress = new List<double>();
            order.PropertyChanged += (sender, e) => progress.Add(order.OrderUploadInfo.UploadProgress);
            try
            {
                var added = await new DentalCaseFileTransferData(repository, runtimeData).AddDentalCaseFileAsync(order);
                await new StreamingFileTransferData(repository, runtimeData).UploadFileAsync(order.DentalCaseFile, order);

                Assert.That(added.Status, Is.EqualTo(AddFileResultCode.Ok));
                Assert.That(server.Files[order.DentalCaseFile.Uid].Content.ToArray(), Is.EqualTo(content));
                Assert.That(server.Orders[created.OrderId].DentalCaseFileFileName, Is.EqualTo("case.dcm"));
                Assert.That(order.OrderUploadInfo.UploadState, Is.EqualTo(FileState.Uploaded));
                Assert.That(order.DentalCaseFile.CurrentFileState, Is.EqualTo(FileState.Uploaded));
                Assert.That(progress.Distinct().Count(), Is.GreaterThanOrEqualTo(3));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Test]
        public async Task CaseFileUpload_Cancelled_LeavesTheFileNotUploaded()
        {
            await loginAsync("dentist", "secret");
            var created = await orderData().CreateOrderAsync();
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[100]);
            var order = new Order { Uid = created.OrderId, DentalCaseFile = new Domain.Model.File { LocalFileName = path } };
            var repository = new PortalClientRepository(ClientFactory.GetPortalClientClient(runtimeData, messageHandler), messageHandler);
            var transfer = new StreamingFileTransferData(repository, runtimeData);
            try
            {
                await new DentalCaseFileTransferData(repository, runtimeData).AddDentalCaseFileAsync(order);
                transfer.CancelUpload(order.OrderUploadInfo);
                await transfer.UploadFileAsync(order.DentalCaseFile, order);

                Assert.That(order.OrderUploadInfo.UploadState, Is.EqualTo(FileState.Available));
                Assert.That(server.Files[order.DentalCaseFile.Uid].Content.Length, Is.EqualTo(0));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }

    /// <summary>
    /// Test helper: records what the repositories report instead of showing message boxes.
    /// </summary>
    internal class RecordingMessageHandler : IMessageHandler
    {
        public List<string> MessageBoxes { get; } = new List<string>();
        public List<SiEStringResource> Messages { get; } = new List<SiEStringResource>();

        public Task HandleResultInsufficientPermissionAsync(SiEStringResource message, bool logMessage, bool showMessageBox, string customKey) => done(message);
        public Task HandleResultUnknownAsync(SiEStringResource message, bool logFailure, bool updateHealthState, bool showMessageBox, string customKey) => done(message);
        public Task HandleResultUnknownErrorAsync(SiEStringResource message, bool logFailure, bool updateHealthState, bool showMessageBox, string customKey) => done(message);
        public void HandleResultSuccessful(SiEStringResource message, string customKey) { }
        public Task HandleResultFailedAsync(SiEStringResource message, SiEStringResource caption, bool logFailure, bool updateHealthState, LogType logType, bool continueOnIllegalSession, bool showMessageBox, string customKey) => done(message);
        public Task HandleResultInvalidSessionAsync(SiEStringResource message, bool continueOnCapturedContext, string customKey) => done(message);
        public Task HandleResultMessageAsync(SiEStringResource caption, SiEStringResource message, bool logMessage, bool showMessageBox, string param = null) => done(message);
        public void HandleException(Exception exception, bool showMessageBox, PortalMessageBoxType type, SiEStringResource caption, SiEStringResource message, SiEStringResource? additionalMessage = null, bool logException = true, bool retryAction = false, LogType logType = LogType.Exception, string customKey = null, bool updateHealthState = false) => Messages.Add(message);
        public void ShowMessageBox(string caption, string message, PortalMessageBoxType type) => MessageBoxes.Add(message);
        public bool ShowYesNoMessageBox(string caption, string message) => false;
        public void LogInfo(string message) { }
        public void LogWarn(string message) { }
        public void LogError(string message) { }
        public void LogDebug(string message) { }
        public void LogInfoFormat(string format, params object[] args) { }
        public void LogDebugFormat(string format, params object[] args) { }

        private Task done(SiEStringResource message)
        {
            Messages.Add(message);
            return Task.FromResult<object>(null);
        }
    }
}
