using System;
using System.Threading.Tasks;
using System.Windows.Media;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Enum.MessageBoxEnums;
using SiCommonPortalInterface;
using static Evvovik.PortalClient.Domain.PortalClientResourceManager;

namespace Evvovik.PortalClient.Domain
{
    /// <summary>
    /// Reports the results of server calls and exceptions: logs them and, where asked, shows a message box.
    /// </summary>
    public interface IMessageHandler
    {
        Task HandleResultInsufficientPermissionAsync(SiEStringResource message, bool logMessage, bool showMessageBox, string customKey);
        Task HandleResultUnknownAsync(SiEStringResource message, bool logFailure, bool updateHealthState, bool showMessageBox, string customKey);
        Task HandleResultUnknownErrorAsync(SiEStringResource message, bool logFailure, bool updateHealthState, bool showMessageBox, string customKey);
        void HandleResultSuccessful(SiEStringResource message, string customKey);
        Task HandleResultFailedAsync(SiEStringResource message, SiEStringResource caption, bool logFailure, bool updateHealthState, LogType logType, bool continueOnIllegalSession, bool showMessageBox, string customKey);
        Task HandleResultInvalidSessionAsync(SiEStringResource message, bool continueOnCapturedContext, string customKey);
        Task HandleResultMessageAsync(SiEStringResource caption, SiEStringResource message, bool logMessage, bool showMessageBox, string param = null);
        void HandleException(System.Exception exception, bool showMessageBox, PortalMessageBoxType type, SiEStringResource caption, SiEStringResource message,
                             SiEStringResource? additionalMessage = null, bool logException = true, bool retryAction = false, LogType logType = LogType.Exception,
                             string customKey = null, bool updateHealthState = false);
        void ShowMessageBox(string caption, string message, PortalMessageBoxType type);
        bool ShowYesNoMessageBox(string caption, string message);
        void LogInfo(string message);
        void LogWarn(string message);
        void LogError(string message);
        void LogDebug(string message);
        void LogInfoFormat(string format, params object[] args);
        void LogDebugFormat(string format, params object[] args);
    }

    /// <summary>
    /// The message centre of the logged-in user (server notifications); started after login.
    /// </summary>
    public interface IMessageCenter
    {
        Guid UserId { get; }
        Guid SessionId { get; }
        void Start(Guid userId, Guid sessionId);
    }

    /// <summary>
    /// The portal client's calls to the CAD/CAM host.
    /// </summary>
    public interface IPortalManagerHub
    {
        void CallUpdateDockIcon(bool showProgress, double? progress, string statusMessage);
        Task CallEnableShowOrderAsync(bool enable);
        Task CallClosePortalAsync(bool disconnectFromServer);
        void CallChangeOrderStatus(OrderStatus status);
        void CallCloseCase();
        void CallLogDebug(string message);
        Task CallShowOrderAsync(Order order, PortalClientType clientType);
        Task CallRequestPortalVisibilityAsync(VisibilityMode mode);
        void DeleteStepMenu();
        void AddStepmenuItem(SiEPortalStepMenuItemFunction function, string text, ImageBrush image, string position, bool enabled, bool selectable,
                             bool selected, bool highlighted, bool visible, string tutorialText = null);
        void UpdateStepMenuItem(SiEPortalStepMenuItemFunction function, bool loginEnabled, bool? loginVisible, bool? registrationEnabled, bool? registrationVisible,
                                bool? changeUserEnabled, bool? changeUserVisible, bool settingsEnabled, string tutorialText = null, string tutorialPageId = null);
        void ShowWaitingIndicator(string text);
        void HideWaitingIndicator();
    }

    public static class PortalClientConstants
    {
        /// <summary>
        /// Machine-scope portal setting with the base address of the DentalPortal web services.
        /// </summary>
        public const string WebServiceUrlKey = "WebServiceUrl";
        public const string WcfServiceDefaultBaseUrl = "https://portal.example/DentalPortal/";
    }
}
