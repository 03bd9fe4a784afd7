/*
 * Lists registration states; UNKNOWN, value 0, is what an unset field holds.
 */
namespace SelreDor.UI.Domain.Enumerations
{
    public enum RegistrationStatus
    {
        UNKNOWN,
        CLOUD_CONNECTOR_DOWN,
        NOT_REGISTERED,
        REGISTERED
    }
}
