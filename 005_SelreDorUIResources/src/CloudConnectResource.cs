/*
 * Supplies the resource keys for cloud connection labels and error messages: each readonly field
 * holds one key string, assigned once in the constructor. An instance is used as T in
 * Localizer<T>. Its Keys property builds a fresh object on every read, so the class needs a public
 * parameterless constructor. Each key is then passed to
 * IStringLocalizer<CloudConnectResource>.GetString.
 */
namespace SelreDor.UI.Resources;

public class CloudConnectResource
{
    /// <summary>
    /// These are readonly instance fields, not constants, so callers reach them through an object
    /// such as the one Keys returns rather than through the type name.
    /// </summary>
    public readonly string INPUT_EMAIL;
    public readonly string INPUT_PASSWORD;
    public readonly string TECHNICAL_PASSWORD_TITLE;
    public readonly string TECHNICAL_PASSWORD_DESCRIPTION;
    public readonly string REGISTER;
    public readonly string GO_TO_REMOTE_PORTAL;
    public readonly string LOGIN_FAILED;
    public readonly string CREATE_ACCOUNT;
    public readonly string NO_CONNECTIVITY;
    public readonly string PROVISIONING_FAILURE;
    public readonly string CERTIFICATE_FAILURE;
    public readonly string SERVICE_UNAVAILABLE;
    public readonly string REQUEST_ERROR;
    public readonly string UNSUPPORTED_TYPE;
    public readonly string OUTDATED_VERSION;
    public readonly string USER_AUTHORIZATION_ERROR;
    public readonly string IOT_DISABLED;
    public readonly string NO_DEFAULT_COMPANY;
    public readonly string ACCESS_DENIED;
    public readonly string DUPLICATE_SERIAL_NUMBER;
    public readonly string DEVICE_STILL_IN_USE;
    public readonly string ERROR_UNKNOWN;
    public readonly string CERTIFICATE_CANT_BE_ISSUED;
    public readonly string CERTIFICATE_DONT_MATCH_CSR;

    /// <summary>
    /// Every field is assigned here and nowhere else; a field added above but not set here stays
    /// null.
    /// </summary>
    public CloudConnectResource()
    {
        INPUT_EMAIL = "Lbl_InputEmail";
        INPUT_PASSWORD = "Lbl_InputPassword";
        TECHNICAL_PASSWORD_TITLE = "Lbl_TechnicalPasswordTitle";
        TECHNICAL_PASSWORD_DESCRIPTION = "Lbl_TechnicalPasswordDescription";
        REGISTER = "Lbl_Register";
        // The same key text appears in CloudConnectedResource, but each class is looked up through
        // its own IStringLocalizer<T>, so the two entries can hold different text.
        GO_TO_REMOTE_PORTAL = "Lbl_GoToRemotePortal";
        LOGIN_FAILED = "Lbl_LoginFailed";
        CREATE_ACCOUNT = "Lbl_CreateAccount";
        NO_CONNECTIVITY = "Lbl_NoConnectivity";
        PROVISIONING_FAILURE = "Lbl_ProvisioningFailure";
        CERTIFICATE_FAILURE = "Lbl_CertificateFailure";
        SERVICE_UNAVAILABLE = "Lbl_ServiceUnavailable";
        REQUEST_ERROR = "Lbl_RequestError";
        UNSUPPORTED_TYPE = "Lbl_UnsupportedType";
        OUTDATED_VERSION = "Lbl_OutdatedVersion";
        USER_AUTHORIZATION_ERROR = "Lbl_UserAuthorizationError";
        IOT_DISABLED = "Lbl_IOTDisabled";
        NO_DEFAULT_COMPANY = "Lbl_NoDefaultCompany";
        ACCESS_DENIED = "Lbl_AccessDenied";
        DUPLICATE_SERIAL_NUMBER = "Lbl_DuplicateSerialNumber";
        // The key text does not follow the field name, so the resource entry must be named
        // Lbl_DeviceInUse.
        DEVICE_STILL_IN_USE = "Lbl_DeviceInUse";
        ERROR_UNKNOWN = "Lbl_ErrorUnknown";
        CERTIFICATE_CANT_BE_ISSUED = "Lbl_CertificateCantBeIssued";
        CERTIFICATE_DONT_MATCH_CSR = "Lbl_CertificateDontMatchCSR";
    }
}
