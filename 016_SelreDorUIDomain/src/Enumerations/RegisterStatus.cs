/*
 * Lists detailed register outcomes, from success through connectivity, credential, certificate,
 * version and server-side failures.
 */
namespace SelreDor.UI.Domain.Enumerations
{
    public enum RegisterStatus
    {
        /// <summary>
        /// SUCCESS holds value 0, so an unset RegisterStatus field or default(RegisterStatus) reads
        /// as success, not UNKNOWN.
        /// </summary>
        SUCCESS,
        UNKNOWN,
        CLOUD_CONNECTOR_DOWN,
        NO_CONNECTIVITY,
        WRONG_CREDENTIALS,
        PROVISIONING_FAILURE,
        CERTIFICATE_FAILURE,
        SERVICE_UNAVAILABLE,
        REQUEST_ERROR,
        UNSUPPORTED_TYPE,
        OUTDATED_VERSION,
        USER_AUTHORIZATION_ERROR,
        IOT_DISABLED,
        NO_DEFAULT_COMPANY,
        ACCESS_DENIED,
        DUPLICATE_SERIAL_NUMBER,
        DEVICE_STILL_IN_USE,
        CERTIFICATE_CANT_BE_ISSUED,
        CERTIFICATE_DONT_MATCH_CSR,
        INVALID_REMOTE_PORTAL_URL
    }
}
