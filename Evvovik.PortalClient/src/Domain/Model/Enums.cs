namespace Evvovik.PortalClient.Domain.Model.Enum
{
    // Result codes begin with a failure value, so a result that was never filled in never reads as a success.

    public enum UserLoginResultCode
    {
        Unknown, Ok, Rejected, InvalidSessionId, CredentialsIncorrect, MissingSessionId, MissingUsername, MissingPassword,
        MissingDentalPortalNr, UserNotActive, UserNotExisting, ValidUser, MissingAllCredentials, MissingAllCredentialsInvalidSession,
        ResetPassword, UsernameMissing, PasswordMissing, UserDisabled, UserLocked, InvalidLicense, LicenseExpired,
        NotExistingExternalPartnerCredentials, SecurityDongleChallengeResponseOrEntryOfNewPasswordRequired, LoginNok, SessionInvalid, Unspecified
    }

    // One answer, two names: the FenteVex repository reads Existing / NotExisting, the partner check at login CheckValid / CredentialDoesNotExistForUser.
    public enum CheckExistingExternalCredentialsResultCode
    {
        Unknown, UnknownError, Existing, NotExisting, InvalidSessionId,
        WrongCredentialsForUser, UserDoesNotExistInDatabase, DatabaseAccessError,
        CheckValid = Existing, CredentialDoesNotExistForUser = NotExisting
    }

    public enum GetFavoriteLabsResultCode { Unknown, Successful, Failed, InvalidSession, InsufficientPermission, UnknownError }

    // The codes of the plain results (wsResult.Status): 1 success, 2 failed, 3 invalid session.
    public enum AddFileResultCode { Unknown, Ok, Failed, InvalidSession }
    public enum AddOrderToCartResultCode { Unknown, Ok, Failed, InvalidSession }
    public enum AddRestorationResultCode { Unknown, Ok, Failed, InvalidSession }
    public enum CreateOrderResultCode { Unknown, Ok, Failed, InvalidSession }
    public enum GetDentistResultCode { Unknown, Ok, Failed, InvalidSession }
    public enum GetUrlResultCode { Unknown, Ok, Failed, InvalidSession }
    public enum SubmitCartResultCode { Unknown, Ok, Failed, InvalidSession }
    public enum UpdateOrderResultCode { Unknown, Ok, Failed, InvalidSession }
    public enum GetLabResultCode { Unknown, Success, Failed, InvalidSession }
    public enum GetLabIconResultCode { Unknown, Success, Failed, InvalidSession }
    public enum SetLastSelectedFavoriteLabResultCode { Unknown, Succeeded, Failed, InvalidSession }

    public enum OrderState { Idle, new_Order, Incomplete, InCreation, AtCart, AtServer, Submitted, Accepted, DeclinedOrPaused, Completed, Canceled }
    public enum FileState { Available, Uploading, Uploaded, Downloading }
    public enum UserType { DENTIST, Dentist_V2 }
    public enum Workflows { LoaderModuleAccess }
    public enum PortalClientType { Lab, Fusion, ORTHO, VIPBoxOM, CerecOverview, FenteVex }
    public enum OrderStatus { Closed }
    public enum CaseStatus { }
    public enum ModelStatus { }
    public enum VisibilityMode { Foreground, Background }
    public enum ConfigScope { Machine, User }
    public enum OrderListColumn { CreatedDate }
    public enum LogType { Error, Exception, Intern }

    public enum StepMenuItemFunction
    {
        // Same values as SiCommonPortalInterface.SiEPortalStepMenuItemFunction.
        Back, Cancel, CartOrders, CerecConnectOrderDataNext, CerecConnectOrderListNext, CheckClickCount, Close, CreateOrderData,
        EditOrderData, InvisalignCreateOrderSubmit, OrderdataCancel, OrderdataEdit, SendChatMessage, ShowOrderListBack,
        ShowOrderListchat, ShowOrderListcheckorder, UpdateOrder, UserManagement
    }
}

namespace Evvovik.PortalClient.Domain.Model.Enum.MessageBoxEnums
{
    public enum PortalMessageBoxType { OK, OK_ERROR, Error, Exclamation, YesOrNo }
}
