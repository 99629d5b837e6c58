using System;
using System.Resources;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evvovik.PortalClient.Domain
{
    /// <summary>
    /// Texts (resource Resources/Strings) and images (Resources/Images/*.png) of the portal client.
    /// </summary>
    public class PortalClientResourceManager
    {
        private static readonly ResourceManager strings = new ResourceManager("Evvovik.PortalClient.Resources.Strings", typeof(PortalClientResourceManager).Assembly);

        public static ResourceAccessor Instance { get; } = new ResourceAccessor();

        public enum SiEStringResource
        {
            AddDentalCaseFileAsyncError, AddOrderToCartError, Cancel, CerecConnectAdd, CreateOrderAsyncError, CreateRestorationsAsyncError,
            ERRLogonMissingAllCredentialsInvalidSession, ERRSpecifyCredentialForExternalPartner, EXCPT_CANT_PROCEED, EXCPT_PMC_GETPORTALINFO_FAILED,
            EXCPT_PMC_LOAD_DENTIST_FAILED, ErrLogonMissingAllCredentials, Error, ErrorFavoriteReceiverListRetrievalMessage,
            ErrorFavoriteRecieverListRetrieval, ErrorHeader, ErrorRetrievingDataFromServer, Error_CouldNotSetSessionCulture, Error_LoginError,
            FileTransferFileNameFilter, FileTransferSelectDentalCaseFile, GetDentistError, Header_Default, InfoCredentialsIncorrect,
            InfoMissingDentalPortalNr, InfoPasswordMissing, InfoSessionIsInvalid, InfoUserNotActive, InfoUserNotExisting, InfoUsernameMissing,
            InfoValidUser, InformationHeader, L_Information, L_JiT_BtnBack, L_JiT_BtnEdit, L_JiT_BtnSave, L_SysTray_Tip_Box_Message_Connect_Serv, LogonView,
            LogoutDescription, MacOSxDockShowOrder, MacOSxDockUploadFinished, MacOSxDockUploadProgressWithRemainingTime, MenuEnterPatientData,
            MenuOrders, MessageBoxCloseDataMessage, MessageBoxCloseMessageText, MessageBox_ClientException_Company,
            MessageBox_ClientException_ExceptionLabs, MessageBox_ClientException_GetLabsProducts, MessageBox_ClientException_Header,
            MessageBox_ClientException_UpdateLastSelectedFavoriteLab, MessageBox_Exportstatus_ExportStatusHeader,
            MessageBox_Update_UpdateOrderException, MsgNotAddedExternalUser, OrderBack, OrderChat, OrderDataCancel, OrderDataOverrideWarning,
            RepGetFavoriteLabsServerSideErrorMessageCaption, RepGetFavoriteLabsServerSideErrorMessageText, RetreiveServerTranslationFailed,
            RetrievingReceivers, SetSessionCultureAsyncError, SystemSettingServiceError, TitleLogin, TitleUserOverview, UploadFileAsyncError,
            ViewModel_OrderCommonData_Gender, ViewModel_OrderCommonData_GenderMand, ViewModel_OrderCommonData_Lab,
            ViewModel_OrderDataAdditionalInformation, ViewModel_OrderDataAdditionalInformation_MajorityEdited, ViewModel_OrderDataDetails,
            ViewModel_OrderUpload_UploadState_Uploaded, Warning, XCarriersSubmit, YESNO_OrderChange
        }

        public enum ImageResource
        {
            Avatar76Female, Avatar76Male, FavouriteLabIcon_Cerec
        }

        public enum SiEImageBrushResource
        {
            ConnectSubmitButton, ImgJitBackButtonEnabled02, ImgJitEditButtonEnabled, LoginIconSmall, StepMenuItemBack, StepMenuItemChat, StepMenuItemNext, back, cart
        }

        public static string GetResourceString(SiEStringResource resource)
        {
            return strings.GetString(resource.ToString()) ?? resource.ToString();
        }

        public static BitmapImage GetResourceImage(ImageResource resource)
        {
            return loadImage(resource.ToString());
        }

        public static ImageBrush GetResourceImageBrush(SiEImageBrushResource resource)
        {
            return new ImageBrush(loadImage(resource.ToString()));
        }

        private static BitmapImage loadImage(string name)
        {
            return new BitmapImage(new Uri(string.Format("pack://application:,,,/Evvovik.PortalClient;component/src/Resources/Images/{0}.png", name)));
        }

        /// <summary>
        /// The same lookups through the instance.
        /// </summary>
        public class ResourceAccessor
        {
            public string GetResourceString(SiEStringResource resource)
            {
                return PortalClientResourceManager.GetResourceString(resource);
            }
        }
    }
}
