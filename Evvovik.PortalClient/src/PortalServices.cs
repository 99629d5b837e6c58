using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Enum.MessageBoxEnums;
using Evvovik.PortalClient.Domain.RuntimeData;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using SiCommonPortalInterface;
using static Evvovik.PortalClient.Domain.PortalClientResourceManager;

namespace Evvovik.PortalClient
{
    /// <summary>
    /// Logs through the hub (the host's log) and shows WPF message boxes.
    /// </summary>
    public class MessageHandler : IMessageHandler
    {
        private readonly IPortalManagerHub hub;

        public MessageHandler(IPortalManagerHub hub)
        {
            this.hub = hub;
        }

        public Task HandleResultInsufficientPermissionAsync(SiEStringResource message, bool logMessage, bool showMessageBox, string customKey)
        {
            return report("Insufficient permission", message, SiEStringResource.Error, logMessage, showMessageBox, customKey);
        }

        public Task HandleResultUnknownAsync(SiEStringResource message, bool logFailure, bool updateHealthState, bool showMessageBox, string customKey)
        {
            return report("Unknown result", message, SiEStringResource.Error, logFailure, showMessageBox, customKey);
        }

        public Task HandleResultUnknownErrorAsync(SiEStringResource message, bool logFailure, bool updateHealthState, bool showMessageBox, string customKey)
        {
            return report("Unknown error", message, SiEStringResource.Error, logFailure, showMessageBox, customKey);
        }

        public void HandleResultSuccessful(SiEStringResource message, string customKey)
        {
            LogDebug(string.Format("Successful: {0} | {1}", message, customKey));
        }

        public Task HandleResultFailedAsync(SiEStringResource message, SiEStringResource caption, bool logFailure, bool updateHealthState, LogType logType,
                                            bool continueOnIllegalSession, bool showMessageBox, string customKey)
        {
            return report("Failed (" + logType + ")", message, caption, logFailure, showMessageBox, customKey);
        }

        public Task HandleResultInvalidSessionAsync(SiEStringResource message, bool continueOnCapturedContext, string customKey)
        {
            return report("Invalid session", SiEStringResource.InfoSessionIsInvalid, message, true, true, customKey);
        }

        public Task HandleResultMessageAsync(SiEStringResource caption, SiEStringResource message, bool logMessage, bool showMessageBox, string param = null)
        {
            return report("Message", message, caption, logMessage, showMessageBox, param);
        }

        public void HandleException(Exception exception, bool showMessageBox, PortalMessageBoxType type, SiEStringResource caption, SiEStringResource message,
                                    SiEStringResource? additionalMessage = null, bool logException = true, bool retryAction = false, LogType logType = LogType.Exception,
                                    string customKey = null, bool updateHealthState = false)
        {
            if (logException)
            {
                LogError(string.Format("{0}: {1} | {2}", message, exception, customKey));
            }
            if (showMessageBox)
            {
                var text = GetResourceString(message) + (additionalMessage.HasValue ? Environment.NewLine + GetResourceString(additionalMessage.Value) : string.Empty);
                ShowMessageBox(GetResourceString(caption), text, type);
            }
        }

        public void ShowMessageBox(string caption, string message, PortalMessageBoxType type)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, type == PortalMessageBoxType.Exclamation ? MessageBoxImage.Exclamation
                                                                   : type == PortalMessageBoxType.OK ? MessageBoxImage.Information : MessageBoxImage.Error);
        }

        public bool ShowYesNoMessageBox(string caption, string message)
        {
            return MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        public void LogInfo(string message) => hub.CallLogDebug("INFO " + message);
        public void LogWarn(string message) => hub.CallLogDebug("WARN " + message);
        public void LogError(string message) => hub.CallLogDebug("ERROR " + message);
        public void LogDebug(string message) => hub.CallLogDebug("DEBUG " + message);
        public void LogInfoFormat(string format, params object[] args) => LogInfo(string.Format(format, args));
        public void LogDebugFormat(string format, params object[] args) => LogDebug(string.Format(format, args));

        private Task report(string kind, SiEStringResource message, SiEStringResource caption, bool log, bool showMessageBox, string customKey)
        {
            if (log)
            {
                LogWarn(string.Format("{0}: {1} | {2}", kind, message, customKey));
            }
            if (showMessageBox)
            {
                ShowMessageBox(GetResourceString(caption), GetResourceString(message), PortalMessageBoxType.Error);
            }
            return Task.FromResult<object>(null);
        }
    }

    public class MessageCenter : IMessageCenter
    {
        public Guid UserId { get; private set; }
        public Guid SessionId { get; private set; }

        public void Start(Guid userId, Guid sessionId)
        {
            UserId = userId;
            SessionId = sessionId;
        }
    }

    public class PortalRuntimeData : IRuntimeData
    {
        public Guid SessionId { get; set; }
        public User User { get; set; }
        public string UserPasswordHash { get; set; }
        public List<Workflows> UserWorkflows { get; } = new List<Workflows>();
        public PortalClientType ClientType { get; set; }
        public Order CurrentOrder { get; set; }
        public Dentist Dentist { get; set; }
        public SiCPortalControlData ControlData { get; set; } = new SiCPortalControlData();
        public EnvironmentData EnvironmentData { get; } = new EnvironmentData();
        public NovaConfigurationManager NovaConfigurationManager { get; } = new NovaConfigurationManager();
        public Dictionary<Guid, OrderUploadInfo> OrderUploadInfoDictionary { get; } = new Dictionary<Guid, OrderUploadInfo>();
        public string ServerUrlEditFavoriteLabs { get; set; }
        public string ServerUrlForgotPassword { get; set; }
        public string ServerUrlCreateLabAccount { get; set; }
        public string ServerUrlCreateDentistAccount { get; set; }
        public string ServerUrlInfiniDentCredentials { get; set; }
        public string DnsEndpointIdentity { get; set; }
        public string ImagePreviewFilter { get; set; }
        public int AdditionalFilesMaxFileSize { get; set; }
        public int MinChunkSize { get; set; }
        public int MaxChunkSize { get; set; }
        public int MaxAdditionalFiles { get; set; }
        public uint MaxDentalCaseFileSize { get; set; }
        public string AllowedAdditionalFileExtensions { get; set; }
        public int AdditionalFilesExpirationDuration { get; set; }
        public int OrdersPerRequest { get; set; }
        public int ChatMaxFileSize { get; set; }
        public string ChatAdditionalFileExtensions { get; set; }
        public string ImageFileExtensions { get; set; }
        public string VideoFileExtensions { get; set; }
        public string DownloadFileExtensions { get; set; }
        public int FileTransferSendTimeout { get; set; }
        public int FileTransferReceiveTimeout { get; set; }
        public int ReceiveTimeout { get; set; }
        public int SendTimeout { get; set; }
        public int OpenTimeout { get; set; }
        public int CloseTimeout { get; set; }
        public string AnalyticsId { get; set; }
        public string AnalyticsWebsiteUrl { get; set; }
        public bool AnalyticsEnabled { get; set; }
        public bool CheckExternalPartnerCredentialsOnLogin { get; set; }
        public string CurrentPartnerName { get; set; }
    }
}
