/*
 * Lists error codes for registration info; UNKNOWN comes first and is therefore the default value
 * 0.
 */
namespace SelreDor.UI.Domain.Enumerations
{
    public enum RegistrationInfoErrorCode
    {
        UNKNOWN,
        DATA_UNAVAILABLE,
        CLOUD_CONNECTOR_DOWN
    }
}
